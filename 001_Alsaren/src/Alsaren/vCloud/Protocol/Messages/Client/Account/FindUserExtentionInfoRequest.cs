/*
 * Request for a user's extension information by account id: the id travels as a StringElement
 * under AccountId, and received messages are parsed only through Convert, which returns null for
 * any other tag.
 */
using System;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Client.AddressBook;

namespace Alsaren.vCloud.Protocol.Messages.Client.Account
{
    // 查询用户扩展信息请求
    internal class FindUserExtentionInfoRequest : DictionaryMessage
    {
        public string AccountId { get; }

        public FindUserExtentionInfoRequest(string accountId) : base(AccountTags.FindUserExtentionInfoRequest)
        {
            AccountId = accountId;
            AddMessage(AccountTags.AccountId, new StringElement(accountId));
        }

        /// <summary>
        /// Having no access modifier makes this constructor private, so Convert is the only parsing
        /// route.
        /// </summary>
        FindUserExtentionInfoRequest(Message message) : base(message)
        {
            AccountId = GetElement<StringElement>(AccountTags.AccountId).Value;
        }

        public static FindUserExtentionInfoRequest Convert(Message message)
        {
            if (message.Tag != AccountTags.FindUserExtentionInfoRequest)
            {
                return null;
            }
            return new FindUserExtentionInfoRequest(message);
        }
    }
}
