/*
 * Contacts tab that builds two observable lists, one of contact view models and one of group view
 * models, from the contacts manager and the group manager. It keeps both lists in step with
 * manager events, filters them by the search bar text, and tracks one selection that is either a
 * contact or a group, never both. ApplyRequest is raised when a friend request or a group-join
 * request is pending or arrives, and is cleared when the new-friends page opens. The constructor
 * attaches the handlers and Dispose detaches them. Every list change driven by an event runs
 * through the main dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using LocalGroupAddress = Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.LocalGroupAddress;
using LocalUserAddress = Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.LocalUserAddress;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    public class ContactsTabViewModel : CommunityViewModelBase
    {
        private readonly IContactsManager _contactsManager;
        private readonly IPlatformManager _platformManager;
        private readonly IGroupManager _groupManager;

        /// <summary>
        /// Replaced wholesale by LoadAddresses and FilterData, so it needs a private setter and
        /// explicit notifications; the event handlers change whichever instance is current at the
        /// time.
        /// </summary>
        public ObservableCollection<UserAddressViewModel> Addresses { get; private set; }

        private bool _applyRequest;
        private UserAddressViewModel _selectedAddress;
        /// <summary>
        /// Setting a contact clears the group selection and notifies both properties, so at most
        /// one of the two is ever set.
        /// </summary>
        public UserAddressViewModel SelectedAddress
        {
            get => _selectedAddress;
            set
            {
                _selectedAddress = value;
                _selectedChatGroup = null;
                OnPropertyChanged(() => SelectedChatGroup);
                OnPropertyChanged(() => SelectedAddress);
            }
        }

        private GroupAddressViewModel _selectedChatGroup;

        /// <summary>
        /// Mirrors SelectedAddress: picking a group clears the contact selection.
        /// </summary>
        public GroupAddressViewModel SelectedChatGroup
        {
            get => _selectedChatGroup;
            set
            {
                _selectedChatGroup = value;
                _selectedAddress = null;
                OnPropertyChanged(() => SelectedChatGroup);
                OnPropertyChanged(() => SelectedAddress);
            }
        }

        public ObservableCollection<GroupAddressViewModel> ChatGroups { get; private set; }

        public bool ApplyRequest
        {
            get => _applyRequest;
            set
            {
                _applyRequest = value;
                OnPropertyChanged(nameof(ApplyRequest));
            }
        }

        public ICommand NewFriendsCommand { get; }

        public ContactsTabViewModel()
        {
            _groupManager = AppManager.Instance.GetManager<IGroupManager>();
            _contactsManager = AppManager.Instance.GetManager<IContactsManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            // Both lists must be loaded before ApplyRequest is computed below, because that check
            // reads Addresses and ChatGroups.
            LoadAddresses();
            LoadGroups();
            _contactsManager.AddressCollectionChanged += OnAddressCollectionChanged;
            _contactsManager.ApplyBeFriendReceived += OnApplyBeFriendReceived;
            _contactsManager.DeleteFriendReceived += OnDeleteFriendReceived;
            _contactsManager.ContactInfoUpdated += OnContactInfoUpdated;
            _groupManager.AddressCollectionChanged += OnGroupsChanged;
            _groupManager.JoinInGroupReceived += OnJoinInGroupReceived;
            // A request counts only if it is unhandled and does not refer to someone already
            // present. For example, an unhandled friend request from sender "a" does not raise the
            // flag when Addresses already holds an item with id "a"; the same rule applies to
            // group ids in ChatGroups.
            ApplyRequest = _contactsManager.GetAllApplyBeFriendInfoes().Any(i => !Addresses.Any(a => a.Id == i.SenderId) && i.ApplyStatus == ApplyStatus.Unhandle) ||
                _groupManager.GetAllApplyJoinGroupInfInfoes().Any(i => !ChatGroups.Any(g => g.Id == i.GroupId) && i.ApplyStatus == ApplyStatus.Unhandle);
            NewFriendsCommand = new ButtonCommand(OnShowNewFriends);
        }


        protected override void FilterData()
        {
            // An empty search rebuilds both lists from the managers, which discards any earlier
            // filtering.
            if (string.IsNullOrEmpty(SearchViewModel.SearchBarText))
            {
                LoadAddresses();
                OnPropertyChanged(() => Addresses);
                LoadGroups();
                OnPropertyChanged(() => ChatGroups);
                return;
            }
            // Filters the list that is current now, not the full manager list, and ignores case by
            // comparing upper-invariant text. Typing "Al" over ["Alice","Bob"] keeps Alice, and
            // typing "A" after that still shows only Alice, because Bob is gone until the text is
            // cleared.
            var infos = Addresses.Where(c => c.DisplayName.ToUpperInvariant().Contains(SearchViewModel.SearchBarText.ToUpperInvariant()));
            Addresses = new ObservableCollection<UserAddressViewModel>(infos);

            // Update display name list
            OnPropertyChanged(() => Addresses);
            var infos2 = ChatGroups.Where(g => g.DisplayName.ToUpperInvariant().Contains(SearchViewModel.SearchBarText.ToUpperInvariant()));
            ChatGroups = new ObservableCollection<GroupAddressViewModel>(infos2);

            // Update display name list
            OnPropertyChanged(() => ChatGroups);
        }

        private void OnGroupsChanged(object sender, CollectionChangedArgs<LocalGroupAddress> e)
        {
            // Changes to the ObservableCollection are made inside MainDispatcher.Invoke, so they
            // run on the main dispatcher's thread.
            _platformManager.MainDispatcher.Invoke(() =>
            {
                // Additions are handled before removals, so an id that appears in both sets ends
                // up removed.
                if (e.AddedItems != null && e.AddedItems.Any())
                {
                    AddGroups(e.AddedItems);
                }
                if (e.RemovedItems != null && e.RemovedItems.Any())
                {
                    RemoveGroups(e.RemovedItems);
                }
            });
        }

        private void AddGroups(IEnumerable<LocalGroupAddress> groupAddresses)
        {
            foreach (var groupAddress in groupAddresses)
            {
                // Ids that are already present are skipped, so repeated notifications add no
                // duplicates; new groups go in at the top.
                var exitsItem = ChatGroups.FirstOrDefault(u => u.Id == groupAddress.Id);
                if (exitsItem == null)
                {
                    ChatGroups.Insert(0, new GroupAddressViewModel(groupAddress));
                }
            }
        }

        private void RemoveGroups(IEnumerable<LocalGroupAddress> groupAddresses)
        {
            var newIds = groupAddresses.Select(u => u.Id);
            // newIds is a lazy query that is evaluated again for every Contains call; ToList takes
            // a snapshot so that removing items does not change the collection while it is being
            // enumerated.
            foreach (var item in ChatGroups.Where(u => newIds.Contains(u.Id)).ToList())
            {
                ChatGroups.Remove(item);
            }
        }

        private void LoadAddresses()
        {
            var infos = _contactsManager.ContactsAddresses.Select(m => new UserAddressViewModel(m));
            Addresses = new ObservableCollection<UserAddressViewModel>(infos);
        }

        private void LoadGroups()
        {
            var infos = _groupManager.Groups.Select(m => new GroupAddressViewModel(m)).ToList();
            ChatGroups = new ObservableCollection<GroupAddressViewModel>(infos);
        }

        /// <summary>
        /// Runs without the dispatcher and only updates properties on existing items; list
        /// membership is never changed here. Contacts that are missing from the current list, which
        /// may be filtered, are skipped.
        /// </summary>
        private void OnContactInfoUpdated(object sender, IEnumerable<IChangedContactInfo> e)
        {
            foreach (var changedInfo in e)
            {
                switch (changedInfo)
                {
                    case ChangedContactDisplayName displayNameInfo:
                        var addressViewModelConcerned = Addresses.FirstOrDefault(u => u.Id == displayNameInfo.ContactId);
                        if (addressViewModelConcerned == null) continue;
                        addressViewModelConcerned.UpdateDisplayName(displayNameInfo.DisplayName);
                        // Inside the switch, continue moves on to the next changed info in the
                        // foreach loop.
                        continue;

                    case ChangedContactAvatar avatarInfo:
                        var avatarChanged = Addresses.FirstOrDefault(u => u.Id == avatarInfo.ContactId);
                        avatarChanged?.UpdateUserAvatar(avatarInfo.SmallAvatar);
                        continue;

                    default:
                        continue;
                }
            }
        }

        private void OnDeleteFriendReceived(object sender, string friendId)
        {
            _platformManager.MainDispatcher.Invoke(() =>
            {
                // Removes only the first item whose id matches.
                var vm = Addresses.FirstOrDefault(u => u.Id == friendId);
                if (vm != null)
                {
                    Addresses.Remove(vm);
                }
            });
        }

        private void OnApplyBeFriendReceived(object sender, ApplyBeFriendEventArgs e)
        {
            // Unlike the check in the constructor, any incoming request raises the flag, whether
            // or not the sender is already a contact.
            ApplyRequest = true;
        }

        private void OnJoinInGroupReceived(object sender, ApplyJoinInGroupEventArgs e)
        {
            ApplyRequest = true;
        }
        /// <summary>
        /// Only null is checked here, so an empty sequence still dispatches and does nothing.
        /// Additions and removals each dispatch separately, and additions run first.
        /// </summary>
        private void OnAddressCollectionChanged(object sender,CollectionChangedArgs<LocalUserAddress> e)
        {
            if (e.AddedItems != null)
            {
                AddContacts(e.AddedItems);
            }
            if (e.RemovedItems != null)
            {
                RemoveContacts(e.RemovedItems);
            }
        }

        private void AddContacts(IEnumerable<LocalUserAddress> userAddresses)
        {
            _platformManager.MainDispatcher.Invoke(() =>
            {
                foreach (var userAddress in userAddresses)
                {
                    var exitsItem = Addresses.FirstOrDefault(u => u.Id == userAddress.Id);
                    // Skips contacts already in the list; new contacts are put at the top.
                    if (exitsItem == null)
                    {
                        Addresses.Insert(0, new UserAddressViewModel(userAddress));
                    }
                }
            });
        }

        private void RemoveContacts(IEnumerable<LocalUserAddress> userAddresses)
        {
            _platformManager.MainDispatcher.Invoke(() =>
            {
                var newIds = userAddresses.Select(u => u.Id);
                // The ToList snapshot lets items be removed while the matches are iterated.
                foreach (var item in Addresses.Where(u => newIds.Contains(u.Id)).ToList())
                {
                    Addresses.Remove(item);
                }
            });
        }

        public override void Dispose()
        {
            // Detaches the same six handlers that the constructor attached.
            _contactsManager.AddressCollectionChanged -= OnAddressCollectionChanged;
            _contactsManager.ApplyBeFriendReceived -= OnApplyBeFriendReceived;
            _contactsManager.DeleteFriendReceived -= OnDeleteFriendReceived;
            _contactsManager.ContactInfoUpdated -= OnContactInfoUpdated;
            _groupManager.AddressCollectionChanged -= OnGroupsChanged;
            _groupManager.JoinInGroupReceived -= OnJoinInGroupReceived;
        }

        private async void OnShowNewFriends(object obj)
        {
            // The flag is cleared before the navigation is awaited, so it stays off even if
            // showing the page fails.
            ApplyRequest = false;
            await UIManager.ShowPageAsync<INewFriendsPageViewModel>(null, false);
        }
    }
}
