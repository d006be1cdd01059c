/*
 * Chat message with a Text field kept apart from the base Content; both are passed in and stored
 * unchanged.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class TextMessage : ChatMessage
    {
        public string Text { get; }

        public TextMessage(string id, string tableId, string senderId, string content, string text, DateTime time, bool isFromSelf)
            : base(id, tableId, senderId, content, time, isFromSelf)
        {
            Text = text;
        }
    }
}
