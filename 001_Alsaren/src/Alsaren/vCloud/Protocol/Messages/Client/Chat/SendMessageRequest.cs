/*
 * Sends chat text from a sender to a table and holds only the table id, sender id and content; a
 * message id and a time appear in SendMessageResult instead. The public constructor writes the
 * three strings under their tags. Convert hands a message tagged SendMessage to the private
 * constructor, which reads them back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    public class SendMessageRequest : DictionaryMessage
    {
        public string TableId { get; }

        public string SenderId { get; }

        public string Content { get; }

        public SendMessageRequest(string tableId, string senderId, string content) : base(ChatTags.SendMessage)
        {
            TableId = tableId;
            SenderId = senderId;
            Content = content;
            AddMessage(ChatTags.TableId, new StringElement(tableId));
            AddMessage(ChatTags.SenderId, new StringElement(senderId));
            AddMessage(ChatTags.MessageContent,new StringElement(content));
        }

        private SendMessageRequest(Message message) : base(message)
        {
            TableId = GetElement<StringElement>(ChatTags.TableId).Value;
            SenderId = GetElement<StringElement>(ChatTags.SenderId).Value;
            Content = GetElement<StringElement>(ChatTags.MessageContent).Value;
        }

        /// <summary>
        /// Returns null for any other tag.
        /// </summary>
        public static SendMessageRequest Convert(Message message)
        {
            if (message.Tag != ChatTags.SendMessage)
            {
                return null;
            }

            return new SendMessageRequest(message);
        }
    }
}
