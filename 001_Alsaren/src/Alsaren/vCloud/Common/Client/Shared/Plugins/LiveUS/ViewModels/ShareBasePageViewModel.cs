/*
 * Drives a share-target picker. It lists the user's groups and contacts as checkable address view
 * models and keeps a separate selection list. A derived page acts on that selection when Send
 * runs. Addresses is rebuilt from the group and contact managers whenever the search text changes,
 * while CheckedAddresses survives each rebuild and is matched back by Id so ticks reappear. Every
 * address view model reports Checked changes to one handler, which adds or removes the entry in
 * CheckedAddresses and refreshes the count text. Show opens the share panel only when something is
 * checked, Cancel hides it, and Dispose detaches the manager and search handlers and drops both
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels
{
    public class ShareBasePageViewModel : BasePageViewModel, IUserSelectViewModel, ISearchViewModel
    {
        #region Fields

        private bool _isShareVisible;
        private string _leaveMessage;
        private bool _isSelectAll;

        private readonly IContactsManager _contactsManager;
        private readonly IGroupManager _groupManager;
        private readonly IPlatformManager _platformManager;

        #endregion

        #region Public Properties

        /// <summary>
        /// Current, search-filtered list with groups followed by contacts; it is cleared and
        /// refilled with new view model instances on every search change.
        /// </summary>
        public ObservableCollection<IAddressViewModel> Addresses { get; private set; }

        /// <summary>
        /// Selection that outlives filtering; entries are unique by Id and may be instances left
        /// over from an earlier rebuild of Addresses.
        /// </summary>
        public ObservableCollection<IAddressViewModel> CheckedAddresses { get; private set; }

        public string HeaderDescription { get; protected set; }

        public ICommand ConfirmCommand { get; }

        public PrimarySearchBarViewModel SearchViewModel { get; }
        public ICommand SendShareCommand { get; }

        public ICommand CancelShareCommand { get; }

        public ICommand ShowShareCommand { get; }

        public bool IsShareVisible
        {
            get { return _isShareVisible; }
            set
            {
                _isShareVisible = value;
                OnPropertyChanged(() => IsShareVisible);
            }
        }

        public string LeaveMessage
        {
            get { return _leaveMessage; }
            set
            {
                _leaveMessage = value;
                OnPropertyChanged(() => LeaveMessage);
            }
        }

        public bool IsSelectAll
        {
            get { return _isSelectAll; }
            set
            {
                _isSelectAll = value;
                // Ticks or unticks only the entries now in Addresses, so with a search active the
                // hidden addresses keep their previous state; each change flows through the
                // Checked handler into CheckedAddresses.
                IsSelectAllChange(_isSelectAll);
                OnPropertyChanged(() => _isSelectAll);
            }
        }

        /// <summary>
        /// Recomputed on each read, so with three checked entries the translated format is filled
        /// with 3; the Checked handler raises it so the view re-reads the count.
        /// </summary>
        public string SelectedAddressDescription => string.Format(TranslateHelper.Translate("SelectedAddressDescriptionFormat"), CheckedAddresses.Count);

        public bool IsDeleteStatus { get; set; }

        public bool IsAddGroupMember { get; set; }

        #endregion

        #region Constructor

        protected ShareBasePageViewModel()
        {
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();

            HeaderDescription = TranslateHelper.Translate("ShareWith");
            Addresses = new ObservableCollection<IAddressViewModel>();
            CheckedAddresses = new ObservableCollection<IAddressViewModel>();

            SendShareCommand = new ButtonCommand(OnExecuteSend, TranslateHelper.Translate("Send"), null);
            CancelShareCommand = new ButtonCommand(OnExecuteCancel, TranslateHelper.Translate("Cancel"), null);
            ShowShareCommand = new ButtonCommand(OnExecuteShow, "", null);

            // Confirm and Send are the same command object, so both run OnExecuteSend.
            ConfirmCommand = SendShareCommand;

            SearchViewModel = new PrimarySearchBarViewModel(InitializeFilterData);
            SearchViewModel.PropertyChanged += OnSearchTextPropertyChanged;

            _contactsManager = AppManager.Instance.GetManager<IContactsManager>();
            _contactsManager.ContactInfoUpdated += OnContactInfoUpdated;

            _groupManager = AppManager.Instance.GetManager<IGroupManager>();
            _groupManager.GroupMembersChanged += OnGroupMembersChanged;
            
            // Must come last: the first fill reads SearchViewModel and both managers, which are
            // only assigned above.
            InitializeFilterData();
        }

        #endregion

        #region Private

        private void OnSearchTextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the search text triggers a rebuild; other search bar properties are
            // ignored.
            if (e.PropertyName == "SearchBarText")
            {
                InitializeFilterData();
            }
        }

        private void InitializeFilterData()
        {
            // Clears and refills rather than diffing; the selection lives in CheckedAddresses, not
            // in these instances, so nothing is lost here.
            Addresses.Clear();

            CreateGroups();
            CreateContacts();
        }

        private void IsSelectAllChange(bool value)
        {
            foreach (var address in Addresses)
            {
                var groupAddress = address as GroupAddressViewModel;
                if (groupAddress != null)
                {
                    groupAddress.Checked = value;
                }

                var userAddress = address as UserAddressViewModel;
                if (userAddress != null)
                {
                    userAddress.Checked = value;
                }
            }
        }

        private void CreateGroups()
        {
            // Null or empty search text shows every group; otherwise it keeps groups whose
            // DisplayName contains the text, ignoring case, e.g. search "ab" keeps "Lab Team"
            // because "LAB TEAM" contains "AB".
            IEnumerable<LocalGroupAddress> targets = string.IsNullOrEmpty(SearchViewModel.SearchBarText)
                ? _groupManager.Groups
                : _groupManager.Groups.Where(g => g.DisplayName.ToUpperInvariant().Contains(SearchViewModel.SearchBarText.ToUpperInvariant()));

            foreach (var group in targets)
            {
                // The limit check is handed to each view model as a delegate and is evaluated
                // against the shared CheckedAddresses at call time.
                var data = new GroupAddressViewModel(group, IsLargerThanMaxSelectedCount);
                // Checked is restored before the handler is attached, so this restore neither
                // re-adds the entry nor raises the count text.
                data.Checked = CheckedAddresses.Any(v => v.Id == data.Id);
                data.PropertyChanged += OnPropertyChanged;
                Addresses.Add(data);
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to Checked; groups and users are handled the same way, and selection
            // entries are matched by Id rather than by reference.
            if (e.PropertyName == "Checked")
            {
                var groupViewModel = sender as GroupAddressViewModel;
                if (groupViewModel != null)
                {
                    if (groupViewModel.Checked)
                    {
                        if (!CheckedAddresses.Any(v => v.Id == groupViewModel.Id))
                        {
                            CheckedAddresses.Add(groupViewModel);
                        }
                    }
                    else
                    {
                        // Looks up by Id because the stored entry may be an older instance of the
                        // same address from before a search rebuild.
                        var item = CheckedAddresses.FirstOrDefault(v => v.Id == groupViewModel.Id);

                        if (item != null)
                        {
                            CheckedAddresses.Remove(item);
                        }
                    }
                }

                var userViewModel = sender as UserAddressViewModel;
                if (userViewModel != null)
                {
                    if (userViewModel.Checked)
                    {
                        if (!CheckedAddresses.Any(v => v.Id == userViewModel.Id))
                        {
                            CheckedAddresses.Add(userViewModel);
                        }
                    }
                    else
                    {
                        var item = CheckedAddresses.FirstOrDefault(v => v.Id == userViewModel.Id);

                        if (item != null)
                        {
                            CheckedAddresses.Remove(item);
                        }
                    }
                }

                OnPropertyChanged(() => SelectedAddressDescription);
            }
        }

        /// <summary>
        /// Returns true when another address may be selected. Logins from a personal computer have
        /// no limit; otherwise five or more selected entries show a hint and return false, e.g.
        /// with 4 checked a fifth is allowed, with 5 checked a sixth is refused.
        /// </summary>
        private bool IsLargerThanMaxSelectedCount()
        {
            if (_platformManager.LoginSource == LoginSource.PersonalComputer)
            {
                return true;
            }

            if (CheckedAddresses.Count >= 5)
            {
                AppManager.Instance.GetManager<IUIManager>().ShowHintMessage(TranslateHelper.Translate("LimitSharedCount"));
                return false;
            }

            return true;
        }

        private void CreateContacts()
        {
            IEnumerable<LocalUserAddress> targets = string.IsNullOrEmpty(SearchViewModel.SearchBarText)
                ? _contactsManager.ContactsAddresses
                : _contactsManager.ContactsAddresses.Where(u => u.DisplayName.ToUpperInvariant().Contains(SearchViewModel.SearchBarText.ToUpperInvariant()));

            foreach (var contact in targets)
            {
                var data = new UserAddressViewModel(contact, IsLargerThanMaxSelectedCount);
                data.Checked = CheckedAddresses.Any(v => v.Id == data.Id);
                data.PropertyChanged += OnPropertyChanged;

                Addresses.Add(data);
            }
        }

        protected virtual void OnExecuteSend(object o)
        {
            // The base behaviour only marks the page busy; subclasses override this to perform the
            // actual share.
            IsBusy = true;
        }

        /// <summary>
        /// Hides the share panel but keeps the current selection.
        /// </summary>
        private void OnExecuteCancel(object o)
        {
            IsShareVisible = false;
        }

        private void OnExecuteShow(object o)
        {
            // With nothing selected the page is closed instead of opening an empty share panel.
            if (CheckedAddresses.Count <= 0)
            {
                OnClosedRequest();
                return;
            }

            IsShareVisible = true;
        }

        private void OnGroupMembersChanged(object sender, string e)
        {
            // ignored
        }

        private void OnContactInfoUpdated(object sender, IEnumerable<IChangedContactInfo> e)
        {
            // ignored
        }

        public override void Dispose()
        {
            // Detaching from the managers and the search bar stops their events from reaching this
            // instance after disposal.
            base.Dispose();

            _contactsManager.ContactInfoUpdated -= OnContactInfoUpdated;

            _groupManager.GroupMembersChanged -= OnGroupMembersChanged;

            SearchViewModel.PropertyChanged -= OnSearchTextPropertyChanged;

            // Both collections are null from here on, so members that read them, such as
            // SelectedAddressDescription, must not be used after Dispose.
            CheckedAddresses = null;
            Addresses = null;
        }

        #endregion
    }
}
