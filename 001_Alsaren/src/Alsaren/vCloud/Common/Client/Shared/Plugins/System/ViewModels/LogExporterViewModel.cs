using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels
{
    /// <summary>
    /// The log export window: the view copies the logs of the chosen period and shows its progress
    /// in the submit button's text.
    /// </summary>
    public class LogExporterViewModel : BasePageViewModel, ILogExporterViewModel
    {
        public LogExporterViewModel()
        {
            SubmitCommand = new ButtonCommand(null, "ExportLog");
        }

        public ButtonCommand SubmitCommand { get; }
    }
}
