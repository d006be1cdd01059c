/*
 * Immutable snapshot of a message's id, table, sender, content and time.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class MessageContext
    {
        public string MessageId { get; }

        public string TableId { get; }

        public string SenderId { get; }

        public string Content { get; }

        public DateTime MessageTime { get; }

        /// <summary>
        /// Internal, so only code in this assembly creates instances. The values are stored as
        /// given, with no checks.
        /// </summary>
        internal MessageContext(string messageId, string tableId, string senderId,
            string content, DateTime messageTime)
        {
            MessageId = messageId;
            MessageTime = messageTime;
            TableId = tableId;
            SenderId = senderId;
            Content = content;
        }
    }
}
