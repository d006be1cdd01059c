/*
 * Holds one page of admin share mappings plus a total count. The public constructor registers an
 * empty ListElement under AdminTags.AdminShareMappings and keeps it in _adminShareMappings for Add
 * to append to. The private constructor picks up the list and the count from a received message,
 * and Convert uses it only for AdminTags.FindAdminShareMappingsResult.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    internal class FindAdminShareMappingsResult : DictionaryMessage
    {
        private readonly ListElement _adminShareMappings;

        public int TotalCount { get; }

        public IReadOnlyList<AdminShareMappingInfoMessage> AdminShareMappings
        {
            // Every read converts all stored entries again with
            // AdminShareMappingInfoMessage.Convert and returns a new list, so edits to the
            // returned list don't touch the stored elements.
            get { return new List<AdminShareMappingInfoMessage>(_adminShareMappings.Value.Select(AdminShareMappingInfoMessage.Convert).ToList()); }
        }

        /// <summary>
        /// 构造查找管理员共享关系的
        /// </summary>
        /// <param name="totalCount">总个数</param>
        public FindAdminShareMappingsResult(int totalCount)
            : base(AdminTags.FindAdminShareMappingsResult)
        {
            _adminShareMappings = new ListElement();
            AddMessage(AdminTags.AdminShareMappings, _adminShareMappings);
            TotalCount = totalCount;
            // TotalCount is written once from the argument and Add never changes it; a result
            // built with 0 still reports 0 after three mappings are added.
            AddMessage(AdminTags.TotalCount, new IntegerElement(totalCount));
        }

        private FindAdminShareMappingsResult(Message message)
            : base(message)
        {
            _adminShareMappings = GetElement<ListElement>(AdminTags.AdminShareMappings);
            TotalCount = GetElement<IntegerElement>(AdminTags.TotalCount).Value;
        }

        /// <summary>
        /// 添加共享关系
        /// </summary>
        /// <param name="adminInfoMessage">共享关系消息</param>
        public void Add(AdminShareMappingInfoMessage adminInfoMessage)
        {
            _adminShareMappings.AddMessage(adminInfoMessage);
        }

        /// <summary>
        /// 把共享关系消息转换为共享关系结果消息
        /// </summary>
        /// <param name="message">共享关系消息</param>
        public static FindAdminShareMappingsResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindAdminShareMappingsResult)
                return null;

            return new FindAdminShareMappingsResult(message);
        }
    }
}
