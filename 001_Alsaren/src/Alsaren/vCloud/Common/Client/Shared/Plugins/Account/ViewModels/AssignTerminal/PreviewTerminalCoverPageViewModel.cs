/*
 * Previews a gallery image as a terminal cover and applies it on confirm. The image bytes are
 * loaded from the path through the platform image helper at construction. With no terminal id,
 * confirming calls the synchronous PreviewTermianlCover; with an id, it awaits
 * ChangeTermianlCoverAsync and shows a success or failure hint. In both cases the page then
 * requests to close.
 */
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels.AssignTerminal
{
    internal class PreviewTerminalCoverPageViewModel : TerminalImageBaseViewModel, IPreviewTerminalCoverPageViewModel
    {
        private readonly string _path;
        private readonly string _terminalId;
        public ButtonCommand ConfirmCommand { get; }

        public PreviewTerminalCoverPageViewModel(string imagePath)
        {
            _path = imagePath;
            ConfirmCommand = new ButtonCommand(OnConfirm, "");
            IPlatformManager _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            // Bytes are loaded once for display, and the stored path, not these bytes, is what
            // confirm sends to the account manager.
            ImageData = _platformManager.ImageHelper.LoadGalleryImage(_path);
        }

        public PreviewTerminalCoverPageViewModel(string imagePath,string terminalId) : this(imagePath)
        {
            _terminalId = terminalId;
        }

        async void OnConfirm(object obj)
        {
            IAccountManager _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            var result = false;
            IsBusy = true;
            // Null and empty ids both take this preview branch, which shows no hint afterwards.
            if (string.IsNullOrEmpty(_terminalId))
            {
                 result = _accountManager.PreviewTermianlCover(_path);
            }
            else
            {
                 result = await _accountManager.ChangeTermianlCoverAsync(_path, _terminalId);
            }
            IsBusy = false;
            if (!string.IsNullOrEmpty(_terminalId))
            {
                IUIManager uiManager = AppManager.Instance.GetManager<IUIManager>();
                uiManager.ShowHintMessage(result ? "ChangeTerminalCoverSuccess" : "ChangeTerminalCoverFail");
            }
            // The close request follows the hint and happens whether or not the change succeeded.
            OnClosedRequest();
        }
    }
}
