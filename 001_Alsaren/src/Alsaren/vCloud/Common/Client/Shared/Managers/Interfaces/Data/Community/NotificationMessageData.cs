namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community
{
    /// <summary>
    /// The message data of the notification.
    /// </summary>
    public class NotificationMessageData
    {
        /// <summary>
        /// Gets title of the notification message.
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// Gets content of the notification message.
        /// </summary>
        public string Content { get; }

        /// <inheritdoc/>
        public NotificationMessageData(string title, string content)
        {
            // Title and content are kept exactly as given, with no trimming or null checks. Both
            // are read-only after construction, so a notification's text cannot change once it is
            // built.
            this.Title = title;
            this.Content = content;
        }
    }
}
