/*
 * Holds the owner-info messages that belong to one user, under AdminTags.OwnerInfoes in a message
 * tagged AdminTags.FindUserOwnersResult. The sender starts with an empty list and calls
 * AddOwnerInfo per item; the receiver reads OwnerInfoMessages, which converts every entry again on
 * each access and drops entries that convert to null.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    /// <summary>
    /// 查找某用户名下的所有客户账号。
    /// </summary>
    class FindUserOwnersResult : DictionaryMessage
    {
        private readonly ListElement owners = new ListElement();

        /// <summary>
        /// 获取某用户名下的所有客户账号
        /// </summary>
        public IReadOnlyList<OwnerInfoMessage> OwnerInfoMessages => owners.Value.Select(OwnerInfoMessage.Convert).Where(owner => owner != null).ToList();

        public FindUserOwnersResult() : base(AdminTags.FindUserOwnersResult)
        {
            AddMessage(AdminTags.OwnerInfoes, owners);
        }

        private FindUserOwnersResult(Message message) : base(message)
        {
            // Replaces the empty list from the field initializer with the list read from the
            // message, so OwnerInfoMessages reads what was sent.
            owners = GetElement<ListElement>(AdminTags.OwnerInfoes);
        }

        public void AddOwnerInfo(OwnerInfoMessage ownerInfo)
        {
            owners.AddMessage(ownerInfo);
        }

        public new static FindUserOwnersResult Convert(Message message)
        {
            return (message.Tag != AdminTags.FindUserOwnersResult) ? null : new FindUserOwnersResult(message);
        }
    }
}
