/*
 * Encodes a province's id, description and name as three string elements in a message tagged
 * ProvinceMessage, and rebuilds them from a received message through Convert.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class ProvinceMessage : DictionaryMessage
    {
        /// <summary>
        /// Id has a setter, but the ID element is built from its value in the constructor, so
        /// assigning Id afterwards changes only the property and not what the message carries.
        /// </summary>
        public string Id { get; set; }
        public string Description { get; }
        public string Name { get;  }


        public ProvinceMessage(string id, string description, string name)
            : base(AdminTags.ProvinceMessage)
        {
            this.Id = id;
            this.Description = description;
            this.Name = name;
            AddMessage(AdminTags.ID, new StringElement(this.Id));
            // The description travels under the ApplyDescription tag, which the decoding
            // constructor reads.
            AddMessage(AdminTags.ApplyDescription, new StringElement(this.Description));
            AddMessage(AdminTags.Name, new StringElement(name));
        }

        ProvinceMessage(Message message)
            : base(message)
        {
            this.Id =GetElement<StringElement>(AdminTags.ID).Value;
            this.Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
            this.Name = GetElement<StringElement>(AdminTags.Name).Value;
        }

        public static ProvinceMessage Convert(Message message)
        {
            if (message.Tag != AdminTags.ProvinceMessage)
            {
                return null;
            }
            return new ProvinceMessage(message);
        }
    }
}
