/*
 * Holds one page of admin shares plus a total count. The public constructor registers an empty
 * ListElement under AdminTags.AdminShares and keeps it in _adminShares so that Add can append
 * entries afterwards. The private constructor takes the list and the count from a received
 * message, and Convert reaches it only for AdminTags.FindAdminSharesResult.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    internal class FindAdminSharesResult : DictionaryMessage
    {
        private readonly ListElement _adminShares;

        public int TotalCount { get; }

        public IReadOnlyList<AdminShareInfoMessage> AdminShares
        {
            // Each read runs AdminShareInfoMessage.Convert over the stored entries into a brand
            // new list, so two reads never share a list instance.
            get { return new List<AdminShareInfoMessage>(_adminShares.Value.Select(AdminShareInfoMessage.Convert).ToList()); }
        }

        /// <summary>
        /// 构造查找管理员共享关系的
        /// </summary>
        /// <param name="totalCount">总个数</param>
        public FindAdminSharesResult(int totalCount)
            : base(AdminTags.FindAdminSharesResult)
        {
            _adminShares = new ListElement();
            AddMessage(AdminTags.AdminShares, _adminShares);
            TotalCount = totalCount;
            // The count is independent of the list; a page holding 20 entries can report 135 if
            // that is what the constructor was given.
            AddMessage(AdminTags.TotalCount, new IntegerElement(totalCount));
        }

        private FindAdminSharesResult(Message message)
            : base(message)
        {
            _adminShares = GetElement<ListElement>(AdminTags.AdminShares);
            TotalCount = GetElement<IntegerElement>(AdminTags.TotalCount).Value;
        }

        /// <summary>
        /// 添加共享关系
        /// </summary>
        /// <param name="adminInfoMessage">共享关系消息</param>
        public void Add(AdminShareInfoMessage adminInfoMessage)
        {
            _adminShares.AddMessage(adminInfoMessage);
        }

        /// <summary>
        /// 把共享关系消息转换为共享关系结果消息
        /// </summary>
        /// <param name="message">共享关系消息</param>
        public static FindAdminSharesResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindAdminSharesResult)
                return null;

            return new FindAdminSharesResult(message);
        }
    }
}
