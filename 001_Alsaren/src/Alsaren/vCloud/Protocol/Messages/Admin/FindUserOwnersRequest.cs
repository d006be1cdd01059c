/*
 * Asks for the owners of a user, whose id is written as a string under AdminTags.UserId and read
 * back from the same key. Because the reading constructor is private, decoding goes through
 * Convert, which returns null for any other tag.
 */
namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    using IUS.Common.Transfer;

    class FindUserOwnersRequest : DictionaryMessage
    {
        public string UserId { get; }

        public FindUserOwnersRequest(string userId)
            : base(AdminTags.FindUserOwnersRequest)
        {
            UserId = userId;

            AddMessage(AdminTags.UserId, new StringElement(userId));
        }

        private FindUserOwnersRequest(Message message)
            : base(message)
        {
            UserId = GetElement<StringElement>(AdminTags.UserId).Value;
        }

        public static FindUserOwnersRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindUserOwnersRequest) return null;
            return new FindUserOwnersRequest(message);
        }
    }
}
