/*
 * Delivers one chat message to a receiver: the table id, message id, sender, receiver, time and
 * content. The sending constructor stores the six values and writes each under its chat tag, with
 * the id under MessageId and the text under MessageContent. Once Convert has checked the
 * ReceiveMessageNotification tag, the private constructor reads the same tags back.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    internal class ReceiveMessageNotification : DictionaryMessage
    {
        public string TableId { get; }

        public string Id { get; }

        public string SenderId { get; }

        public string ReceiverId { get; }

        public string Content { get; }

        public DateTime Time { get; }

        /// <summary>
        /// Here time comes before content in the parameter list, while FailedMessage takes content
        /// before time.
        /// </summary>
        public ReceiveMessageNotification(string tableId, string id, string senderId, string receiverId, DateTime time, string content) : base(ChatTags.ReceiveMessageNotification)
        {
            TableId = tableId;
            Id = id;
            SenderId = senderId;
            ReceiverId = receiverId;
            Time = time;
            Content = content;
            AddMessage(ChatTags.TableId, new StringElement(tableId));
            AddMessage(ChatTags.MessageId, new StringElement(id));
            AddMessage(ChatTags.SenderId, new StringElement(senderId));
            AddMessage(ChatTags.ReceiverId, new StringElement(receiverId));
            AddMessage(ChatTags.MessageTime, new DateTimeElement(time));
            AddMessage(ChatTags.MessageContent, new StringElement(content));
        }
        private ReceiveMessageNotification(Message message) : base(message)
        {
            TableId = GetElement<StringElement>(ChatTags.TableId).Value;
            Id = GetElement<StringElement>(ChatTags.MessageId).Value;
            SenderId = GetElement<StringElement>(ChatTags.SenderId).Value;
            ReceiverId = GetElement<StringElement>(ChatTags.ReceiverId).Value;
            Time = GetElement<DateTimeElement>(ChatTags.MessageTime).Value;
            Content = GetElement<StringElement>(ChatTags.MessageContent).Value;
        }

        /// <summary>
        /// Returns null instead of throwing for any other tag, so a caller must check the result
        /// before using it.
        /// </summary>
        public static ReceiveMessageNotification Convert(Message message)
        {
            if (message.Tag != ChatTags.ReceiveMessageNotification)
            {
                return null;
            }

            return new ReceiveMessageNotification(message);
        }
    }
}
