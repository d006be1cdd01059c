/*
 * Sets the user groups of one user. The user Id goes under AdminTags.UserId, and the group Ids go
 * into a ListElement under AdminTags.UserGroupIds. Id holds the user Id passed to the constructor.
 * The public message constructor rebuilds both values from those tags, and Convert checks the
 * request tag first.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class ModifyUserGroupUsersRequest : DictionaryMessage
    {
        /// <summary>
        /// 获取组织 Id
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// 获取用户组 Id 列表
        /// </summary>
        public IReadOnlyList<string> UserGroupIds { get; }

        /// <summary>
        /// 实例化一个修改用户用户组请求
        /// </summary>
        /// <param name="userId">用户 Id</param>
        /// <param name="userGroupIds">用户组 Id 列表</param>
        public ModifyUserGroupUsersRequest(string userId, IEnumerable<string> userGroupIds) : base(AdminTags.ModifyUserGroupUsersRequest)
        {
            Id = userId;
            AddMessage(AdminTags.UserId, new StringElement(userId));
            // UserGroupIds is a new list copied from the sequence, separate from the list element
            // built below; a null sequence throws ArgumentNullException.
            UserGroupIds = new List<string>(userGroupIds);
            var list = new ListElement();
            foreach (var id in userGroupIds)
            {
                list.AddMessage(AdminTags.UserGroupId, new StringElement(id));
            }
            AddMessage(AdminTags.UserGroupIds, list);
        }

        public ModifyUserGroupUsersRequest(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.UserId).Value;
            // Each item's Element is cast to StringElement in list order; an empty list gives an
            // empty UserGroupIds.
            UserGroupIds =
                new List<string>(
                    GetElement<ListElement>(AdminTags.UserGroupIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        public new static ModifyUserGroupUsersRequest Convert(Message message)
        {
            return message.Tag != AdminTags.ModifyUserGroupUsersRequest ? null : new ModifyUserGroupUsersRequest(message);
        }
    }
}
