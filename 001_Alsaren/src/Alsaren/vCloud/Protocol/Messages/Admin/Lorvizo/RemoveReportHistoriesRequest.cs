/*
 * Builds and parses a request that deletes report push history records by id. Each id is written
 * as a string entry tagged PosterHistoyId inside a list under PosterHistoyIds. The protected
 * constructor reads that list back into Ids, and Convert returns null unless the tag is
 * RemoveReportHistories.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    /// <summary>
    /// 删除报告推送记录
    /// </summary>
    class RemoveReportHistoriesRequest : DictionaryMessage
    {
        /// <summary>
        /// Id
        /// </summary>
        public IReadOnlyList<string> Ids { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RemoveReportHistoriesRequest(IReadOnlyList<string> historyIds)
            : base(AdminTags.RemoveReportHistories)
        {
            // Accepts any read-only list and copies it, so Ids does not follow later changes to
            // the caller's list; a null argument throws.
            Ids = new List<string>(historyIds);
            var list = new ListElement();
            foreach (var id in historyIds)
            {
                list.AddMessage(AdminTags.PosterHistoyId, new StringElement(id));
            }
            AddMessage(AdminTags.PosterHistoyIds, list);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        protected RemoveReportHistoriesRequest(Message message)
            : base(message)
        {
            Ids = new List<string>(GetElement<ListElement>(AdminTags.PosterHistoyIds).Value
                .Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        /// <summary>
        /// 转换
        /// </summary>
        public static RemoveReportHistoriesRequest Convert(Message message)
        {
            return message.Tag != AdminTags.RemoveReportHistories ? null : new RemoveReportHistoriesRequest(message);
        }
    }
}
