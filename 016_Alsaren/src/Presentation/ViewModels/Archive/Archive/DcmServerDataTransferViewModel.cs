/*
 * Sets up the DICOM server upload window. The constructor sets the translated title and failure
 * text, reads the VRD-to-DICOM interval range and default from the UploadToDicomServer settings
 * section, and then fixes which options are shown. Format choices are hidden, while DICOM
 * conversion is shown and pre-checked and the shutdown-after-transfer option is offered.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Presentation.ViewModels.Archive.Archive
{
    public class DcmServerDataTransferViewModel : DataTransferViewModel
    {
        internal DcmServerDataTransferViewModel(DataTransferContext context) : base(context)
        {
            SetWindowTitle();
            InitializeVrdConvertionConfiguration();

            UpdateButtonsState();            
        }

        private void UpdateButtonsState()
        {
            VrdFormat.IsVisible = false;
            DicomFormat.IsVisible = false;
            AviOrImageForamt.IsVisible = false; 
            ConvertVrdToDicomCommand.IsVisible = true;
            ConvertVrdToDicomCommand.IsChecked = true;
            ShutdownAfterTransferCommand.IsVisible = true;
        }

        private void InitializeVrdConvertionConfiguration()
        {
            string value = ResourceManager.GetValue<string>("UploadToDicomServer",
                           "VrdToDicomIntervalScope",
                           "1,10");

            // The scope must be exactly two comma-separated integers: "2,20" gives min 2 and max
            // 20, while "5" or "1,5,9" falls back to 1 and 10; a non-numeric part makes int.Parse
            // throw out of the constructor.
            string[] intervals = value.Split(',');
            if (intervals.Length == 2)
            {
                VrdToDicomIntervalMin = int.Parse(intervals[0]);
                VrdToDicomIntervalMax = int.Parse(intervals[1]);
            }
            else
            {
                VrdToDicomIntervalMin = 1;
                VrdToDicomIntervalMax = 10;
            }

            // A missing default interval entry gives 7.
            DicomIntervals = ResourceManager.GetValue<int>("UploadToDicomServer",
                "VrdToDicomIntervalDefault",
                7);
        }

        private void SetWindowTitle()
        {
            TransferFailedComments = TranslateHelper.Translate("TransferImageToDcmServerFailedComments");

            Title = string.Format(
                TranslateHelper.Translate("UploadToExportMedia"),
                TranslateHelper.Translate("DicomServer"));
        }
    }
}
