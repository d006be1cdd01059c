/*
 * Keeps an in-memory list of friend addresses in step with the local store and the community
 * service, and reports additions, removals and field changes to listeners. The constructor
 * subscribes to community events for loaded contacts, friend requests, deletions, new friendships
 * and contact info changes, and to the message manager's friends-deleted event;
 * OnDisposeManagedResource detaches the same handlers. LoadDataBeforeShowMainPage fills the list
 * from the local store. LoadDataAfterShowMainPageAsync then asks the server for addresses and
 * system messages, and the handlers merge what arrives. Additions and removals on the list are
 * passed to the base class through the notification callback, while field changes are raised
 * through ContactInfoUpdated. Removing a friend also drops that friend's one-to-one chat tables
 * and stored friend requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Controls;

using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Protocol.Messages.Client.AddressBook;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Community
{   
    /// <summary>
    /// The base class receives each batch of added and removed addresses through
    /// OnAddressCollectionChanged, which the list callback forwards to.
    /// </summary>
    public  class ContactsManager : AddressManagerBase<LocalUserAddress>, IContactsManager
    {
        /// <summary>
        /// Holds the in-memory contact objects. UpdateExistingContact edits these objects in place
        /// and then stores them, so anyone holding an item from ContactsAddresses sees the new
        /// values. Every lookup by Id scans this list linearly.
        /// </summary>
        private readonly NotificationList<LocalUserAddress> _contactsAddress;
        /// <summary>
        /// Raised with a list of change records. The list can be empty: if only Phone differs in
        /// UpdateExistingContact, the flag is set but no record is added, and the event still
        /// fires.
        /// </summary>
        public event EventHandler<IEnumerable<IChangedContactInfo>> ContactInfoUpdated;

        private readonly IMessageManager _messageManager;

        /// <summary>
        /// Callers enumerate the live list rather than a snapshot.
        /// </summary>
        public IEnumerable<LocalUserAddress> ContactsAddresses => _contactsAddress;
        /// <summary>
        /// Raised only after the request has been written to the local store.
        /// </summary>
        public event EventHandler< ApplyBeFriendEventArgs> ApplyBeFriendReceived;
        /// <summary>
        /// Raised once per friend id, after that friend's local data has been removed.
        /// </summary>
        public event EventHandler<string> DeleteFriendReceived;

        public ContactsManager()
        {
            // Only added and removed items are requested from the list's callback, so property
            // edits on items never reach OnAddressCollectionChanged.
            _contactsAddress = new NotificationList<LocalUserAddress>(OncollectionChangedCallback, CallBackFeature.AddedItems | CallBackFeature.RemovedItems);
            // The message manager must already be registered with AppManager, because it is
            // subscribed to immediately on the next line.
            _messageManager = AppManager.Instance.GetManager<IMessageManager>();
            _messageManager.FriendsDeleted += OnFriendsDeleted;
            // Each community subscription here has a matching unsubscription in
            // OnDisposeManagedResource.
            VCloudClientManager.Community.ContactsLoaded += OnContactsLoaded;
            VCloudClientManager.Community.ApplyBeFriendReceived += OnApplyBeFriendReceived;
            VCloudClientManager.Community.DeleteFriendReceived += OnDeleteFriendReceived;
            VCloudClientManager.Community.CreateFriendshipReceived += OnCreateFriendshipReceived;
            VCloudClientManager.Community.ContactInfoChanged += OnContactInfoChanged;
        }

        /// <summary>
        /// Addresses are loaded before system messages. Any exception is logged and not rethrown,
        /// so a failure in the first call skips the second and the returned task still completes
        /// normally. This method does not touch the list itself; the list changes only through the
        /// event handlers.
        /// </summary>
        public  async Task LoadDataAfterShowMainPageAsync()
        {
            Logger.WriteLineInfo($@"Begin ContactsManager OnLogin ");
            try
            {
                await VCloudClientManager.Community.LoadAllAddressesAsync();
                await VCloudClientManager.Community.LoadSystemMessages();
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"ContactsManager LoadDataAfterShowMainPageAsync failed : {ex}");
            }
            Logger.WriteLineInfo($@"End ContactsManager OnLogin ");
        }


        /// <summary>
        /// Must run before the server load, because LoadLocalContacts adds entries without checking
        /// for duplicates. OnContactsLoaded then matches the server data against these entries by
        /// Id.
        /// </summary>
        public void LoadDataBeforeShowMainPage()
        {
            LoadLocalContacts();
        }

        /// <summary>
        /// Newest requests come first, ordered by CreateTime.
        /// </summary>
        public IEnumerable<LocalApplyFriendInfo> GetAllApplyBeFriendInfoes()
        {
            return LocalDataManager.GetAll<LocalApplyFriendInfo>().OrderByDescending(m => m.CreateTime);
            
        }
        /// <summary>
        /// For each user the server returns: a friend whose Id is not in the list is stored and
        /// added; a non-friend whose Id is in the list is deleted and removed. The server result is
        /// returned as received. On any exception, an empty list is returned instead.
        /// </summary>
        public async Task<IEnumerable<ContactInfo>> GetUsersByPhonesAsync(IEnumerable<ContactInfo> contacts)
        {
            try
            {
                var contactInfos = await VCloudClientManager.Community.GetUserByLocalContact(contacts);
                // Materialises the result once so that the loop and the return value share the
                // same items.
                var usersList = contactInfos as IList<ContactInfo> ?? contactInfos.ToList();
                foreach (var friend in usersList)
                {
                    var usetAddress = friend.UserAddress;
                    if (friend.IsFriend)
                    {
                        if (ContactsAddresses.All(u => u.Id != usetAddress.Id))
                        {
                            LocalDataManager.Store(usetAddress);
                            _contactsAddress.Add(usetAddress);
                        }
                    }
                    else
                    {
                        if (ContactsAddresses.FirstOrDefault(x => x.Id == usetAddress.Id) != null)
                        {
                            LocalDataManager.Delete(usetAddress);
                            _contactsAddress.Remove(usetAddress);
                        }
                    }
                }
                return usersList;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"GetUsersByPhones, exception:{ex}");
            }
            return new List<ContactInfo>();
        }

        public async Task<IEnumerable<LocalUserAddress>> SearchUserAddress(string keyword)
        {
            return await VCloudClientManager.Community.SearchUserAddress(keyword);
        }

        /// <summary>
        /// Only newRemarkNameFromPage is sent to the server and applied locally. The local remark
        /// is updated and announced only when the server reports success. Exceptions are logged and
        /// yield false.
        /// </summary>
        public async Task<bool> SetContactRemarkName(string friendId, string newRemarkName,string newRemarkNameFromPage)
        {
            try
            {
                var result = await VCloudClientManager.Community.SetContactRemarkName(friendId, newRemarkNameFromPage);
                if (result)
                {
                    UpdateFriendRemark(friendId, newRemarkNameFromPage);
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"SetContactRemarkName, exception:{ex}");
                return false;
            }
        }

       
        /// <summary>
        /// Looks up every table membership of the friend and removes each non-group table through
        /// the message manager, passing the flag through. Group tables the friend belongs to are
        /// left alone.
        /// </summary>
        public void RemoveFriendRelatedChat(string friendId,bool remveChatTableMember=false)
        {
            var chatTableMembers = LocalDataManager.GetMany<LocalTableMember>(m => m.MemberId == friendId);
            foreach (var tableMember in chatTableMembers)
            {
                var table = LocalDataManager.Get<LocalChatTable>(tableMember.TableId);
                if (table != null && !table.IsGroup)
                {
                    _messageManager.RemoveChatTable(table.Id, remveChatTableMember);
                }
            }
        }

        /// <summary>
        /// Returns the first non-group table that contains the friend, in the order the store
        /// returns memberships, or null when there is none.
        /// </summary>
        public LocalChatTable GetChatTablebyfriendId(string friendId)
        {
            var chatTableMembers = LocalDataManager.GetMany<LocalTableMember>(m => m.MemberId == friendId);

            if (chatTableMembers != null)
            {
                foreach (var tableMember in chatTableMembers)
                {
                    var table = LocalDataManager.Get<LocalChatTable>(tableMember.TableId);
                    if (table != null&& !table.IsGroup)
                    {
                        return table;
                    }
                }
            }
            
            return null;
            
        }
        public async Task<IEnumerable<string>> GetApplyForms(string accountId, IEnumerable<string> contactIds)
        {
            return await VCloudClientManager.Community.GetApplyForms(accountId,contactIds);
        }


        /// <summary>
        /// On server success, the passed object's status is set to Accept in place and then stored.
        /// Exceptions are logged and yield false, leaving the status unchanged.
        /// </summary>
        public async Task<bool> AcceptBeFriendAsync(LocalApplyFriendInfo applyInfo)
        {
            var beFriendResult = false;

            try
            {
                beFriendResult = await VCloudClientManager.Community.AcceptBeFriendAsync(applyInfo.Id);
                if (beFriendResult)
                {
                    applyInfo.ApplyStatus = ApplyStatus.Accept;
                    LocalDataManager.Store(applyInfo);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Accept be friend error:{ex}");
            }

            return beFriendResult;
        }

        public async Task<ApplyResultInfo> ApplyContactAsync(string friendId, string description = "")
        {
            return await VCloudClientManager.Community.ApplyAsync(ApplyType.Friend, friendId, description);
        }

        /// <summary>
        /// Local cleanup runs only after the server confirms the deletion. Otherwise the contact
        /// stays in place and false is returned.
        /// </summary>
        public async Task<bool> DeleteContactAsync(string friendId)
        {
            var deleteFriendResult = false;
            try
            {
                deleteFriendResult = await VCloudClientManager.Community.DeleteFriendAsync(friendId);

                if (deleteFriendResult)
                {
                    RemoveFriend(friendId);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"delete contact error:{ex}");
            }


            return deleteFriendResult;
        }

        /// <summary>
        /// Chats are removed first, while the friend's table member records can still be found.
        /// Then the stored address, every stored request from that sender and the list entry go;
        /// the list removal reaches the base class through the callback. An id that is not in the
        /// list still has its stored data deleted; only the list removal is skipped.
        /// </summary>
        private void RemoveFriend(string friendId)
        {
            RemoveFriendRelatedChat(friendId, true);
            LocalDataManager.Delete<LocalUserAddress>(friendId);
            
            LocalDataManager.Delete<LocalApplyFriendInfo>(m => m.SenderId == friendId);
            var contact = ContactsAddresses.FirstOrDefault(m => m.Id == friendId);
            if(contact!=null)
            {
                _contactsAddress.Remove(contact);
            }
            
        }

        /// <summary>
        /// Refreshes the matching contact only when the detail is non-null, not deleted and belongs
        /// to a user already in the list. Other users are returned without being added. On error,
        /// null is returned.
        /// </summary>
        public async Task<UserDetail> GetUserDetailAsync(string userId)
        {
            var userDetail = default(UserDetail);
            try
            {
                userDetail = await VCloudClientManager.Community.GetUserDetailAsync(userId);
                if (userDetail != null && !userDetail.IsDeleted)
                {
                    var existContact = ContactsAddresses.FirstOrDefault(m => m.Id == userDetail.LocalUserAddress.Id);
                    if (existContact != null)
                    {
                        UpdateExistingContact(existContact, userDetail.LocalUserAddress);
                    }
                }
                
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"get user detail error:{ex}");
            }

            return userDetail;
        }

        /// <summary>
        /// Synchronous counterpart of GetUserDetailAsync, with the same rules for refreshing and
        /// for errors.
        /// </summary>
        public UserDetail GetUserDetail(string userId)
        {
            var userDetail = default(UserDetail);
            try
            {
                userDetail = VCloudClientManager.Community.GetUserDetail(userId);
                if (userDetail != null && !userDetail.IsDeleted)
                {
                    var existContact = ContactsAddresses.FirstOrDefault(m => m.Id == userDetail.LocalUserAddress.Id);
                    if (existContact != null)
                    {
                        UpdateExistingContact(existContact, userDetail.LocalUserAddress);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"get user detail error:{ex}");
            }

            return userDetail;
        }
       

        /// <summary>
        /// Unknown ids are ignored. The change record carries DisplayName as read after the remark
        /// is set, not the remark string itself.
        /// </summary>
        private void UpdateFriendRemark(string friendId, string newRemarkName)
        {
            var existingContact = ContactsAddresses.FirstOrDefault(m => m.Id == friendId);
            if (existingContact != null)
            {
                List<IChangedContactInfo> changedContactInfos = new List<IChangedContactInfo>();
                
                existingContact.RemarkName = newRemarkName;
                LocalDataManager.Store(existingContact);                
                changedContactInfos.Add(new ChangedContactDisplayName(existingContact.Id, existingContact.DisplayName));
                ContactInfoUpdated?.Invoke(this, changedContactInfos);
            }
        }

        /// <summary>
        /// Each id is fully cleaned up before DeleteFriendReceived fires for it. The sequence is
        /// enumerated once, so a lazy query passed in is evaluated here.
        /// </summary>
        private void OnFriendsDeleted(object sender, IEnumerable<string> e)
        {
            foreach (var friendId in e)
            {
                RemoveFriend(friendId);
                DeleteFriendReceived?.Invoke(this, friendId);

            }
        }

        /// <summary>
        /// Only display-name changes for contacts already in the list are handled. The new display
        /// name is written into RemarkName, and nothing is stored or raised when it already
        /// matches.
        /// </summary>
        private void OnContactInfoChanged(object sender, IChangedContactInfo e)
        {
            var existContact = ContactsAddresses.FirstOrDefault(m => m.Id == e.ContactId);
            if (existContact != null)
            {
                if (e is ChangedContactDisplayName changedDisplayName)
                {
                    if (existContact.RemarkName != changedDisplayName.DisplayName)
                    {
                        existContact.RemarkName = changedDisplayName.DisplayName;
                        LocalDataManager.Store(existContact);
                        ContactInfoUpdated?.Invoke(this, new List<IChangedContactInfo>{changedDisplayName});
                    }
                }
                
            }
            
        }
        /// <summary>
        /// Treats the incoming list as the complete server set: each entry updates or adds a
        /// contact, and then any contact missing from it is deleted. Example: the list holds {A, B}
        /// and the server sends {B, C}. B is updated in place, C is added and stored, and A is
        /// deleted from the store and the list. A's one-to-one tables are then dropped and
        /// OnFriendsDeleted runs for A.
        /// </summary>
        private void OnContactsLoaded(object sender, IList<LocalUserAddress> contacts)
        {
            // This is a deferred query, so every Contains call below scans the incoming contacts
            // again.
            var contactIds = contacts.Select(n => n.Id);
            // The changes are made inside the scope of LockOnCollectionChanged; disposing it at
            // the end of the block closes that scope even if a step throws.
            using (_contactsAddress.LockOnCollectionChanged())
            {
                foreach (var contact in contacts)
                {
                    var existingContact = ContactsAddresses.FirstOrDefault(m => m.Id == contact.Id);
                    if (existingContact != null)
                    {
                        UpdateExistingContact(existingContact, contact);
                    }
                    else
                    {
                        _contactsAddress.Add(contact);
                        LocalDataManager.Store(contact);
                    }
                }
                // Copied to a list so that removing items does not alter the collection being
                // enumerated.
                var contactsShouldBeDelete = _contactsAddress.Where(m => !contactIds.Contains(m.Id)).ToList();
                if (contactsShouldBeDelete.Any())
                {
                    LocalDataManager.DeleteMany<LocalUserAddress>(contactsShouldBeDelete.Select(m => m.Id).ToList());
                    contactsShouldBeDelete.ForEach(m => _contactsAddress.Remove(m));
                    // TableMembers is filled from the store so that the member check below can
                    // work. The tables are loaded once and reused for every removed contact.
                    var localChatTables = LocalDataManager.GetAll<LocalChatTable>();
                    foreach (var localChatTable in localChatTables)
                    {
                        localChatTable.TableMembers =
                            LocalDataManager.GetMany<LocalTableMember>(m => m.TableId == localChatTable.Id);
                    }
                    // Only one-to-one tables are deleted here; a group table keeps its other
                    // members. A table counts if any member is the removed contact.
                    contactsShouldBeDelete.ForEach(c =>
                    {
                        var shouldBeDeleteTables = localChatTables.Where(t =>
                            !t.IsGroup && t.TableMembers.Any(m => m.MemberId == c.Id));
                        LocalDataManager.DeleteMany(shouldBeDeleteTables);
                    });
                    // For each removed id this runs RemoveFriend again, which removes chat tables
                    // through the message manager, deletes stored requests and raises
                    // DeleteFriendReceived. The list removal inside RemoveFriend finds nothing,
                    // because the entry is already gone.
                    OnFriendsDeleted(sender, contactsShouldBeDelete.Select(x => x.Id));
                }
            }
            
        }

        /// <summary>
        /// Compares field groups, copies every group that differs, then stores the contact and
        /// raises ContactInfoUpdated once. Only display-name and avatar changes produce change
        /// records; the other groups only set the flag.
        /// </summary>
        private void UpdateExistingContact(LocalUserAddress existingContact, LocalUserAddress newContact)
        {
            var changed = false;
            var contactInfoChanged = new List<IChangedContactInfo>();
            // When the display names differ, RemarkName and NickName are copied. The record is
            // built after the copy, so it carries the updated DisplayName.
            if (existingContact.DisplayName != newContact.DisplayName)
            {
                changed = true;
                existingContact.RemarkName = newContact.RemarkName;
                existingContact.NickName = newContact.NickName;
                contactInfoChanged.Add(new ChangedContactDisplayName(existingContact.Id, existingContact.DisplayName));
            }

            // A null avatar on one side only counts as a difference; two null avatars are equal.
            if (existingContact.SmallAvatar != newContact.SmallAvatar &&
                (existingContact.SmallAvatar == null || newContact.SmallAvatar == null ||
                 !existingContact.SmallAvatar.SequenceEqual(newContact.SmallAvatar)))
            {
                changed = true;
                existingContact.SmallAvatar = newContact.SmallAvatar;
                contactInfoChanged.Add(new ChangedContactAvatar(existingContact.Id,existingContact.SmallAvatar));
                // Table member rows keep their own avatar copy, so every row for this contact is
                // updated and stored to match.
                var storedContactTableMembers = LocalDataManager
                    .GetMany<LocalTableMember>(m => m.MemberId == existingContact.Id).ToList();
                storedContactTableMembers.ForEach(m => { m.SmallAvatar = existingContact.SmallAvatar; });
                LocalDataManager.StoreMany(storedContactTableMembers);
            }

            if (existingContact.AvatarImageToken != newContact.AvatarImageToken)
            {
                existingContact.AvatarImageToken = newContact.AvatarImageToken;
                changed = true;
            }

            // Both fields of a pair are copied whenever either one differs.
            if (existingContact.Department != newContact.Department || existingContact.Hospital != newContact.Hospital)
            {
                existingContact.Department = newContact.Department;
                existingContact.Hospital = newContact.Hospital;
                changed = true;
            }

            if (existingContact.Email != newContact.Email || existingContact.Phone != newContact.Phone)
            {
                existingContact.Email = newContact.Email;
                existingContact.Phone = newContact.Phone;
                changed = true;
            }

            if (existingContact.FirstName != newContact.FirstName || existingContact.LastName != newContact.LastName)
            {
                existingContact.FirstName = newContact.FirstName;
                existingContact.LastName = newContact.LastName;
                changed = true;
            }

            if (existingContact.GenderType != newContact.GenderType)
            {
                existingContact.GenderType = newContact.GenderType;
                changed = true;
            }
            
                
            // A single store and a single event cover any number of changed groups.
            if (changed)
            {
                LocalDataManager.Store(existingContact);
                ContactInfoUpdated?.Invoke(this, contactInfoChanged);
            }
        }

        /// <summary>
        /// Adds fresh instances copied field by field rather than the stored objects, and does not
        /// check for duplicates, so a second call doubles the entries. Fields not listed keep their
        /// defaults until a server merge copies them through UpdateExistingContact.
        /// </summary>
        private void LoadLocalContacts()
        {
            var contacts = LocalDataManager.GetAll<LocalUserAddress>();
            foreach (var contact in contacts)
            {
                _contactsAddress.Add(new LocalUserAddress()
                {
                    Id = contact.Id,
                    SmallAvatar = contact.SmallAvatar,
                    AvatarImageToken = contact.AvatarImageToken,
                    Phone = contact.Phone,
                    Hospital = contact.Hospital,
                    Department = contact.Department,
                    RemarkName = contact.RemarkName,
                    GenderType = contact.GenderType,
                    Region = contact.Region,
                    NickName = contact.NickName,
                    Name=contact.Name,
                });
            }
        }

        /// <summary>
        /// Forwards the added and removed batches to the base class.
        /// </summary>
        private void OncollectionChangedCallback(object sender, CollectionChangedArgs<LocalUserAddress> e)
        {
            OnAddressCollectionChanged(e.AddedItems, e.RemovedItems);
        }

        /// <summary>
        /// The request is stored with local time and Unhandle status before the event is raised, so
        /// handlers that call GetAllApplyBeFriendInfoes already see it.
        /// </summary>
        private void OnApplyBeFriendReceived(object sender, ApplyBeFriendEventArgs e)
        {
            var newApplyBeFriendInfo = new LocalApplyFriendInfo()
            {
                Id = e.AppllyId,
                SenderId = e.SenderId,
                CreateTime = DateTime.Now,
                ApplyStatus = ApplyStatus.Unhandle,
                RequestMessage = e.ApplyMessage,
                SenderName = e.SenderName,
                SmallAvatar = e.SenderSmallAvatar
            };
            LocalDataManager.Store(newApplyBeFriendInfo);
            Logger.WriteLineInfo($"Store LocalApplyFriendInfo :" + $" Id:{e.AppllyId} ;" +
                                 $" SenderName:{e.SenderName} ;" +
                                 $" ApplyStatus:{newApplyBeFriendInfo.ApplyStatus.ToString()}");
            ApplyBeFriendReceived?.Invoke(this, e);
        }

        /// <summary>
        /// A server-side deletion gets the same local cleanup as a deletion started locally.
        /// </summary>
        private void OnDeleteFriendReceived(object sender, string friendId)
        {
            RemoveFriend(friendId);
            DeleteFriendReceived?.Invoke(this, friendId);
        }
        /// <summary>
        /// Marks the newest stored request from this sender as accepted, then adds the user or
        /// updates the existing entry. Exceptions are logged and the rest of the handling stops.
        /// </summary>
        private void OnCreateFriendshipReceived(object sender, LocalUserAddress e)
        {
            try
            {
                // When one sender has several stored requests, only the newest by CreateTime is
                // updated.
                var applyBeFriendInfo = LocalDataManager.GetAll<LocalApplyFriendInfo>().OrderByDescending(x => x.CreateTime).FirstOrDefault(p => p.SenderId == e.Id);
                if (applyBeFriendInfo != null)
                {
                    applyBeFriendInfo.ApplyStatus = ApplyStatus.Accept;
                    LocalDataManager.Store(applyBeFriendInfo);
                }

                var existingContact = ContactsAddresses.FirstOrDefault(m => m.Id == e.Id);
                if (existingContact == null)
                {
                    _contactsAddress.Add(e);
                    LocalDataManager.Store(e);
                }
                else
                {
                    UpdateExistingContact(existingContact, e);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"CreateFriendshipReceived Error{ex}");
            }
        }

        /// <summary>
        /// Detaches every handler attached in the constructor. The contact list itself is not
        /// cleared here.
        /// </summary>
        protected override void OnDisposeManagedResource()
        {
            VCloudClientManager.Community.ContactsLoaded -= OnContactsLoaded;
            VCloudClientManager.Community.ApplyBeFriendReceived -= OnApplyBeFriendReceived;
            VCloudClientManager.Community.DeleteFriendReceived -= OnDeleteFriendReceived;
            VCloudClientManager.Community.CreateFriendshipReceived -= OnCreateFriendshipReceived;
            VCloudClientManager.Community.ContactInfoChanged -= OnContactInfoChanged;
            _messageManager.FriendsDeleted -= OnFriendsDeleted;
        }

        /// <summary>
        /// Empties only the in-memory list; the locally stored addresses remain.
        /// </summary>
        public void ClearCache()
        {
            this._contactsAddress.Clear();
        }
    }
}
