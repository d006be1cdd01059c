/*
 * Holds one contact's avatar thumbnail, display name and image token for the avatar control, and
 * raises change notifications for the thumbnail and name only when their values actually change.
 * AvatarCommand opens a head-image preview page built from the token, with the display name as its
 * description. AvatarImageToken raises no notification, so it is only read at the moment of the
 * click.
 */
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    public class ContactAvatarViewModel : ViewModel
    {
        private string _displayName;

        private byte[] _smallAvatar;

        /// <summary>
        /// 缩略图
        /// </summary>
        public byte[] SmallAvatar
        {
            get => _smallAvatar;
              set
            {
                // byte[] uses reference comparison here, so assigning a different array with
                // identical bytes still raises a notification, while reassigning the same array
                // does not.
                if (_smallAvatar != value)
                {
                    _smallAvatar = value;
                    OnPropertyChanged(nameof(SmallAvatar));
                }
            }
        }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName
        {
            get => _displayName;
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    OnPropertyChanged(nameof(DisplayName));
                }
            }
        }

        /// <summary>
        /// 头像图片地址
        /// </summary>
        public string AvatarImageToken { get; set; }
        /// <summary>
        /// 点击用户图片的响应事件
        /// </summary>
        public ICommand AvatarCommand { get; }


        public ContactAvatarViewModel()
        {
            AvatarCommand = new ButtonCommand(OnAvatarCommand, "");
        }


        #region AvatarCommand

        /// <summary>
        /// AvatarCommand 响应
        /// </summary>
        /// <param name="obj"></param>
        private void OnAvatarCommand(object obj)
        {
            // With a null or empty token the click does nothing, so the preview only opens once a
            // token has been set.
            if (!string.IsNullOrEmpty(AvatarImageToken))
            {
                AppManager.Instance.GetManager<IUIManager>().ShowPageAsync<IHeadImagePreviewViewModel>(
                    new HeadImagePreviewViewModel(AvatarImageToken) {Description = DisplayName}, false, true);
            }
        }
        #endregion

    }
}
