/*
 * Builds and parses the admin request that creates a share mapping from one admin to another, with
 * an id and a description. The public constructor sets the properties first and then writes
 * elements from them. Convert accepts only the NewAdminShareMapping tag and passes the message to
 * the private constructor, which reads the four string elements back.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class NewAdminShareMappingRequest : DictionaryMessage
    {
        public string Id { get; }
        public string Description { get; }
        public string ShareAdminId { get; }
        public string ReceiveAdminId { get; }
        public NewAdminShareMappingRequest(string id, string description, string shareAdminId, string receiveAdminId) : base(AdminTags.NewAdminShareMapping)
        {
            Id = id;
            Description = description;
            ShareAdminId = shareAdminId;
            ReceiveAdminId = receiveAdminId;

            AddMessage(AdminTags.ID, new StringElement(id));
            // These elements are built from the properties set just above, so they hold the same
            // values as the parameters; the order of the two blocks must stay this way.
            AddMessage(AdminTags.ApplyDescription, new StringElement(Description));
            AddMessage(AdminTags.ShareAdminId, new StringElement(ShareAdminId));
            AddMessage(AdminTags.ReceiveAdminId, new StringElement(ReceiveAdminId));
        }

        private NewAdminShareMappingRequest(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
            ShareAdminId = GetElement<StringElement>(AdminTags.ShareAdminId).Value;
            ReceiveAdminId = GetElement<StringElement>(AdminTags.ReceiveAdminId).Value;
        }

        public static NewAdminShareMappingRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.NewAdminShareMapping)
            {
                return null;
            }

            return new NewAdminShareMappingRequest(message);
        }
    }
}
