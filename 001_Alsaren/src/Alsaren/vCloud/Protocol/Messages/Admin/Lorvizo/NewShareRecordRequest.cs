/*
 * Builds and parses the request that shares medical record ids with a receiving admin. The public
 * constructor sets the Ids and ReceiveAdminId properties and writes the same values into the
 * message under their tags. Each record id goes in as a string entry tagged AdminShareId inside a
 * list under AdminShareIds. The protected constructor reads both back from a received Message, and
 * Convert takes that path only when the tag is NewShareRecord.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    /// <summary>
    /// 医生分享记录添加
    /// </summary>
    class NewShareRecordRequest : DictionaryMessage
    {
        /// <summary>
        /// 病历记录Id
        /// </summary>
        public IReadOnlyList<string> Ids { get; }

        /// <summary>
        /// 接收用户Id
        /// </summary>
        public string ReceiveAdminId { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public NewShareRecordRequest(string adminId, IEnumerable<string> ids)
            : base(AdminTags.NewShareRecord)
        {
            // Copies the ids into a new list, so the property does not follow later changes to the
            // caller's collection; a null ids throws here.
            Ids = new List<string>(ids.ToArray());
            var list = new ListElement();
            foreach (var id in ids)
            {
                list.AddMessage(AdminTags.AdminShareId, new StringElement(id));
            }
            AddMessage(AdminTags.AdminShareIds, list);
            ReceiveAdminId = adminId;
            AddMessage(AdminTags.ReceiveAdminId, new StringElement(adminId));
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        protected NewShareRecordRequest(Message message)
            : base(message)
        {
            ReceiveAdminId = GetElement<StringElement>(AdminTags.ReceiveAdminId).Value;
            Ids = new List<string>(GetElement<ListElement>(AdminTags.AdminShareIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        /// <summary>
        /// 转换
        /// </summary>
        public static NewShareRecordRequest Convert(Message message)
        {
            return message.Tag == AdminTags.NewShareRecord ? new NewShareRecordRequest(message) : null;
        }
    }
}
