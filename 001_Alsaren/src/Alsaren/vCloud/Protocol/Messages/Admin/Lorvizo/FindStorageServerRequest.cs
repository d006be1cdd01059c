/*
 * Asks for one storage server by id, sent under AdminTags.ID in a FindStorageServer message.
 * Convert rebuilds the request and reads the id again.
 */
using System;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class FindStorageServerRequest : DictionaryMessage
    {
        public string ServerId { get; }

        public FindStorageServerRequest(string serverId) : base(AdminTags.FindStorageServer)
        {
            ServerId = serverId;
            AddMessage(AdminTags.ID, new StringElement(serverId));
        }

        protected FindStorageServerRequest(Message message) : base(message)
        {
            ServerId = GetElement<StringElement>(AdminTags.ID).Value;
        }

        public new static FindStorageServerRequest Convert(Message message)
        {
            // Any other tag gives null.
            if (message.Tag == AdminTags.FindStorageServer)
                return new FindStorageServerRequest(message);
            return null;
        }
    }
}
