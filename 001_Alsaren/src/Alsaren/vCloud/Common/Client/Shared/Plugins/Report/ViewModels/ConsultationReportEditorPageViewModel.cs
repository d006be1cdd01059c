// Written from its callers (ConsultationReportEditorWindow, ReportSummartyTextView, TermViewSelector): the editor page
// of a consultation's template report, which is kept as a PDF file under its home path.
using System.IO;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.Interfaces;
using Alsaren.vCloud.Report.Models;
using Alsaren.vCloud.ReportGenerator;
using vCloud.Windows.Report.SaveAs;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels
{
    public class ConsultationReportEditorPageViewModel : NewReportEditorPageViewModel, IConsultationReportEditorPageViewModel
    {
        public ConsultationReportEditorPageViewModel(ExamRecord examRecord, ConsultationReportInfo reportInfo, ConsultationReportPath currentReportPath)
            : base(examRecord, reportInfo)
        {
            CurrentReportPath = currentReportPath;
        }

        public new ConsultationReportInfo ReportInfo => (ConsultationReportInfo)base.ReportInfo;

        public ConsultationReportPath CurrentReportPath { get; }

        public string ReportFullName => CurrentReportPath?.ReportName;

        public void SaveReport(ConsultationReportPath path)
        {
            Directory.CreateDirectory(path.HomePath);
            ReportWordDocumentManager.SaveReport(ReportInfo, FormatEnum.Pdf, path.ReportName, path.HomePath);
        }
    }

    /// <summary>
    /// Where a consultation report is kept: its folder and its file name.
    /// </summary>
    public class ConsultationReportPath
    {
        public string HomePath { get; set; }

        public string ReportName { get; set; }
    }
}
