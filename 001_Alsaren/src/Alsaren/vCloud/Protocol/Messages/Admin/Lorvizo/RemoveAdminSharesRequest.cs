/*
 * Builds and parses a request that removes admin shares by id. Each id is written as a string
 * entry tagged AdminId inside a list under AdminShareIds, the same list tag the share record
 * request uses. The private constructor reads that list back into Ids, and Convert returns null
 * unless the tag is RemoveAdminShares.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    /// <summary>
    /// 去除分享Id
    /// </summary>
    class RemoveAdminSharesRequest : DictionaryMessage
    {
        /// <summary>
        /// Id
        /// </summary>
        public IReadOnlyList<string> Ids { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RemoveAdminSharesRequest(string[] adminIds)
            : base(AdminTags.RemoveAdminShares)
        {
            Ids = new List<string>(adminIds);
            var list = new ListElement();
            foreach (var id in adminIds)
            {
                list.AddMessage(AdminTags.AdminId, new StringElement(id));
            }
            AddMessage(AdminTags.AdminShareIds, list);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        private RemoveAdminSharesRequest(Message message)
            : base(message)
        {
            // Only the entries' values are read. Each is cast to StringElement, so a non-string
            // entry throws InvalidCastException.
            Ids = new List<string>(GetElement<ListElement>(AdminTags.AdminShareIds).Value
                .Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        /// <summary>
        /// 转换
        /// </summary>
        public static RemoveAdminSharesRequest Convert(Message message)
        {
            return message.Tag != AdminTags.RemoveAdminShares ? null : new RemoveAdminSharesRequest(message);
        }
    }
}
