/*
 * Answers a group-users query with a list of user-info messages. The sending side registers an
 * empty list under UserInfoes and fills it with Add. The receiving side reuses the list element
 * found in the message, so both sides share one field.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindGroupUsersResult : DictionaryMessage
    {
        readonly ListElement _userInfoes;
        /// <summary>
        /// Rebuilds the list on every access by converting each element, so callers should hold on
        /// to the result, not re-read it in a loop.
        /// </summary>
        public IReadOnlyList<UserInfoMessage> UserInfoes =>
            new List<UserInfoMessage>(_userInfoes.Value.Select(UserInfoMessage.Convert).ToList());

        public FindGroupUsersResult()
            : base(AdminTags.FindGroupUsersResult)
        {
            _userInfoes = new ListElement();
            AddMessage(AdminTags.UserInfoes, _userInfoes);
        }
        FindGroupUsersResult(Message message)
            : base(message)
        {
            _userInfoes = GetElement<ListElement>(AdminTags.UserInfoes);
        }
        /// <summary>
        /// Writes into the element the dictionary already holds, so no re-registration is needed
        /// after adding.
        /// </summary>
        public void Add(UserInfoMessage userInfoMessage)
        {
            _userInfoes.AddMessage(userInfoMessage);
        }
        public static FindGroupUsersResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindGroupUsersResult) return null;
            return new FindGroupUsersResult(message);
        }
    }
}
