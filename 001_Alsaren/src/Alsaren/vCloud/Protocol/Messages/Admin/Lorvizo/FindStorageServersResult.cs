/*
 * Builds and reads a page of storage server entries. A total count goes under
 * AdminTags.TotalCount, and the entries go into one ListElement under AdminTags.StorageServers. A
 * sender creates the result with the count and calls Add for each server. A receiver uses Convert
 * or the public message constructor, which wraps the existing list and reads the count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class FindStorageServersResult : DictionaryMessage
    {
        private readonly ListElement _storageServers;

        public int TotalCount { get; }

        /// <summary>
        /// Converts every stored item into a new list on each read, so the returned list is a
        /// snapshot and editing it leaves the message unchanged.
        /// </summary>
        public IReadOnlyList<StorageServerInfoMessage> StorageServers => new List<StorageServerInfoMessage>(_storageServers.Value.Select(StorageServerInfoMessage.Convert));

        public FindStorageServersResult(int totalCount) : base(AdminTags.FindStorageServersResult)
        {
            // The count element is added before the list here, and decoding looks up both by tag,
            // so this order does not matter. The count stays at the argument no matter how many
            // servers are added; 25 with four Add calls still reports 25.
            TotalCount = totalCount;
            AddMessage(AdminTags.TotalCount, new IntegerElement(totalCount));
            _storageServers = new ListElement();
            AddMessage(AdminTags.StorageServers, _storageServers);
        }

        public FindStorageServersResult(Message message) : base(message)
        {
            // The public message constructor skips the tag check that Convert does.
            _storageServers = GetElement<ListElement>(AdminTags.StorageServers);
            TotalCount = GetElement<IntegerElement>(AdminTags.TotalCount).Value;
        }

        public void Add(StorageServerInfoMessage message)
        {
            _storageServers.AddMessage(message);
        }

        public new static FindStorageServersResult Convert(Message message)
        {
            if (message.Tag == AdminTags.FindStorageServersResult)
                return new FindStorageServersResult(message);
            return null;
        }
    }
}
