/*
 * Contacts manager over LocalUserAddress entries that implements both the before- and
 * after-main-page loading interfaces. It raises contact info updates, friend applications and
 * friend deletions. It offers async apply, accept, delete, search, remark and detail calls, plus
 * synchronous lookups of apply records, chat tables and user details.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Protocol.Messages.Client.AddressBook;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public interface IContactsManager : IAddressManager<LocalUserAddress>, ILoadDataAfterShowMainPageManager, ILoadDataBeforeShowMainPageManager
    {
        event EventHandler<IEnumerable<IChangedContactInfo>> ContactInfoUpdated;

        IEnumerable<LocalUserAddress> ContactsAddresses
        {
            get;
        }

        event EventHandler<ApplyBeFriendEventArgs> ApplyBeFriendReceived;

        event EventHandler<string> DeleteFriendReceived;

        Task<bool> AcceptBeFriendAsync(LocalApplyFriendInfo applyInfo);

        Task<ApplyResultInfo> ApplyContactAsync(string friendId,string description="");

        Task<bool> DeleteContactAsync(string friendId);

        /// <summary>
        /// Get user details async.
        /// </summary>
        Task<UserDetail> GetUserDetailAsync(string userId);

        UserDetail GetUserDetail(string userId);

        Task<IEnumerable<LocalUserAddress>> SearchUserAddress(string keyword);

        IEnumerable<LocalApplyFriendInfo> GetAllApplyBeFriendInfoes();

        Task<IEnumerable<ContactInfo>> GetUsersByPhonesAsync(IEnumerable<ContactInfo> contacts);

        /// <summary>
        /// Takes two remark name values, one of them passed from the page.
        /// </summary>
        Task<bool> SetContactRemarkName(string friendId, string newRemarkName, string newRemarkNameFromPage);

        /// <summary>
        /// Removes chat tied to a friend; the flag, false by default, also covers chat table
        /// membership.
        /// </summary>
        void RemoveFriendRelatedChat(string friendId, bool remveChatTableMember = false);

        Task<IEnumerable<string>> GetApplyForms(string accountId, IEnumerable<string> contactIds);

        LocalChatTable GetChatTablebyfriendId(string friendId);
    }
}
