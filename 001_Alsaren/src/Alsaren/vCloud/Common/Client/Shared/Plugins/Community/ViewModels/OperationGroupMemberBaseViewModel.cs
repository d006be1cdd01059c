/*
 * Shared base for pages that pick contacts for a group operation. ContactList and Addresses are
 * protected and are not assigned here. Contacts whose PropertyChanged is wired to
 * OnContactPropertyChanged keep CheckedAddresses in step with their Checked flag and refresh the
 * selection count text. Each search text change re-runs the filter, which rebuilds Contacts from
 * ContactList. IsSelectAll pushes one Checked value to every user address in Addresses, and those
 * changes flow back through the same handler. Dispose unhooks that handler from each ContactList
 * entry, so ContactList has to be set by then.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    public abstract class OperationGroupMemberBaseViewModel : BasePageViewModel, ISearchViewModel, IUserSelectViewModel
    {
        private bool _isSelectAll;
        protected IGroupManager GroupManager;
        protected IContactsManager ContactsManager;
        protected IList<UserAddressViewModel> ContactList;
        public PrimarySearchBarViewModel SearchViewModel { get; }

        public ObservableCollection<UserAddressViewModel> Contacts { get; protected set; }

        public string HeaderDescription { get; }
        public ICommand ConfirmCommand { get; protected set; }
        public ObservableCollection<IAddressViewModel> Addresses { get; protected set; }
        public ObservableCollection<IAddressViewModel> CheckedAddresses { get; protected set; }

        public bool IsDeleteStatus { get; set; }
        public bool IsAddGroupMember { get; set; }

        public bool IsSelectAll
        {
            get => _isSelectAll;
            set
            {
                // Only a real change pushes the flag. Setting the same value again does not
                // re-check items the user unchecked one by one.
                if (_isSelectAll != value)
                {
                    _isSelectAll = value;
                    OnPropertyChanged(() => IsSelectAll);

                    // Addresses has to be non-null whenever this value changes. Entries that are
                    // not user addresses are left alone, and each Checked change reaches
                    // OnContactPropertyChanged for subscribed items.
                    foreach (var model in Addresses)
                    {
                        if(model is UserAddressViewModel ua)
                        {
                            ua.Checked = IsSelectAll;
                        }
                    }
                }
            }
        }

        public string SelectedAddressDescription
        {
            get
            {
                // The count reads 0 while no collection exists, and it fills the first placeholder
                // of the translated format.
                var num = CheckedAddresses?.Count ?? 0;
                return string.Format(TranslateHelper.Translate("SelectedAddressDescriptionFormat"), num);
            }
        }

        protected OperationGroupMemberBaseViewModel()
        {
            GroupManager = AppManager.Instance.GetManager<IGroupManager>();
            ContactsManager = AppManager.Instance.GetManager<IContactsManager>();
            SearchViewModel = new PrimarySearchBarViewModel(GetFilterData);
            SearchViewModel.PropertyChanged += OnSearchTextPropertyChanged;
            CheckedAddresses = new ObservableCollection<IAddressViewModel>();
        }

        private void OnSearchTextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SearchViewModel.SearchBarText))
            {
                GetFilterData();
            }
        }

        protected virtual void GetFilterData()
        {
            // There is nothing to filter before ContactList is loaded, or when it is empty. In
            // that case Contacts keeps its current value.
            if (ContactList == null || !ContactList.Any())
            {
                return;
            }

            var keyword = SearchViewModel.SearchBarText;
            if (string.IsNullOrWhiteSpace(keyword))
            {
                Contacts = new ObservableCollection<UserAddressViewModel>(ContactList);
                OnPropertyChanged(() => Contacts);
                return;
            }

            // Uses a case-sensitive substring match on DisplayName: "an" matches "Dan" and
            // "Joanna" but not "ANDY".
            var filterList = ContactList.Where(c => c.DisplayName.Contains(keyword)).ToList();
            Contacts = new ObservableCollection<UserAddressViewModel>(filterList);
            OnPropertyChanged(() => Contacts);
        }

        protected void OnContactPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(UserAddressViewModel.Checked))
            {
                if (sender is UserAddressViewModel userViewModel)
                {
                    if (userViewModel.Checked)
                    {
                        // The Id check keeps CheckedAddresses free of duplicates when the same
                        // contact is checked again.
                        if (!CheckedAddresses.Any(v => v.Id == userViewModel.Id))
                        {
                            CheckedAddresses.Add(userViewModel);
                        }
                    }
                    else
                    {
                        // Finds the entry by Id rather than by reference, so an entry with the
                        // same Id is removed even if it is another object.
                        var item = CheckedAddresses.FirstOrDefault(v => v.Id == userViewModel.Id);
                        if (item != null)
                        {
                            CheckedAddresses.Remove(item);
                        }
                    }
                }

                // Raised for every Checked change, so the count text always follows
                // CheckedAddresses.
                OnPropertyChanged(() => SelectedAddressDescription);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            foreach (var user in ContactList)
            {
                user.PropertyChanged -= OnContactPropertyChanged;
            }
            SearchViewModel.PropertyChanged -= OnSearchTextPropertyChanged;
        }
    }
}
