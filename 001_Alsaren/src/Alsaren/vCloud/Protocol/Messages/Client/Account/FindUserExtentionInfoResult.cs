/*
 * Carries a list of application info messages under AccountTags.FindUserExtentionInfoResult. A
 * sender creates it empty and calls AddApplication for each item, and a receiver goes through
 * Convert, which keeps the list element read from the message. ApplicationMessages decodes that
 * list each time it is read.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Account
{
    internal class FindUserExtentionInfoResult : DictionaryMessage
    {
        public IReadOnlyList<ApplicationInfoMessage> ApplicationMessages
        {
            get
            {
                // Builds a new list on each call and drops entries whose
                // ApplicationInfoMessage.Convert result is null, so items added later appear on
                // the next read.
                return _applications.Value.Select(ApplicationInfoMessage.Convert).Where(application => application != null).ToList();
            }
        }

        readonly ListElement _applications = new ListElement();

        public FindUserExtentionInfoResult()
            : base(AccountTags.FindUserExtentionInfoResult)
        {
            AddMessage(AccountTags.ApplicationInfoMessages, _applications);
        }

        FindUserExtentionInfoResult(Message message)
            : base(message)
        {
            _applications = GetElement<ListElement>(AccountTags.ApplicationInfoMessages);
        }

        public void AddApplication(ApplicationInfoMessage application)
        {
            _applications.AddMessage(application);
        }

        public static FindUserExtentionInfoResult Convert(Message message)
        {
            if (message.Tag != AccountTags.FindUserExtentionInfoResult)
            {
                return null;
            }

            return new FindUserExtentionInfoResult(message);
        }
    }
}
