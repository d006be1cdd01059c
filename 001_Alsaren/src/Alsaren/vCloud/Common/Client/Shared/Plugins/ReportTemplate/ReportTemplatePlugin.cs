/*
 * Registers a ReportTemplate client plugin whose view model is a ReportTemplatePageViewModel
 * created once in the constructor.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate
{ 
    /// <summary>
    /// ReportTemplate plugin.
    /// </summary>
    internal class ReportTemplatePlugin : ClientPlugin
    {
        public ReportTemplatePlugin() : base(PluginType.ReportTemplate)
        {
            ViewModel = new ReportTemplatePageViewModel();
        }
    }
}
