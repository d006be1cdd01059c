/*
 * Base for address-book messages that carry an address id and name under a tag the subclass
 * chooses; one constructor writes both as string elements and the other reads them back.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    internal class AddressBaseMessagee : DictionaryMessage
    {
        public string Id { get; }
        public string Name { get; }

        public AddressBaseMessagee(MessageTag tag, string id, string name) 
            : base(tag)
        {
            Id = id;
            Name = name;

            AddMessage(AddressBookTags.AddressId, new StringElement(id));
            AddMessage(AddressBookTags.AddressName, new StringElement(name));
        }

        /// <summary>
        /// Protected, so only subclasses rebuild from a received message, reading back the
        /// AddressId and AddressName elements that the other constructor writes.
        /// </summary>
        protected AddressBaseMessagee(Message message) 
            : base(message)
        {
            Id = GetElement<StringElement>(AddressBookTags.AddressId).Value;
            Name = GetElement<StringElement>(AddressBookTags.AddressName).Value;
        }
    }
}
