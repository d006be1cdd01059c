/*
 * Represents one chat message that failed, with its id, table, sender, content and time, and is
 * the entry type that LoadFailedMessagesResult converts its list into. The public constructor
 * stores the five values and writes each under its own chat tag. The private constructor is
 * reached only through Convert after a tag check, and it reads the same five elements back into
 * the properties.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    class FailedMessage : DictionaryMessage
    {
        public string MessageId { get; }

        public string SenderId { get; }

        public string Content { get; }

        public DateTime Time { get; }

        public string TableId { get; }

        /// <summary>
        /// The parameter order is messageId, tableId, senderId, content, time, which differs from
        /// the order the elements are written in, so callers must pass the table id second.
        /// </summary>
        public FailedMessage(string messageId,string tableId,string senderId, string content, DateTime time)
            : base(ChatTags.FailedMessage)
        {
            MessageId = messageId;
            SenderId = senderId;
            Content = content;
            Time = time;
            TableId = tableId;
            AddMessage(ChatTags.MessageId, new StringElement(messageId));
            AddMessage(ChatTags.SenderId, new StringElement(senderId));
            AddMessage(ChatTags.MessageContent, new StringElement(content));
            AddMessage(ChatTags.MessageTime, new DateTimeElement(time));
            AddMessage(ChatTags.TableId, new StringElement(tableId));
        }

        private FailedMessage(Message message) : base(message)
        {
            MessageId = GetElement<StringElement>(ChatTags.MessageId).Value;
            SenderId = GetElement<StringElement>(ChatTags.SenderId).Value;
            Content = GetElement<StringElement>(ChatTags.MessageContent).Value;
            Time = GetElement<DateTimeElement>(ChatTags.MessageTime).Value;
            TableId = GetElement<StringElement>(ChatTags.TableId).Value;
        }

        public static FailedMessage Convert(Message message)
        {
            if (message.Tag != ChatTags.FailedMessage)
            {
                return null;
            }

            return new FailedMessage(message);
        }
    }
}
