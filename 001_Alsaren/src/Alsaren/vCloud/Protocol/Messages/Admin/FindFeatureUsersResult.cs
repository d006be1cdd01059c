/*
 * Answers a feature-users query with a list of user-info messages. The sender creates an empty
 * list element, registers it under UserInfoes, then fills it through Add. The receiver binds the
 * same field to the list found in the incoming message.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindFeatureUsersResult : DictionaryMessage
    {
        readonly ListElement _userInfoes;
        /// <summary>
        /// Converts every stored element anew on each read and returns a fresh list, so edits to
        /// the returned list never reach the message.
        /// </summary>
        public IReadOnlyList<UserInfoMessage> UserInfoes =>
            new List<UserInfoMessage>(_userInfoes.Value.Select(UserInfoMessage.Convert).ToList());

        public FindFeatureUsersResult()
            : base(AdminTags.FindFeatureUsersResult)
        {
            _userInfoes = new ListElement();
            AddMessage(AdminTags.UserInfoes, _userInfoes);
        }
        FindFeatureUsersResult(Message message)
            : base(message)
        {
            _userInfoes = GetElement<ListElement>(AdminTags.UserInfoes);
        }
        /// <summary>
        /// Appends to the list element already registered in the dictionary, so items added after
        /// construction are still carried.
        /// </summary>
        public void Add(UserInfoMessage userInfoMessage)
        {
            _userInfoes.AddMessage(userInfoMessage);
        }
        public static FindFeatureUsersResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindFeatureUsersResult) return null;
            return new FindFeatureUsersResult(message);
        }
    }
}
