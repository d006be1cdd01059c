/*
 * Builds and parses a request that removes admin share mappings by id. The public constructor
 * copies the ids into Ids and writes each one as a string entry tagged AdminId inside a list under
 * AdminShareMappingIds. The private constructor reads that list back, and Convert returns null
 * unless the tag is RemoveAdminShareMappings.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    /// <summary>
    /// 去除分享Id映射
    /// </summary>
    class RemoveAdminMappingsRequest : DictionaryMessage
    {
        /// <summary>
        /// Id
        /// </summary>
        public IReadOnlyList<string> Ids { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RemoveAdminMappingsRequest(string[] adminIds)
            : base(AdminTags.RemoveAdminShareMappings)
        {
            // A null array throws here; an empty one yields an empty list element and an empty
            // Ids.
            Ids = new List<string>(adminIds);
            var list = new ListElement();
            foreach (var id in adminIds)
            {
                list.AddMessage(AdminTags.AdminId, new StringElement(id));
            }
            AddMessage(AdminTags.AdminShareMappingIds, list);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        private RemoveAdminMappingsRequest(Message message)
            : base(message)
        {
            Ids = new List<string>(GetElement<ListElement>(AdminTags.AdminShareMappingIds).Value
                .Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        /// <summary>
        /// 转换
        /// </summary>
        public static RemoveAdminMappingsRequest Convert(Message message)
        {
            return message.Tag != AdminTags.RemoveAdminShareMappings ? null : new RemoveAdminMappingsRequest(message);
        }
    }
}
