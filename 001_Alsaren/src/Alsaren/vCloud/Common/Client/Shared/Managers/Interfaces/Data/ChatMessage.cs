/*
 * Immutable base for chat messages, holding the table, sender, content, time and whether the
 * current user sent it. Subclasses add their own fields.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public abstract class ChatMessage : IChatMessage, IClientModel
    {
        public string TableId { get; }

        public string Id { get; }

        public string SenderId { get; }

        public string Content { get; }

        public DateTime Time { get; }

        public bool IsFromSelf { get; }

        /// <summary>
        /// Protected, so only subclasses such as the text, image and audio messages create
        /// instances. No argument is checked.
        /// </summary>
        protected ChatMessage(string id, string tableId, string senderId,
            string content, DateTime time, bool isFromSelf)
        {
            Id = id;
            TableId = tableId;
            SenderId = senderId;
            Content = content;
            Time = time;
            IsFromSelf = isFromSelf;
        }
    }
}
