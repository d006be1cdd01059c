/*
 * Builds or reads a request tagged AdminTags.FindUserTerminals whose only payload is the user Id
 * stored under AdminTags.UserId.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class FindUserTerminalsRequest : DictionaryMessage
    {
        /// <summary>
        /// 获取用户 Id。
        /// </summary>
        public string UserId { get; }


        public FindUserTerminalsRequest(string userId) : base(AdminTags.FindUserTerminals)
        {
            UserId = userId;
            AddMessage(AdminTags.UserId, new StringElement(userId));
        }

        private FindUserTerminalsRequest(Message message) : base(message)
        {
            UserId = GetElement<StringElement>(AdminTags.UserId).Value;
        }

        public new static FindUserTerminalsRequest Convert(Message message)
        {
            // Returns null for any other tag, so the caller tests for null instead of catching an
            // error.
            return (message.Tag != AdminTags.FindUserTerminals) ? null : new FindUserTerminalsRequest(message);
        }
    }
}
