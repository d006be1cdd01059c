// Written from its callers (NewReportEditorWindow): the report editor page of a template report. It is the report
// editor with the template report it edits; the remote images are brought in as the report editor does.
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.Interfaces;
using TemplateReportInfo = Alsaren.vCloud.Report.Models.ReportInfo;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels
{
    public class NewReportEditorPageViewModel : ReportEditorPageViewModel, INewReportEditorPageViewModel
    {
        public NewReportEditorPageViewModel(ExamRecord examRecord, TemplateReportInfo reportInfo)
            : base(examRecord)
        {
            ReportInfo = reportInfo;
        }

        public TemplateReportInfo ReportInfo { get; }

        /// <summary>
        /// The template element view model the user last worked in; picked terms go into it.
        /// </summary>
        public object CurrentElement { get; set; }

        public Task UpdateRemoteImages()
        {
            return Task.Run(() => ReportViewModel.ProcessSelectedRemoteImages());
        }
    }
}
