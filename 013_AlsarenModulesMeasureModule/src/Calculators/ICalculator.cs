// Written for the build: declared nowhere in the sources; only the members its callers use.
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    public interface ICalculator
    {
        IMeasureItem RefItem { get; }

        INamedList<OutputItem> Outputs { get; }

        INamedList<OutputItem> AvailableOutputs { get; }

        OutputItem PrimaryOutput { get; }

        INamedList<ICalculatorProcessor> Processors { get; }

        void Calculate();

        void ExecuteProcessors();

        IReadableDictionary<ValueBase> FindPreMeasureValue();

        void EnableOutputs(IEnumerable<OutputItem> outputItems, bool isEnable);
    }
}
