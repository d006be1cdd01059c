/*
 * Holds one page of received-share entries plus a total count. The public constructor creates an
 * empty ListElement, registers it under AdminTags.AdminReceives and keeps it in _adminReceives,
 * where Add appends AdminShareInfoMessage entries. The private constructor instead takes the list
 * element and the count from a received message, and Convert picks that path only for
 * AdminTags.FindAdminReceivesResult.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    internal class FindAdminReceivesResult : DictionaryMessage
    {
        private readonly ListElement _adminReceives;

        public int TotalCount { get; }

        public IReadOnlyList<AdminShareInfoMessage> AdminReceives
        {
            // Each read builds a new list by running AdminShareInfoMessage.Convert over every
            // stored entry, so callers get a fresh list per call and changes to it don't reach
            // _adminReceives.
            get { return new List<AdminShareInfoMessage>(_adminReceives.Value.Select(AdminShareInfoMessage.Convert).ToList()); }
        }

        /// <summary>
        /// 构造查找管理员共享关系的
        /// </summary>
        /// <param name="totalCount">总个数</param>
        public FindAdminReceivesResult(int totalCount)
            : base(AdminTags.FindAdminReceivesResult)
        {
            _adminReceives = new ListElement();
            AddMessage(AdminTags.AdminReceives, _adminReceives);
            // TotalCount is stored as given and is not tied to the entries added later; a result
            // built with 57 still reports 57 after only ten Add calls.
            TotalCount = totalCount;
            AddMessage(AdminTags.TotalCount, new IntegerElement(totalCount));
        }

        private FindAdminReceivesResult(Message message)
            : base(message)
        {
            _adminReceives = GetElement<ListElement>(AdminTags.AdminReceives);
            TotalCount = GetElement<IntegerElement>(AdminTags.TotalCount).Value;
        }

        /// <summary>
        /// 添加共享关系
        /// </summary>
        /// <param name="adminInfoMessage">共享关系消息</param>
        public void Add(AdminShareInfoMessage adminInfoMessage)
        {
            _adminReceives.AddMessage(adminInfoMessage);
        }

        /// <summary>
        /// 把共享关系消息转换为共享关系结果消息
        /// </summary>
        /// <param name="message">共享关系消息</param>
        public static FindAdminReceivesResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindAdminReceivesResult)
                return null;

            return new FindAdminReceivesResult(message);
        }
    }
}
