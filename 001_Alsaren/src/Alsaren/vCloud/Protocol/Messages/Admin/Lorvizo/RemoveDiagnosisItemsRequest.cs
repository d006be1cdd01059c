/*
 * Builds and parses a request that removes diagnosis items by id. Each id from the userIds
 * argument is written as a string entry tagged UserId inside a list under DiagnosisItemIds. The
 * protected constructor reads that list back into Ids, and Convert returns null unless the tag is
 * RemoveDiagnosisItems.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    /// <summary>
    /// 去除诊断条目
    /// </summary>
    class RemoveDiagnosisItemsRequest : DictionaryMessage
    {
        /// <summary>
        /// Id
        /// </summary>
        public IReadOnlyList<string> Ids { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RemoveDiagnosisItemsRequest(string[] userIds)
            : base(AdminTags.RemoveDiagnosisItems)
        {
            // Ids holds a copy of the array, so changing the array afterwards does not change the
            // property; a null array throws here.
            Ids = new List<string>(userIds);
            var list = new ListElement();
            foreach (var id in userIds)
            {
                list.AddMessage(AdminTags.UserId, new StringElement(id));
            }
            AddMessage(AdminTags.DiagnosisItemIds, list);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        protected RemoveDiagnosisItemsRequest(Message message)
            : base(message)
        {
            Ids = new List<string>(GetElement<ListElement>(AdminTags.DiagnosisItemIds).Value
                .Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        /// <summary>
        /// 转换
        /// </summary>
        public static RemoveDiagnosisItemsRequest Convert(Message message)
        {
            return message.Tag != AdminTags.RemoveDiagnosisItems ? null : new RemoveDiagnosisItemsRequest(message);
        }
    }
}
