/*
 * Shows the user's current avatar and lets the user replace it with a local image. The avatar is
 * first loaded from an image token and the small avatar bytes. ChangeCommand opens a gallery page,
 * and the first picked file is then shown on a preview page. When the account manager later
 * reports a SmallAvatar update, Avatar is reloaded from that picked file. The constructor
 * subscribes to AccountDetailUpdated and Dispose unsubscribes, so Dispose must run to drop the
 * handler.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.Albume;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels
{
    internal class AlterAvatarPageViewMode : AvatarPageBaseViewModel, IAlterAvatarPageViewModel
    {
        #region Fields

        private byte[] _smallAvatarBytes;
        /// <summary>
        /// Holds the first file picked in the gallery. It is set by OnImagePicked and read when the
        /// account update arrives, and it stays null until a pick happens.
        /// </summary>
        private string _selectFilePath;

        #endregion Fields

        #region Properties

        public byte[] SmallAvatarBytes
        {
            get { return _smallAvatarBytes; }
            set
            {
                // Arrays are compared by reference, so a new array with the same bytes still
                // raises the change notification.
                if (_smallAvatarBytes == value)
                {
                    return;
                }

                _smallAvatarBytes = value;
                OnPropertyChanged(()=> SmallAvatarBytes);
            }
        }

        /// <summary>
        /// 本地图片改变
        /// </summary>
        public ICommand ChangeCommand { get; }

        #endregion Properties

        #region Constructor

        public AlterAvatarPageViewMode(string avatarImageToken, byte[] smallAvatar)
        {
            SmallAvatarBytes = smallAvatar;

            ChangeCommand = new RelayCommand(OnChange);

            // SetUserAvatar is async void and is not awaited, so the constructor returns before
            // Avatar is filled.
            SetUserAvatar(avatarImageToken, smallAvatar);

            AccountManager.AccountDetailUpdated += OnAccountDetailUpdated;
        }


        public override void Dispose()
        {
            AccountManager.AccountDetailUpdated -= OnAccountDetailUpdated;

            base.Dispose();
        }

        #endregion Constructor

        #region Private Method
        /// <summary>
        /// 账户更新后，重置头图
        /// </summary>
        private void OnAccountDetailUpdated(object sender, AccountDetailUpdatedArgs args)
        {
            // Only SmallAvatar items are acted on and other item types are ignored. The new image
            // comes from the picked file path, not from the update's contents.
            foreach (var item in args.Items)
            {
                switch (item.AccountItemType)
                {
                    case AccountItemType.SmallAvatar:
                        var platformManager = AppManager.Instance.GetManager<IPlatformManager>();
                        Avatar =
                            platformManager.ImageHelper.LoadGalleryImage(_selectFilePath);
                        break;
                }
            }
        }

        private async void OnChange()
        {
            var galleryPageViewModel = new GalleryPageViewModel(false);

            // Each OnChange builds a fresh gallery view model and subscribes to its event.
            galleryPageViewModel.ImagesPicked += OnImagePicked;

            await UiManager.ShowPageAsync<IGalleryPageViewModel>(galleryPageViewModel, false, false);
        }

        private async void OnImagePicked(object sender, global::System.Collections.Generic.IEnumerable<string> e)
        {
            var files = e?.ToList();
            // A null or empty pick list does nothing. When several files are picked, only the
            // first is used.
            if ((files != null) && files.Any())
            {
                _selectFilePath = files[0];
                await
                    UiManager
                        .ShowPageAsync<IPreviewAvatarPageViewModel>(new PreviewAvatarPageViewModel(_selectFilePath), false, false);
            }
        }

        private async void SetUserAvatar(string imageToken, byte[] smallAvatar)
        {
            Avatar = await AccountManager.GetAccountAvatarAsync(imageToken, smallAvatar);
        }

        #endregion Private Method
    }
}
