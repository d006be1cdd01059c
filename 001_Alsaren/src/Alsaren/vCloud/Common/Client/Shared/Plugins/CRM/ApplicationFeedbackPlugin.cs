using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.CRM
{
    /// <summary>
    /// Plugin of type CRM; its menu entry shows the CRM (application feedback) page.
    /// </summary>
    internal class ApplicationFeedbackPlugin : ClientPlugin
    {
        public ApplicationFeedbackPlugin() : base(PluginType.CRM)
        {
            ViewModel = new CrmViewModel() { Description = Type.ToString() };
        }
    }
}
