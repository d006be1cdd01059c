using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section
{
    /// <summary>
    /// Represents the worksheet image viewModel.
    /// </summary>
    /// <seealso cref="AbstractExamImagesViewModel" />
    public class WorksheetTabItemViewModel : AbstractExamImagesViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WorksheetTabItemViewModel" /> class.
        /// </summary>
        /// <param name="reportData">The report data.</param>
        public WorksheetTabItemViewModel(ReportData reportData) : base("LoadingWorksheets", reportData, ImageType.WorkSheet)
        {
            // The base class receives ImageType.WorkSheet, which limits this tab's saved
            // selections to worksheet images.
            Description = "Measurementworksheet";
        }

        /// <summary>
        /// Called when [local image arrived].
        /// </summary>
        /// <param name="localExamImage">The local exam image.</param>
        protected override void LocalImageArrived(LocalExamImage localExamImage)
        {
            // Local images that are not worksheets are ignored, since other tabs show those.
            if (localExamImage is WorkSheetImage)
            {
                // New worksheet images arrive unselected, and the Id is used as the display name.
                var examImageVm = new ExamImageViewModel { Name = localExamImage.Id, ImageBytes = localExamImage.ImageBytes, IsSelected = false };
                // Images is bound to the UI, so items are added on the main dispatcher.
                _platformManager.MainDispatcher.Invoke(() => Images.Add(examImageVm));
            }
        }
    }
}
