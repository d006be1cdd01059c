/*
 * Carries one account id, under AdminTags.AdminId, in a message tagged FindExpertUserInfo. The
 * public constructor builds the message for sending, and Convert rebuilds it from a received
 * Message.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class FindExpertUsersRequest : DictionaryMessage
    {
        public string AccountId { get; }

        public FindExpertUsersRequest(string accountId) : base(AdminTags.FindExpertUserInfo)
        {
            AccountId = accountId;
            AddMessage(AdminTags.AdminId, new StringElement(accountId));
        }

        private FindExpertUsersRequest(Message message) : base(message)
        {
            // Reads the id from the same AdminTags.AdminId tag that the public constructor writes,
            // so the two constructors must keep using the same tag.
            AccountId = GetElement<StringElement>(AdminTags.AdminId).Value;
        }

        public new static FindExpertUsersRequest Convert(Message message)
        {
            // A message with any other tag gives null rather than an exception, so callers must
            // check the result.
            if (message.Tag != AdminTags.FindExpertUserInfo) return null;
            return new FindExpertUsersRequest(message);
        }
    }
}
