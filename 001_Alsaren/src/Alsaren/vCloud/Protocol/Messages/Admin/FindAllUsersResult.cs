/*
 * Holds a list of user entries under the UserInfoes key of a FindAllUsersResult message. The
 * public constructor starts an empty list for Add to fill before sending. Convert checks the tag
 * of a received message before the private constructor looks the list up for UserInfoes to decode.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindAllUsersResult : DictionaryMessage
    {
        #region Private Fields

        private readonly ListElement _userInfoes;

        #endregion

        #region Public Properties 

        /// <summary>
        /// Rebuilt from the stored elements through UserInfoMessage.Convert on every read, so
        /// repeated reads give separate lists.
        /// </summary>
        public IReadOnlyList<UserInfoMessage> UserInfoes => _userInfoes.Value
            .Select(UserInfoMessage.Convert).ToList()
            .ToList();

        #endregion

        #region Constructors

        public FindAllUsersResult() : base(AdminTags.FindAllUsersResult)
        {
            _userInfoes = new ListElement();
            AddMessage(AdminTags.UserInfoes, _userInfoes);
        }

        #endregion

        #region Private Constructors

        private FindAllUsersResult(Message message) : base(message)
        {
            _userInfoes = GetElement<ListElement>(AdminTags.UserInfoes);
        }

        #endregion

        #region Public Methods

        public void Add(UserInfoMessage userInfoMessage)
        {
            _userInfoes.AddMessage(userInfoMessage);
        }

        public static FindAllUsersResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindAllUsersResult) return null;
            return new FindAllUsersResult(message);
        }

        #endregion
    }
}
