using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.AIDiagnosis
{
    /// <summary>
    /// Registers the AIDiagnosis plugin type and sets no view model of its own (no page is registered for it).
    /// </summary>
    internal class AIDiagnosisPlugin : ClientPlugin
    {
        public AIDiagnosisPlugin()
            : base(PluginType.AIDiagnosis)
        {
        }
    }
}
