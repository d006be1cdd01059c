// Written for the build: declared nowhere in the sources; only the members its callers use.
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.Calculators;

namespace Alsaren.Modules.MeasureModule.Items
{
    public interface IMeasureItem : INamedObject<string>
    {
        BaseState State { get; }

        ITopItem Root { get; }

        IMeasureItem Parent { get; }

        IMeasuredFeature Feature { get; }

        ICalculator Calculator { get; }
    }
}
