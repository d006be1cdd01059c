// Written from its caller (ConsultationPreviewReportWindow): the preview page of a template report, previewed as the
// report preview page does, from the template report's editor.
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.Interfaces;
using TemplateReportInfo = Alsaren.vCloud.Report.Models.ReportInfo;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels
{
    public class ConsultationPreviewReportPageViewModel : PreviewReportPageViewModel, IConsultationPreviewReportPageViewModel
    {
        public ConsultationPreviewReportPageViewModel(NewReportEditorPageViewModel reportEditorPageViewModel, bool needInitializeEditor)
            : base(reportEditorPageViewModel, needInitializeEditor)
        {
            ReportInfo = reportEditorPageViewModel.ReportInfo;
        }

        public TemplateReportInfo ReportInfo { get; }
    }
}
