// Written for the build: declared nowhere in the sources; only the members its callers use.
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    public interface ICalculator
    {
        IMeasureItem RefItem { get; }

        INamedList<OutputItem> Outputs { get; }

        INamedList<ICalculatorProcessor> Processors { get; }
    }
}
