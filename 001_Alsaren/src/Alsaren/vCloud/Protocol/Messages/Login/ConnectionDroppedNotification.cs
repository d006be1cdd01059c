/*
 * Defines a notification that carries only its LoginTags.ConnectionDroppedNotification tag and no
 * elements; Convert returns an instance for a message with that tag and null for any other.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Login
{
    public class ConnectionDroppedNotification : DictionaryMessage
    {
        public ConnectionDroppedNotification() 
            : base(LoginTags.ConnectionDroppedNotification)
        {
        }

        private ConnectionDroppedNotification(Message message) 
            : base(message)
        {
        }

        public static new ConnectionDroppedNotification Convert(Message message)
        {
            return message.Tag == LoginTags.ConnectionDroppedNotification ? new ConnectionDroppedNotification(message) : null;
        }
    }
}
