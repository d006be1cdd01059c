/*
 * Asks for a single admin share by id. The id is written under AdminTags.ID and read back from the
 * same tag, and Convert returns null unless the message is tagged AdminTags.FindAdminShare.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    /// <summary>
    /// 根据Id，获取共享关系
    /// </summary>
    internal class FindAdminShareRequest : DictionaryMessage
    {
        public string AdminShareId { get; }

        public FindAdminShareRequest(string adminShareId) : base(AdminTags.FindAdminShare)
        {
            AdminShareId = adminShareId;
            AddMessage(AdminTags.ID, new StringElement(adminShareId));
        }

        private FindAdminShareRequest(Message message) : base(message)
        {
            AdminShareId = GetElement<StringElement>(AdminTags.ID).Value;
        }

        public static FindAdminShareRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindAdminShare)
                return null;

            return new FindAdminShareRequest(message);
        }
    }
}
