using Alsaren.Mode.Interfaces.ProbeAndApplications;

namespace Alsaren.Modules.SimpleUIModule
{
    /// <summary>
    /// Written from its callers (the CBI, CBI sync and 4D pages' preset save): the parameter service of the
    /// simple UI, which hands the saves of the advanced preset mode to the advanced service behind it.
    /// </summary>
    public interface ISimpleUIParametersService : IParametersService
    {
        IParametersService AdvancedService { get; }
    }
}
