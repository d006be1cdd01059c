/*
 * Page view model that carries QR code image bytes for display; ReportItemViewModel passes its
 * ReportCorn, which may be null.
 */
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    public class ReportQrCodePageViewModel : BasePageViewModel, IReportQrCodePageViewModel
    {
        #region members
        byte[] _qrCodeData;
        #endregion

        #region properties

        public byte[] QrCodeData {
            get { return _qrCodeData; }
            // Compares array references, not contents, so only a different array raises the
            // change.
            set { if (_qrCodeData != value)
                {

                    _qrCodeData = value;
                    OnPropertyChanged($"{nameof(QrCodeData)}");
                }
            } }
        #endregion

        #region constructors
        public ReportQrCodePageViewModel(byte[] qrData)
        {
            QrCodeData = qrData;
        }
        #endregion
    }
}
