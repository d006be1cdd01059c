/*
 * Presents one terminal in a list: id, online state, model and display name are copied once from
 * the terminal info, while the avatar is loaded separately and may arrive after construction.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    /// <summary>
    /// 会诊终端列表项的ViewModel
    /// </summary>
    internal class TerminalItemViewModel : ViewModel
    {
        private byte[] _terminalAvatar;

        public string Id { get; }

        /// <summary>
        /// 终端是否在线
        /// </summary>
        public bool IsTerminalOnline { get; }

        /// <summary>
        /// 终端头像
        /// </summary>
        public byte[] TerminalAvatar
        {
            get { return _terminalAvatar; }
            set
            {
                // Arrays compare by reference here, so a new array with the same bytes still
                // raises a change notice.
                if (_terminalAvatar != value)
                {
                    _terminalAvatar = value;
                    OnPropertyChanged(nameof(TerminalAvatar));
                }
            }
        }

        /// <summary>
        /// 终端型号
        /// </summary>
        public string TerminalModel { get; }

        public string TerminalDisplayName { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public TerminalItemViewModel(TerminalInfo terminalInfo)
        {
            Id = terminalInfo.Id;
            IsTerminalOnline = terminalInfo.IsOnline;
            TerminalModel = terminalInfo.Model;
            // SetTerminalAvatar is async void and not awaited, so the constructor returns before a
            // fetched avatar is set.
            SetTerminalAvatar(terminalInfo.FileToken);
            TerminalDisplayName = terminalInfo.TerminalDisplayName;
        }

        /// <summary>
        /// 设置终端头像
        /// </summary>
        private async void SetTerminalAvatar(string fileToken)
        {
            // A blank or missing file token uses the default terminal avatar; otherwise the cover
            // image for the token is fetched and set when the call completes.
            if (string.IsNullOrWhiteSpace(fileToken))
            {
                TerminalAvatar = LoadImageHelper.LoadDefaultTerminalAvatar();
            }
            else
            {
                TerminalAvatar = await AppManager.Instance.GetManager<ILiveUSManager>().GetCoverImage(fileToken, true);
            }
        }
    }
}
