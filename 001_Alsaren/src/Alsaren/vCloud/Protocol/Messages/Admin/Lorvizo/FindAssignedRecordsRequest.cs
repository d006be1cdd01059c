/*
 * Requests the share records tied to one user and one receiving admin. Both ids are written under
 * AdminTags.UserId and AdminTags.ReceiveAdminId and read back from the same tags.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    /// <summary>
    /// 查询指定用户的分享记录
    /// </summary>
    internal class FindAssignedRecordsRequest : DictionaryMessage
    {
        public string UserId { get; }

        public string ReceiveAdminId { get; }

        public FindAssignedRecordsRequest(string userId, string receiveAdminId)
            : base(AdminTags.FindAssignedTerminalRecords)
        {
            UserId = userId;
            AddMessage(AdminTags.UserId, new StringElement(userId));
            ReceiveAdminId = receiveAdminId;
            AddMessage(AdminTags.ReceiveAdminId, new StringElement(receiveAdminId));
        }

        /// <summary>
        /// Protected, so outside a subclass a received message becomes this type only through
        /// Convert.
        /// </summary>
        protected FindAssignedRecordsRequest(Message message)
            : base(message)
        {
            UserId = GetElement<StringElement>(AdminTags.UserId).Value;
            ReceiveAdminId = GetElement<StringElement>(AdminTags.ReceiveAdminId).Value;
        }

        public static FindAssignedRecordsRequest Convert(Message message)
        {
            // The tag checked is AdminTags.FindAssignedTerminalRecords, the same one the public
            // constructor writes; any other tag gives null.
            return message.Tag == AdminTags.FindAssignedTerminalRecords ? new FindAssignedRecordsRequest(message) : null;
        }
    }
}
