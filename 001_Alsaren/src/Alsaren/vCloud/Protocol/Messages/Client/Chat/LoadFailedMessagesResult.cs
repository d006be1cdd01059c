/*
 * Returns failed messages in a list that starts empty and is filled one FailedMessage at a time
 * through Add. The field keeps the same list element that the constructor registered under
 * FailedMessages, and Add appends to it.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    class LoadFailedMessagesResult : DictionaryMessage
    {
        private readonly ListElement _failedMessages;

        public IEnumerable<FailedMessage> FailedMessages
        {
            // Each entry is passed through FailedMessage.Convert, which yields null for an entry
            // not tagged FailedMessage, so the list can contain nulls.
            get { return _failedMessages.Value.Select(FailedMessage.Convert).ToList(); }
        }

        public LoadFailedMessagesResult()
            : base(ChatTags.LoadFailedMessagesResult)
        {
            _failedMessages = new ListElement();
            AddMessage(ChatTags.FailedMessages, _failedMessages);
        }

        private LoadFailedMessagesResult(Message message) : base(message)
        {
            _failedMessages = GetElement<ListElement>(ChatTags.FailedMessages);
        }

        public void Add(FailedMessage entityMessage)
        {
            _failedMessages.AddMessage(entityMessage);
        }

        public static LoadFailedMessagesResult Convert(Message message)
        {
            if (message.Tag != ChatTags.LoadFailedMessagesResult)
            {
                return null;
            }

            return new LoadFailedMessagesResult(message);
        }
    }
}
