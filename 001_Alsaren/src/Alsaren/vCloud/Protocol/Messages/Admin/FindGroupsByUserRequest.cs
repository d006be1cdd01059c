/*
 * Requests the groups of one user. The user id travels as a string under AdminTags.UserId; the
 * sending constructor writes it, and the message constructor that Convert calls after its tag
 * check reads it back.
 */
namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    using Common;
    using IUS.Common.Transfer;

    class FindGroupsByUserRequest : DictionaryMessage
    {
        public string UserId { get; }

        public FindGroupsByUserRequest(string userId)
            : base(AdminTags.FindGroupsByUserRequest)
        {
            UserId = userId;
            AddMessage(AdminTags.UserId, new StringElement(userId));
        }

        /// <summary>
        /// This constructor is public, so callers can use it without Convert's tag check; it
        /// expects a UserId string element to be present.
        /// </summary>
        public FindGroupsByUserRequest(Message message)
            : base(message)
        {
            UserId = GetElement<StringElement>(AdminTags.UserId).Value;
        }

        public static FindGroupsByUserRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindGroupsByUserRequest) return null;
            return new FindGroupsByUserRequest(message);
        }
    }
}
