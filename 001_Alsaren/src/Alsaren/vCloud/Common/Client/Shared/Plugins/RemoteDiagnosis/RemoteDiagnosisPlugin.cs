using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis
{
    /// <summary>
    /// Plugin of type RemoteDiagnosis; its menu entry shows the remote diagnosis page.
    /// </summary>
    internal class RemoteDiagnosisPlugin : ClientPlugin
    {
        public RemoteDiagnosisPlugin() : base(PluginType.RemoteDiagnosis)
        {
            ViewModel = new RemoteDiagnosisPageViewModel() { Description = Type.ToString() };
        }
    }
}
