// Written from its caller (NewPreviewReportWindow): the preview page of a template report, as the consultation
// preview page is, with the quality review command and the report's review score panel.
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels
{
    public class NewPreviewReportPageViewModel : ConsultationPreviewReportPageViewModel, INewPreviewReportPageViewModel
    {
        public NewPreviewReportPageViewModel(NewReportEditorPageViewModel reportEditorPageViewModel, bool needInitializeEditor)
            : base(reportEditorPageViewModel, needInitializeEditor)
        {
            ReportQCCommand = new ButtonCommand(OnReportQC, "ReportQC");
        }

        public ButtonCommand ReportQCCommand { get; }

        public ReportQCScoreWindowViewModel reportScroreWindowViewModel { get; } = new ReportQCScoreWindowViewModel();

        private async void OnReportQC(object obj)
        {
            await AppManager.Instance.GetManager<IUIManager>().ShowPageAsync<IReportQCScoreWindowViewModel>(reportScroreWindowViewModel, false, true);
        }
    }
}
