// Written for the build: declared nowhere in the sources; only the members its callers use.
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    public interface ICalculatorProcessor : INamedObject<string>
    {
        IReadableDictionary<ValueBase> Execute(IMeasuredFeature feature);

        void Register(bool isRegister);
    }
}
