/*
 * Defines a notification that carries only its LoginTags.ConnectionReplacedNotification tag and no
 * elements; Convert returns an instance for a message with that tag and null for any other.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Login
{
    public class ConnectionReplacedNotification : DictionaryMessage
    {
        public ConnectionReplacedNotification() 
            : base(LoginTags.ConnectionReplacedNotification)
        {
        }

        private ConnectionReplacedNotification(Message message) 
            : base(message)
        {
        }

        public static new ConnectionReplacedNotification Convert(Message message)
        {
            return message.Tag == LoginTags.ConnectionReplacedNotification ? new ConnectionReplacedNotification(message) : null;
        }
    }
}
