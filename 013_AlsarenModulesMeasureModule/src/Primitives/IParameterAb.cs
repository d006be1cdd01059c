// Written for the build: declared nowhere in the sources; only the members its callers use.
using Alsaren.Modules.MeasureModule.Items;
namespace Alsaren.Modules.MeasureModule.Primitives
{
    public interface IParameterAb
    {
        IMeasureItem ParamA { get; }

        IMeasureItem ParamB { get; }
    }
}
