// Written for the build: declared nowhere in the sources; only the members its callers use, as
// EFWMethodGroup implements them.
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
    public interface IEFWMethodGroup
    {
        event EventHandler WorkingMethodChanged;

        string AuthorName { get; }

        IReadableList<BaseType> CandidateMethods { get; }

        BaseType WorkingMethod { get; set; }

        BaseType GetMatchedMethod(IEnumerable<string> items);

        IReadableList<string> GetDependentItems();

        IReadableList<string> GetDependentItems(BaseType method);

        FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents);
    }
}
