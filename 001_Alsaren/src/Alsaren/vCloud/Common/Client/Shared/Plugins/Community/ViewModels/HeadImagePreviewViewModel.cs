/*
 * Loads an avatar image by token as soon as the preview view model is constructed, and exposes its
 * bytes for display. The constructor starts the asynchronous load without awaiting it, so
 * AvatarImageBytes stays null until the request returns. IsLoading is true while the request runs.
 */
using System;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    public class HeadImagePreviewViewModel : BasePageViewModel, IHeadImagePreviewViewModel
    {
        private readonly string _avatarImageToken;
        private byte[] _avatarImageBytes;
        /// <summary>
        /// Changes here raise no property notification.
        /// </summary>
        public bool IsLoading { get; private set; }

        public byte[] AvatarImageBytes
        {
            get => _avatarImageBytes;
            set
            {
                if (_avatarImageBytes != value)
                {
                    _avatarImageBytes = value;
                    OnPropertyChanged(nameof(AvatarImageBytes));
                }
            }
        }

        public HeadImagePreviewViewModel(string avatarImageToken)
        {
            _avatarImageToken = avatarImageToken;
            SetHeadImage();
        }

        private async void SetHeadImage()
        {
            IsLoading = true;
            var accountManager = AppManager.Instance.GetManager<IAccountManager>();
            try
            {
                var image = await accountManager.GetAccountAvatarAsync(_avatarImageToken, null);
                // A null result keeps the current bytes. An exception is logged and also leaves
                // them unchanged.
                if (image != null)
                {
                    AvatarImageBytes = image;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"get user head image failed, exception:{ex}");
            }
            finally
            {
                // Cleared whether the request succeeded, returned nothing or threw.
                IsLoading = false;
            }
        }

    }
}
