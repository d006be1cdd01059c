/*
 * Registers the diagnosis term plugin under PluginType.DiagnosisTerm and gives it a new
 * TermsViewViewModel as its view model when it is constructed.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm
{
    internal class DiagnosisTermPlugin : ClientPlugin
    {
        public DiagnosisTermPlugin() : base(PluginType.DiagnosisTerm)
        {
            this.ViewModel = new TermsViewViewModel();
        }
    }
}
