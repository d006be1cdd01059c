/*
 * Carries a user's applications as a list of application-info messages. The sender registers the
 * list under Applications and fills it with AddApplication. The receiver replaces the field with
 * the list found in the message.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindUserApplicationsResult : DictionaryMessage
    {
        /// <summary>
        /// The initializer serves the sending path. On the receiving path the constructor body
        /// overwrites it with the message's list.
        /// </summary>
        readonly ListElement _applications = new ListElement();
        /// <summary>
        /// Drops any element whose conversion gives null, so the returned count can be lower than
        /// the stored count.
        /// </summary>
        public IReadOnlyList<ApplicationInfoMessage> ApplicationMessages =>
            new List<ApplicationInfoMessage>(_applications.Value.Select(ApplicationInfoMessage.Convert).Where(application => application != null).ToList());

        public FindUserApplicationsResult()
            : base(AdminTags.FindUserApplications)
        {
            AddMessage(AdminTags.Applications, _applications);
        }
        FindUserApplicationsResult(Message message)
            : base(message)
        {
            _applications = GetElement<ListElement>(AdminTags.Applications);
        }
        /// <summary>
        /// Appends to the list already registered in the dictionary.
        /// </summary>
        public void AddApplication(ApplicationInfoMessage application)
        {
            _applications.AddMessage(application);
        }
        public static FindUserApplicationsResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindUserApplications) return null;
            return new FindUserApplicationsResult(message);
        }
    }
}
