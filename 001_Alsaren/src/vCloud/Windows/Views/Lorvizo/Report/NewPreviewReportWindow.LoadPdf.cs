// Written from its callers (OnViewModelChanged, RemoteImagesCompleted): the preview's PDF, built from the
// template report as ConsultationPreviewReportWindow builds it.
using System.IO;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Report.Models;

namespace vCloud.Windows.Views.Lorvizo.Report
{
    public partial class NewPreviewReportWindow
    {
        /// <summary>
        /// Builds the preview's PDF off the UI thread and loads it into the viewer; if no report is
        /// created or GeneratePdf returns false, the viewer is left as it was.
        /// </summary>
        private void LoadPdfDocument(ReportInfo reportInfo)
        {
            // Creating the report and writing the PDF run on a pool thread, so the window stays
            // responsive meanwhile.
            Task.Run(() =>
            {
                var report = AppManager.Instance.GetManager<IReportManager>().CreateSecondaryScreensReport(reportInfo);
                if (report != null)
                {
                    var ms = new MemoryStream();
                    if (report.GeneratePdf(ms))
                    {
                        // PdfViewer belongs to the window's thread, so the load is marshalled back
                        // through the Dispatcher.
                        Dispatcher.Invoke(() => PdfViewer.Load(ms));
                    }
                }
            });
        }
    }
}
