/*
 * Configures the shared file server transfer window from MediaUsage. The constructor picks the
 * title, loads the VRD-to-AVI interval range and default from the VrdToAvi settings, and then
 * chooses which controls to show.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Presentation.ViewModels.Archive.Archive
{
    public class FileServerDataTransferViewModel : DataTransferViewModel
    {
        internal FileServerDataTransferViewModel(DataTransferContext context) : base(context)
        {
            SetWindowTitle();
            InitializeVrdConvertionConfiguration();

            UpdateButtonsState();
        }

        private void UpdateButtonsState()
        {
            // With FullFunction the format choices and StartCommand are shown; with any other
            // usage they are hidden and only the snapshot and VRD-to-AVI commands appear.
            bool visiable = MediaUsage == Modules.ExamInfoModule.ExportMediaUsage.FullFunction;
            VrdFormat.IsVisible = visiable;
            DicomFormat.IsVisible = visiable;
            AviOrImageForamt.IsVisible = visiable;
            StartCommand.IsVisible = visiable;
            SaveSnapshotsCommand.IsVisible = !visiable;
            ConvertVrdToAviCommand.IsVisible = !visiable;
        }
        private void InitializeVrdConvertionConfiguration()
        {
            // Absent VrdToAvi entries give a range of 0 to 30 and a default AVI interval of 10.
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
            // Usages other than FullFunction and SaveImageOnly get no title here.
            if (MediaUsage == Modules.ExamInfoModule.ExportMediaUsage.FullFunction)
            {
                // The translated template receives the translated FileServer name as its only
                // format argument.
                Title = string.Format(
                    TranslateHelper.Translate("BackupToExportMedia"),
                    TranslateHelper.Translate("FileServer"));
            }
            else if (MediaUsage == Modules.ExamInfoModule.ExportMediaUsage.SaveImageOnly)
            {
                Title = string.Format(
                    TranslateHelper.Translate("OnlySaveImagesToExportMedia"),
                    TranslateHelper.Translate("FileServer"));
            }
        }
    }
}
