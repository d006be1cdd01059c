/*
 * Builds the profile shown for one chat. A group chat gets a GroupInfoPageViewModel from the
 * table's id and name. A one-to-one chat looks up its members through the message manager and
 * builds a ContactProfilePageViewModel for the member who is not the current account. Only one of
 * the two profile properties is set and the other stays null, so IsGroup tells a view which one to
 * use. ShowProfileCommand opens a contact profile page for a passed contact profile or group
 * member, and does nothing for any other argument.
 */
using System.Linq;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    public class ChatDetailViewModel : ViewModel
    {
        public ContactProfilePageViewModel ContactProfile { get; }

        // 聊天室信息
        public bool IsGroup { get; }
        public GroupInfoPageViewModel GroupProfile { get; }

        public ICommand ShowProfileCommand { get; }

        public ChatDetailViewModel(LocalChatTable localChatTable)
        {
            IsGroup = localChatTable.IsGroup;
            ShowProfileCommand = new RelayCommand(ShowProfileView);
            if (IsGroup)
            {
                GroupProfile = new GroupInfoPageViewModel(localChatTable.Id, localChatTable.Name);
            }
            else
            {
                var members = AppManager.Instance.GetManager<IMessageManager>().GetMemebersById(localChatTable.Id);
                var accountManager = AppManager.Instance.GetManager<IAccountManager>();
                var currentUserId = accountManager.CurrentAccountDetail.Id;

                // Takes the first member whose id differs from the signed-in account's id, which
                // in a one-to-one chat is the other party.
                var member = members.FirstOrDefault(m => m.MemberId != currentUserId);
                if (member == null)
                {
                    // A chat with no member other than the current user fails construction, and
                    // the message names the current user's id.
                    throw new global::System.NullReferenceException($"LocalTableMember {currentUserId} is null");
                }
                
                ContactProfile = new ContactProfilePageViewModel(member.MemberId, member.MemberName, member.DisplaySmallAvatar, false);
            }
        }

        private void ShowProfileView(object args)
        {
            var uiManager = AppManager.Instance.GetManager<IUIManager>();
            if (args is ContactProfilePageViewModel contactInfo)
            {
                uiManager.ShowPageAsync<Interfaces.IContactProfilePageViewModel>(contactInfo, false, true);
            }
            else if (args is GroupMemberViewModel member)
            {
                // A group member is turned into a contact profile, so both argument kinds open the
                // same page type.
                var profileView = new ContactProfilePageViewModel(member.MemberId, member.DisplayName, member.Icon, false);
                uiManager.ShowPageAsync<Interfaces.IContactProfilePageViewModel>(profileView, false, true);
            }
        }
    }
}
