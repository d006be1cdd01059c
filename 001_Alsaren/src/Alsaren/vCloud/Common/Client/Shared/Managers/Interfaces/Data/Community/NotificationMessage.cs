namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community
{
    /// <summary>
    /// The notification message.
    /// </summary>
    public class NotificationMessage : INotificationMessage
    {
        /// <summary>
        /// Gets chat object.
        /// </summary>
        public LocalMessage LocalMessage { get; }

        /// <summary>
        /// Gets name of the partner of the chat.
        /// </summary>
        public string ChatTableName { get; }

        /// <inheritdoc/>
        public NotificationMessage(LocalMessage localMessage, string chatTableName)
        {
            // Both values are kept as passed, and a null message or name is not rejected. The name
            // is the chat partner's display name, not an id, so it should not be used as a lookup
            // key.
            this.LocalMessage = localMessage;
            this.ChatTableName = chatTableName;
        }
    }
}
