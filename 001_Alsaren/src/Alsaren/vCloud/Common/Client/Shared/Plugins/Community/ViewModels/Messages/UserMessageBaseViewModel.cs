/*
 * Base for chat messages that have a sender. It adds the sender's id, name and avatar to the base
 * fields and wires two commands. TouchCommand forwards to the virtual OnTouch, which derived types
 * override to play, download or open their content. ShowProfileCommand opens the sender's contact
 * profile page.
 */
using System;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.Other;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages
{
    /// <summary>
    /// 用户消息抽象类
    /// </summary>
    internal abstract class UserMessageBaseViewModel : ChatMessageBaseViewModel
    {
        protected UserMessageBaseViewModel(string tableId, string messageId, DateTime time, string userId,
                                           string userName, byte[] userAvatar) : base(tableId, messageId, time)
        {
            UserId = userId;
            UserName = userName;
            UserAvatar = userAvatar;

            // ShowProfileView reads UserId, UserName and UserAvatar only when it runs, so later
            // changes to the name or avatar appear on the profile page.
            TouchCommand = new ButtonCommand(OnTouch);
            ShowProfileCommand = new RelayCommand(ShowProfileView);
        }

        private void ShowProfileView()
        {
            var uiManager = AppManager.Instance.GetManager<IUIManager>();
            var vm = new ContactProfilePageViewModel(UserId, UserName, UserAvatar, true);
            uiManager.ShowPageAsync<Interfaces.IContactProfilePageViewModel>(vm, false, true);
        }

        public string UserId { get; }

        private string _userName;

        public string UserName
        {
            get { return _userName; }
            set
            {
                if (_userName != value)
                {
                    _userName = value;
                    OnPropertyChanged(() => UserName);
                }
            }
        }

        private byte[] _userAvatar;

        public byte[] UserAvatar
        {
            get { return _userAvatar; }
            set
            {
                // Reference comparison: a new array with the same bytes still notifies.
                if (value != _userAvatar)
                {
                    _userAvatar = value;
                    OnPropertyChanged(() => UserAvatar);
                }
            }
        }

        public ICommand TouchCommand { get; }

        public ICommand ShowProfileCommand { get; }

        /// <summary>
        /// Empty by default, so touching a message type that does not override it does nothing.
        /// </summary>
        protected virtual void OnTouch(object obj)
        {
        }
    }
}
