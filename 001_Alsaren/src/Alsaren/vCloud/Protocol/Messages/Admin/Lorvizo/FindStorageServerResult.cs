/*
 * Wraps one StorageServerInfoMessage in a FindStorageServerResult message. The first constructor
 * nests the given server message for sending. The second constructor, which Convert uses, looks it
 * up and converts it back.
 */
using System;
using System.Text;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class FindStorageServerResult : DictionaryMessage
    {
        public StorageServerInfoMessage StorageServer { get; private set; }

        public FindStorageServerResult(StorageServerInfoMessage server) : base(AdminTags.FindStorageServerResult)
        {
            StorageServer = server;
            // The server message is added under its own tag, while decoding reads
            // AdminTags.StorageServer, so the two must agree for a round trip.
            AddMessage(server);
        }

        public FindStorageServerResult(Message message) : base(message)
        {
            StorageServer = StorageServerInfoMessage.Convert(GetMessage(AdminTags.StorageServer));
        }
        
        public new static FindStorageServerResult Convert(Message message)
        {
            // Only the matching tag is decoded; anything else gives null.
            if (message.Tag == AdminTags.FindStorageServerResult)
                return new FindStorageServerResult(message);
            return null;
        }
    }
}
