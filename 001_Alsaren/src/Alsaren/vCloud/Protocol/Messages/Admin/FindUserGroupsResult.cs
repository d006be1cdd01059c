/*
 * Returns one page of user-group messages plus a total count. The sender fixes the count in the
 * constructor, registers an empty list under UserGroupInfoes and appends through Add. The receiver
 * binds the list and the count from the incoming message.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindUserGroupsResult : DictionaryMessage
    {
        readonly ListElement _userGroupInfoes;
        /// <summary>
        /// Taken only from the constructor argument, not from the list, so a result built with 30
        /// and given 5 Adds reports 5 groups and TotalCount 30.
        /// </summary>
        public int TotalCount { get; }
        /// <summary>
        /// Each access converts every element again and returns a fresh list.
        /// </summary>
        public IReadOnlyList<UserGroupInfoMessage> UserGroupInfoes => new List<UserGroupInfoMessage>(
            _userGroupInfoes.Value.Select(UserGroupInfoMessage.Convert).ToList());

        public FindUserGroupsResult(int totalCount)
            : base(AdminTags.FindUserGroupsResult)
        {
            _userGroupInfoes = new ListElement();
            AddMessage(AdminTags.UserGroupInfoes, _userGroupInfoes);
            TotalCount = totalCount;
            AddMessage(AdminTags.TotalCount, new IntegerElement(totalCount));
        }
        FindUserGroupsResult(Message message)
            : base(message)
        {
            _userGroupInfoes = GetElement<ListElement>(AdminTags.UserGroupInfoes);
            TotalCount = GetElement<IntegerElement>(AdminTags.TotalCount).Value;
        }
        /// <summary>
        /// Writes into the registered list element, so groups added later still travel with the
        /// message.
        /// </summary>
        public void Add(UserGroupInfoMessage userGroupInfoMessage)
        {
            _userGroupInfoes.AddMessage(userGroupInfoMessage);
        }
        public static FindUserGroupsResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindUserGroupsResult) return null;
            return new FindUserGroupsResult(message);
        }
    }
}
