/*
 * Announces a user's changed application list, built like FindUserExtentionInfoResult but under
 * AccountTags.UserApplicationChangedNotification. A sender starts with an empty list and appends
 * with AddApplication into the list element registered in the constructor. A receiver gets the
 * list element read from the message, and ApplicationMessages decodes that list each time it is
 * read.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Account
{
    internal class UserApplicationChangedNotification : DictionaryMessage
    {
        public IReadOnlyList<ApplicationInfoMessage> ApplicationMessages
        {
            get
            {
                // A new list is built on every read, skipping entries for which
                // ApplicationInfoMessage.Convert returns null.
                return _applications.Value.Select(ApplicationInfoMessage.Convert).Where(application => application != null).ToList();
            }
        }

        readonly ListElement _applications = new ListElement();

        public UserApplicationChangedNotification()
            : base(AccountTags.UserApplicationChangedNotification)
        {
            AddMessage(AccountTags.ApplicationInfoMessages, _applications);
        }
        /// <summary>
        /// This constructor is public, so direct calls skip the tag check in Convert.
        /// </summary>
        public UserApplicationChangedNotification(Message message)
            : base(message)
        {
            _applications = GetElement<ListElement>(AccountTags.ApplicationInfoMessages);
        }

        public void AddApplication(ApplicationInfoMessage application)
        {
            _applications.AddMessage(application);
        }

        public static UserApplicationChangedNotification Convert(Message message)
        {
            if (message.Tag != AccountTags.UserApplicationChangedNotification)
            {
                return null;
            }

            return new UserApplicationChangedNotification(message);
        }
    }
}
