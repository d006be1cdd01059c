/*
 * One stored chat message: its table, sender, content, update time, read and played flags, and
 * delivery status.
 */
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class LocalMessage : LocalDbModelBase
    {
        bool _hasRead;

        public string TransferId { get; set; }

        public string TableId { get; set; }

        public string SenderId { get; set; }

        public string Content { get; set; }

        public System.DateTime UpdateTime { get; set; }

        /// <summary>
        /// Backed by _hasRead with no extra logic, so it behaves like an auto-property.
        /// </summary>
        public bool HasRead
        {
            get
            {
                return _hasRead;
            }
            set
            {
               _hasRead = value;
            }
        }

        public bool HasPlayed { get; set; }

        public MessageStatus Status { get; set; }
    }
}
