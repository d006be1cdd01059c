/*
 * Carries a group id and an account id as a dictionary message tagged
 * ConversationMemberRemovedNotification. The account id is keyed by AccountTags.AccountId rather
 * than an address-book tag. The reading constructor is public, so callers can use it directly and
 * skip Convert's tag check.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    internal class ConversationMemberRemovedNotification : DictionaryMessage
    {
        /// <summary>
        /// 群组Id
        /// </summary>
        public string GroupId { get; }

        /// <summary>
        /// 被移除的账号id
        /// </summary>
        public string AccountId { get; }

        public ConversationMemberRemovedNotification(string groupId, string accountId)
            : base(AddressBookTags.ConversationMemberRemovedNotification)
        {
            GroupId = groupId;
            AccountId = accountId;
            AddMessage(AddressBookTags.GroupId,new StringElement(groupId));
            AddMessage(AccountTags.AccountId, new StringElement(accountId));
        }

        public ConversationMemberRemovedNotification(Message message)
            : base(message)
        {
            GroupId = GetElement<StringElement>(AddressBookTags.GroupId).Value;
            AccountId = GetElement<StringElement>(AccountTags.AccountId).Value;
        }

        public static ConversationMemberRemovedNotification Convert(Message message)
        {
            if (message.Tag != AddressBookTags.ConversationMemberRemovedNotification)
                return null;
            return new ConversationMemberRemovedNotification(message);
        }
    }
}
