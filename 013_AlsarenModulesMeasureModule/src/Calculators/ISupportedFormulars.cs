// Written for the build: declared nowhere in the sources; only the members its callers use.
namespace Alsaren.Modules.MeasureModule.Calculators
{
    public interface ISupportedFormulars
    {
        string[] SupportedFormulars { get; }

        string WorkingFormular { get; set; }
    }
}
