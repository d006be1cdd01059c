using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels
{
    /// <summary>
    /// Page uploading a patch: a Windows sono-post patch or one with version info is a zip package,
    /// any other an APK.
    /// </summary>
    public class UploadPatchPageViewModel : ModalPageViewModel, IUploadPatchPageViewModel
    {
        private string _errorMsg;

        public bool IsWinSonoPost { get; set; }

        public bool ShowVersionInfo { get; set; }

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
    }
}
