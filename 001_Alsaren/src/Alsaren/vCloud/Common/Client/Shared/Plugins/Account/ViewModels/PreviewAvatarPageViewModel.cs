/*
 * Loads the gallery image at the given path as the avatar preview. On submit, it asks the account
 * manager to make that same path the avatar, then closes the page on success or shows a hint on
 * failure.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels
{
    /// <summary>
    /// Shows the image picked from the gallery; submitting makes it the account's avatar.
    /// </summary>
    internal class PreviewAvatarPageViewModel : AvatarPageBaseViewModel, IPreviewAvatarPageViewModel
    {
        /// <summary>
        /// Kept so that the submit sends the same file the preview was loaded from.
        /// </summary>
        private readonly string _imagePath;

        public ButtonCommand SubmitCommand { get; }

        public PreviewAvatarPageViewModel(string imagePath)
        {
            _imagePath = imagePath;
            Avatar = AppManager.Instance.GetManager<IPlatformManager>().ImageHelper.LoadGalleryImage(imagePath);
            SubmitCommand = new ButtonCommand(OnSubmit, "Submit");
        }

        private async void OnSubmit(object o)
        {
            IsBusy = true;
            var changed = await AccountManager.ChangeAccountAvatarAsync(_imagePath);
            IsBusy = false;
            if (changed)
            {
                // The page closes only on success, so after a failure the user stays on the
                // preview and can submit again.
                OnExecuteClose(o);
            }
            else
            {
                UiManager.ShowHintMessage("ChangeAvatarFailed");
            }
        }
    }
}
