/*
 * Requests the applications of one user, with the user id written under UserId and read back by
 * the private constructor.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindUserApplicationsRequest : DictionaryMessage
    {
        public string UserId { get; }
        public FindUserApplicationsRequest(string userId)
            : base(AdminTags.FindUserApplications)
        {
            UserId = userId;
            AddMessage(AdminTags.UserId, new StringElement(userId));
        }
        FindUserApplicationsRequest(Message message)
            : base(message)
        {
            UserId = GetElement<StringElement>(AdminTags.UserId).Value;
        }
        public static FindUserApplicationsRequest Convert(Message message)
        {
            // A message with any other tag gives null.
            if (message.Tag != AdminTags.FindUserApplications) return null;
            return new FindUserApplicationsRequest(message);
        }
    }
}
