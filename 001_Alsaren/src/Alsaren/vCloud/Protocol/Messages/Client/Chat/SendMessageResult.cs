/*
 * Answers a send request with a message id and a time, written as a StringElement and a
 * DateTimeElement. Convert accepts only the SendMessageResult tag and returns null otherwise,
 * after which the private constructor reads both values.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    internal class SendMessageResult : DictionaryMessage
    {
        public string MessageId { get; }
        public DateTime Time { get; }

        public SendMessageResult(string messageId, DateTime time) : base(ChatTags.SendMessageResult)
        {
            MessageId = messageId;
            Time = time;
            AddMessage(ChatTags.MessageId, new StringElement(messageId));
            AddMessage(ChatTags.MessageTime,new DateTimeElement(time));
        }

        private SendMessageResult(Message message) : base(message)
        {
            MessageId = GetElement<StringElement>(ChatTags.MessageId).Value;
            Time = GetElement<DateTimeElement>(ChatTags.MessageTime).Value;
        }

        public static SendMessageResult Convert(Message message)
        {
            if (message.Tag != ChatTags.SendMessageResult)
            {
                return null;
            }

            return new SendMessageResult(message);
        }
    }
}
