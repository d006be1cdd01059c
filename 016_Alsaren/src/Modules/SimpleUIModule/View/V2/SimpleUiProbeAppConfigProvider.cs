using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Modules.SimpleUIModule.View.V2
{
    /// <summary>
    /// Written from its caller (SimpleUiHelper): the probe and application configuration of the
    /// simple UI. The sources hold no simple-UI configuration files of their own, so it reads the
    /// product's probe and application files as the default provider does.
    /// </summary>
    internal class SimpleUiProbeAppConfigProvider : DefaultProbeApplicationConfigurationProvider
    {
    }
}
