/*
 * Builds or reads a request tagged AdminTags.FindUserWithExtendRequest that names one user by the
 * Id stored as a string element under AdminTags.UserId.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class FindUserWithExtendRequest : DictionaryMessage
    {
        /// <summary>
        /// 获取用户 Id。
        /// </summary>
        public string UserId { get; }


        public FindUserWithExtendRequest(string userId) : base(AdminTags.FindUserWithExtendRequest)
        {
            UserId = userId;
            AddMessage(AdminTags.UserId, new StringElement(userId));
        }

        private FindUserWithExtendRequest(Message message) : base(message)
        {
            // Reads the Id back from the same tag the sending constructor wrote it to; the two
            // must stay in step.
            UserId = GetElement<StringElement>(AdminTags.UserId).Value;
        }

        public new static FindUserWithExtendRequest Convert(Message message)
        {
            return (message.Tag != AdminTags.FindUserWithExtendRequest) ? null : new FindUserWithExtendRequest(message);
        }
    }
}
