/*
 * Sets up the FTP transfer window, which only offers image saving. The title always uses the
 * save-images-only template, and the VRD-to-AVI interval range and default come from the VrdToAvi
 * settings. The full export controls stay hidden.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Presentation.ViewModels.Archive.Archive
{
    public class FtpServerDataTransferViewModel : DataTransferViewModel
    {
        internal FtpServerDataTransferViewModel(DataTransferContext context) : base(context)
        {
            SetWindowTitle();
            InitializeVrdConvertionConfiguration();

            UpdateButtonsState();
        }

        private void UpdateButtonsState()
        {
            // Format choices and StartCommand are hidden for every usage; the snapshot and
            // VRD-to-AVI commands appear only when MediaUsage is SaveImageOnly, so a FullFunction
            // request shows neither.
            bool visiable = MediaUsage == Modules.ExamInfoModule.ExportMediaUsage.SaveImageOnly;
            VrdFormat.IsVisible = false;
            DicomFormat.IsVisible = false;
            AviOrImageForamt.IsVisible = false;
            StartCommand.IsVisible = false;
            SaveSnapshotsCommand.IsVisible = visiable;
            ConvertVrdToAviCommand.IsVisible = visiable;
        }
        private void InitializeVrdConvertionConfiguration()
        {
            // Without settings the range is 0 to 30, with a default of 10.
            VrdToAviIntervalMin = ResourceManager.GetValue<int>("VrdToAvi",
                "IntervalMin",
                0);

            VrdToAviIntervalMax = ResourceManager.GetValue<int>("VrdToAvi",
                "IntervalMax",
                30);

            AviIntervals = ResourceManager.GetValue<int>("VrdToAvi",
                "DefaultAviInterval",
                10);
        }

        private void SetWindowTitle()
        {            
            Title = string.Format(
                TranslateHelper.Translate("OnlySaveImagesToExportMedia"),
                TranslateHelper.Translate("FTP"));  
        }
    }
}
