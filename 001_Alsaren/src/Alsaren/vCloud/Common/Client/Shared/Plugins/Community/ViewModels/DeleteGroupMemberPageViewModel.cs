/*
 * Lists a group's cached members, leaving out the current account, as checkable contacts, and
 * sends the checked ones to the group manager on confirm. The members come from
 * GroupManager.GroupMembers for the given group id. A missing or null entry gives an empty list.
 * ContactList, Contacts and Addresses all hold the same UserAddressViewModel instances, and each
 * instance's PropertyChanged is routed to OnContactPropertyChanged. A null group id requests close
 * and returns before DeleteCommand, ConfirmCommand and the lists are set.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    internal sealed class DeleteGroupMemberPageViewModel : OperationGroupMemberBaseViewModel, IDeleteGroupMemberPageViewModel
    {
        private readonly IUIManager _uiManager;
        private readonly string _groupId;

        public ICommand DeleteCommand { get; }

        public DeleteGroupMemberPageViewModel(string groupId)
        {
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            // This is set before the null check, so it holds even when the page closes at once.
            IsDeleteStatus = true;
            if (null == groupId)
            {
                OnClosedRequest();
                return;
            }

            _groupId = groupId;
            DeleteCommand = new RelayCommand(OnDeleteExecute);
            var userId = AppManager.Instance.GetManager<ILocalDataManager>().AccountId;
            var members = new global::System.Collections.Generic.List<LocalTableMember>();
            // The key is checked before indexing. A missing key or a null value both fall back to
            // the empty list.
            if(GroupManager.GroupMembers.ContainsKey(groupId))
            {
                var theMembers = GroupManager.GroupMembers[groupId];
                if (theMembers != null)
                    members = theMembers;
            }
            // Each member except the signed-in account becomes a LocalUserAddress built from its
            // id, small avatar and name.
            ContactList = members.Where(c => c.MemberId != userId).Select(c => new UserAddressViewModel(new LocalUserAddress
                {Id = c.MemberId, SmallAvatar = c.SmallAvatar, RemarkName = c.MemberName})).ToList();
            foreach(var item in ContactList)
            {
                item.PropertyChanged += OnContactPropertyChanged;
            }
            Contacts = new ObservableCollection<UserAddressViewModel>(ContactList);
            Addresses = new ObservableCollection<IAddressViewModel>(ContactList);
            // DeleteCommand and ConfirmCommand both run OnDeleteExecute.
            ConfirmCommand = new ButtonCommand(OnDeleteExecute, TranslateHelper.Translate("Delete"));
        }

        private async void OnDeleteExecute(object obj)
        {
            try
            {
                IsBusy = true;
                // This collects the addresses of the checked contacts. They are passed to
                // ChangeGroupMembersAsync next to an empty list for its other member argument.
                var addContactList = ContactList.Where(c => c.Checked).Select(c => c.Address).ToList();
                if (addContactList.Any())
                {
                    var status =
                        await GroupManager.ChangeGroupMembersAsync(_groupId,
                             new global::System.Collections.Generic.List<LocalUserAddress>(), addContactList);
                    // Only a Success status closes the page. Any other status leaves it open with
                    // the checks kept.
                    if (status == ChangeMemberStatus.Success)
                        OnClosedRequest();
                }
                else
                {
                    // With nothing checked, a hint is shown and the group manager is not called.
                    _uiManager.ShowHintMessage("GroupMemberIsRequired");
                }
            }
            catch (Exception e)
            {
                // Failures are logged, and the finally block resets IsBusy either way.
                Logger.WriteLineError($"Delete group member failed: {e}");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
