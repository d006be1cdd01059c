/*
 * Builds and parses a request that removes storage servers by id. Each id is written as a string
 * entry tagged AdminId inside a list under StorageServerIds. The protected constructor reads that
 * list back into Ids, and Convert returns null unless the tag is RemoveStorageServers.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    /// <summary>
    /// 去除保存服务器
    /// </summary>
    class RemoveStorageServerRequest : DictionaryMessage
    {
        /// <summary>
        /// Id
        /// </summary>
        public IReadOnlyList<string> Ids { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RemoveStorageServerRequest(string[] userIds)
            : base(AdminTags.RemoveStorageServers)
        {
            Ids = new List<string>(userIds);
            var list = new ListElement();
            foreach (var id in userIds)
            {
                list.AddMessage(AdminTags.AdminId, new StringElement(id));
            }
            AddMessage(AdminTags.StorageServerIds, list);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        protected RemoveStorageServerRequest(Message message)
            : base(message)
        {
            // Only each entry's value is kept, cast to StringElement. The child tags written on
            // the build side are not checked, and an entry of another type throws
            // InvalidCastException.
            Ids = new List<string>(GetElement<ListElement>(AdminTags.StorageServerIds).Value
                .Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        /// <summary>
        /// 转换
        /// </summary>
        public static RemoveStorageServerRequest Convert(Message message)
        {
            return message.Tag != AdminTags.RemoveStorageServers ? null : new RemoveStorageServerRequest(message);
        }
    }
}
