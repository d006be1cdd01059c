// Written for the build: declared nowhere in the sources; only the members its callers use.
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
    public interface IEFWMethod : INamedObject<string>
    {
        IReadableList<string> DependentItems { get; }

        string AuthorName { get; }

        FloatValue EstimateFetalWeight(IEnumerable<FloatValue> parameters);
    }
}
