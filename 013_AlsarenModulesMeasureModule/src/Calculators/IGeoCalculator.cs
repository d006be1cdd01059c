// Written for the build: declared nowhere in the sources; only the members its callers use.
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    public interface IGeoCalculator
    {
        void Calculate(PointInfo pointInfo);
    }
}
