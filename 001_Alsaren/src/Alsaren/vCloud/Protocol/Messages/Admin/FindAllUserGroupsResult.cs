/*
 * Carries a list of user group entries under the UserGroupInfoes key of a FindAllUserGroupsResult
 * message. The sender builds it empty and calls Add per entry. The receiver reaches the private
 * constructor only through Convert, which rejects other tags, and then reads the entries through
 * UserGroupInfoes.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindAllUserGroupsResult : DictionaryMessage
    {
        #region Private Fields

        private readonly ListElement _userGroupInfoes;

        #endregion

        #region Public Properties

        /// <summary>
        /// Each access converts every stored element with UserGroupInfoMessage.Convert into a new
        /// list, reflecting all Add calls made so far.
        /// </summary>
        public IReadOnlyList<UserGroupInfoMessage> UserGroupInfoes => _userGroupInfoes.Value
            .Select(UserGroupInfoMessage.Convert).ToList()
            .ToList();

        #endregion

        #region Constructors

        public FindAllUserGroupsResult() : base(AdminTags.FindAllUserGroupsResult)
        {
            _userGroupInfoes = new ListElement();
            AddMessage(AdminTags.UserGroupInfoes, _userGroupInfoes);
        }

        #endregion

        #region Private Constructors

        private FindAllUserGroupsResult(Message message) : base(message)
        {
            _userGroupInfoes = GetElement<ListElement>(AdminTags.UserGroupInfoes);
        }

        #endregion

        #region Public Methods

        public void Add(UserGroupInfoMessage userGroupInfoMessage)
        {
            // Appends to the list element that the public constructor registered under
            // UserGroupInfoes.
            _userGroupInfoes.AddMessage(userGroupInfoMessage);
        }

        public static FindAllUserGroupsResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindAllUserGroupsResult) return null;
            return new FindAllUserGroupsResult(message);
        }

        #endregion
    }
}
