/*
 * Builds or reads a request tagged AdminTags.FindUserInfo whose only payload is one user Id,
 * stored as a string element under AdminTags.UserId.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class FindUserInfoRequest : DictionaryMessage
    {
        /// <summary>
        /// 获取用户 Id。
        /// </summary>
        public string UserId { get; }


        public FindUserInfoRequest(string userId) : base(AdminTags.FindUserInfo)
        {
            UserId = userId;
            AddMessage(AdminTags.UserId, new StringElement(userId));
        }

        private FindUserInfoRequest(Message message) : base(message)
        {
            UserId = GetElement<StringElement>(AdminTags.UserId).Value;
        }

        public new static FindUserInfoRequest Convert(Message message)
        {
            // Checks the tag before parsing, so any other message yields null instead of being
            // read; callers must test the result for null.
            return (message.Tag != AdminTags.FindUserInfo) ? null : new FindUserInfoRequest(message);
        }
    }
}
