/*
 * Carries one page of user-info messages together with the total number of matches. The sender
 * creates the result with the total, then calls Add once per item; the receiver gets it through
 * Convert and reads UserInfoes and TotalCount. The list is kept as a ListElement under
 * AdminTags.UserInfoes, and the total as an IntegerElement under AdminTags.TotalCount.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    /// <summary>
    /// 分页超查找用户信息结果
    /// </summary>
    class FindUserInfoesResult : DictionaryMessage
    {
        private readonly ListElement _userInfoes;

        /// <summary>
        /// 用户信息列表
        /// </summary>
        public IReadOnlyList<UserInfoMessage> UserInfoes => _userInfoes.Value.Select(UserInfoMessage.Convert).ToList();

        /// <summary>
        /// 获取搜出的总的项目数
        /// </summary>
        public int TotalCount { get; }

        public FindUserInfoesResult(int totalCount) : base(AdminTags.FindUserInfoesResult)
        {
            _userInfoes = new ListElement();
            AddMessage(AdminTags.UserInfoes, _userInfoes);

            TotalCount = totalCount;
            AddMessage(AdminTags.TotalCount, new IntegerElement(totalCount));
        }

        private FindUserInfoesResult(Message message) : base(message)
        {
            _userInfoes = GetElement<ListElement>(AdminTags.UserInfoes);
            TotalCount = GetElement<IntegerElement>(AdminTags.TotalCount).Value;
        }

        /// <summary>
        /// Appends to the same ListElement that the constructor registered in the message, so items
        /// added after construction are part of what is sent; TotalCount is not changed by Add.
        /// </summary>
        public void Add(UserInfoMessage userInfoMessage)
        {
            _userInfoes.AddMessage(userInfoMessage);
        }

        public new static FindUserInfoesResult Convert(Message message)
        {
            return (message.Tag != AdminTags.FindUserInfoesResult) ? null : new FindUserInfoesResult(message);
        }
    }
}
