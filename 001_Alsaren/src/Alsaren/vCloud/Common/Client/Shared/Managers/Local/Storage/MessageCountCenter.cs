using System;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Local.Storage
{
    /// <summary>
    /// Unread message counts per chat table.
    /// </summary>
    public class MessageCountCenter
    {
        private readonly Dictionary<string, int> _counts = new Dictionary<string, int>();

        /// <summary>
        /// Raised with the chat table id whose count changed.
        /// </summary>
        public event EventHandler<string> MessageCountChanged;

        public int TotalMessageCount
        {
            get
            {
                lock (_counts)
                {
                    return _counts.Values.Sum();
                }
            }
        }

        public int GetMessageCount(string chatTableId)
        {
            lock (_counts)
            {
                return _counts.TryGetValue(chatTableId, out var count) ? count : 0;
            }
        }

        internal void SetMessageCount(string chatTableId, int count)
        {
            lock (_counts)
            {
                _counts[chatTableId] = count;
            }
            MessageCountChanged?.Invoke(this, chatTableId);
        }

        internal void Clear()
        {
            List<string> tableIds;
            lock (_counts)
            {
                tableIds = _counts.Keys.ToList();
                _counts.Clear();
            }
            tableIds.ForEach(id => MessageCountChanged?.Invoke(this, id));
        }
    }
}
