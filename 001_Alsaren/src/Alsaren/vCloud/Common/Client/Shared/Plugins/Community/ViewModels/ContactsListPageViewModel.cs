/*
 * Lists the device's contacts that match registered users, so the current account can send them
 * friend requests. LoadData reads the device contacts and asks the server which of them belong to
 * users. It then drops the current account, fetches the ids that already have applications, and
 * builds one ContactCellViewModel per user into _contactList, the unfiltered master list. Contacts
 * is never edited in place: it is replaced by a new collection, followed by a change notice. The
 * search callback filters _contactList by display name, and clearing the search text restores the
 * full list. The constructor starts LoadData without awaiting it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    internal class ContactsListPageViewModel : BasePageViewModel, IContactsListPageViewModel, ISearchViewModel
    {
        public ObservableCollection<ContactCellViewModel> Contacts { get; private set; }

        public PrimarySearchBarViewModel SearchViewModel { get; }

        private readonly IPlatformManager _platformManager;
        private readonly IContactsManager _contactsManager;

        /// <summary>
        /// The master list, which is never filtered. Contacts holds a copy of it or a filtered
        /// subset.
        /// </summary>
        private readonly IList<ContactCellViewModel> _contactList;

        public ContactsListPageViewModel()
        {
            _contactList = new List<ContactCellViewModel>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _contactsManager = AppManager.Instance.GetManager<IContactsManager>();

            Contacts = new ObservableCollection<ContactCellViewModel>();
            SearchViewModel = new PrimarySearchBarViewModel(OnSearch);
            SearchViewModel.PropertyChanged += OnPropertyChanged;
            LoadData();
        }

        public async void LoadData()
        {
            var localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            //设备上存的联系人
            var deviceContacts = await _platformManager.ContactsHelper.GetContacts();
            // An existing list is reused, so the sequence is not enumerated more than once by the
            // later Any and FirstOrDefault calls.
            var contactList = deviceContacts as IList<ContactInfo> ?? deviceContacts.ToList();
            // With no device contacts, the server is never queried and Contacts stays empty.
            if (contactList.Any())
            {
                
                //服务器返回的本地对应的用户
                var serverContacts = await _contactsManager.GetUsersByPhonesAsync(contactList);
                // Removes the signed-in account from the results, so users cannot add themselves.
                serverContacts = serverContacts.Where(s => s.UserAddress.Id != localDataManager.AccountId);
                var serverContactInfoList = serverContacts as IList<ContactInfo> ?? serverContacts.ToList();

                var alreadyApplyList = await _contactsManager.GetApplyForms(localDataManager.AccountId,
                        serverContactInfoList.Select(c => c.UserAddress.Id).ToList());

                var applyForms = alreadyApplyList as IList<string> ?? alreadyApplyList.ToList();
                foreach (var contact in serverContactInfoList)
                {
                    // Matches each server result back to its device entry by ContactId and copies
                    // across the name stored on the device.
                    var deviceContact = contactList.FirstOrDefault(c => c.ContactId == contact.ContactId);
                    if (deviceContact != null)
                    {
                        //这是为了设置本地添加的备注名
                        contact.ContactName = deviceContact.ContactName;
                    }

                    var hasAlreadySent = false;
                    // FirstOrDefault yields null when the user id is not among the applications,
                    // so the empty check works as a membership test.
                    if (!string.IsNullOrEmpty(applyForms.FirstOrDefault(c => c == contact.UserAddress.Id)))
                    {
                        hasAlreadySent = true;
                    }

                    // _contactList is not cleared first, so every call of LoadData appends its
                    // rows to those already there.
                    _contactList.Add(new ContactCellViewModel(contact, hasAlreadySent));
                }

                Contacts = new ObservableCollection<ContactCellViewModel>(_contactList);
                OnPropertyChanged(() => Contacts);
            }
        }

        private void OnSearch()
        {
            string keyword = SearchViewModel.SearchBarText;
            // This is an ordinal, case-sensitive substring match; for example, "an" matches "Jane"
            // but not "ANNA".
            var contacts = _contactList.Where(c => c.DisplayName.Contains(keyword)).ToList();
            Contacts = new ObservableCollection<ContactCellViewModel>(contacts);
            OnPropertyChanged(() => Contacts);
        }

        private void OnPropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only an emptied or whitespace-only search is handled here, where it restores the
            // full list; any other filtering goes through OnSearch.
            if (e.PropertyName == nameof(PrimarySearchBarViewModel.SearchBarText) && string.IsNullOrWhiteSpace(SearchViewModel.SearchBarText))
            {
                Contacts = new ObservableCollection<ContactCellViewModel>(_contactList);
                OnPropertyChanged(() => Contacts);
            }
        }

        public override void Dispose()
        {
            SearchViewModel.PropertyChanged -= OnPropertyChanged;
            base.Dispose();
        }
    }
}
