/*
 * Changes a diagnosis item by sending its id, name and description in a ModifyDiagnosisItem
 * message. Each value is kept as a property and as a StringElement. Convert reads the three values
 * back from a received message.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class ModifyDiagnosisItemRequest : DictionaryMessage
    {
        /// <summary>
        /// Private setters mean the values are fixed once either constructor has run, so the
        /// properties always match what was encoded.
        /// </summary>
        public string Id { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }

        public ModifyDiagnosisItemRequest(string id, string name,string description) : base(AdminTags.ModifyDiagnosisItem)
        {
            Id = id;
            AddMessage(AdminTags.ID, new StringElement(id));
            Name = name;
            AddMessage(AdminTags.Name, new StringElement(name));
            Description = description;
            // The description travels under AdminTags.ApplyDescription, and the decoding
            // constructor must use that same tag to find it.
            AddMessage(AdminTags.ApplyDescription, new StringElement(description));
        }
        protected ModifyDiagnosisItemRequest(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
        }

        public new static ModifyDiagnosisItemRequest Convert(Message message)
        {
            // Any other tag gives null.
            if (message.Tag == AdminTags.ModifyDiagnosisItem)
                return new ModifyDiagnosisItemRequest(message);
            return null;
        }

    }
}
