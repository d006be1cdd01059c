/*
 * Wraps an owner's id and name in a message tagged OwnerInfo, written as string elements under the
 * ID and Name tags and read back from those tags through Convert.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class OwnerInfoMessage : DictionaryMessage
    {

        public string Id { get; }
        public string Name { get; }
        

        public OwnerInfoMessage(string id, string name)
            : base(AdminTags.OwnerInfo)
        {
            this.Id = id;
            this.Name = name;
            AddMessage(AdminTags.ID, new StringElement(id));
            AddMessage(AdminTags.Name,new StringElement(name));
        }

        OwnerInfoMessage(Message message)
            : base(message)
        {
            // These tags must match the ones the public constructor writes, or a round trip will
            // not recover the value.
            this.Id =GetElement<StringElement>(AdminTags.ID).Value;
            this.Name = GetElement<StringElement>(AdminTags.Name).Value;
        }

        public static OwnerInfoMessage Convert(Message message)
        {
            if (message.Tag != AdminTags.OwnerInfo)
            {
                return null;
            }
            return new OwnerInfoMessage(message);
        }
    }
}
