/*
 * Holds the upload page's error text for binding, plus one cancellation source that
 * CancelUploading trips.
 */
using System.Threading;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels
{
    /// <summary>
    /// Page uploading a printer driver package; closing it cancels an upload in progress.
    /// </summary>
    public class UploadPrinterDrivePageViewModel : ModalPageViewModel, IUploadPrinterDrivePageViewModel
    {
        /// <summary>
        /// Created once with the page and never replaced, so after one cancel its token stays
        /// cancelled for the rest of this page's life.
        /// </summary>
        private readonly CancellationTokenSource _uploadCancellation = new CancellationTokenSource();
        private string _errorMsg;

        public string ErrorMsg
        {
            get => _errorMsg;
            set
            {
                if (_errorMsg != value)
                {
                    _errorMsg = value;
                    OnPropertyChanged(() => ErrorMsg);
                }
            }
        }

        public void CancelUploading()
        {
            _uploadCancellation.Cancel();
        }
    }
}
