/*
 * Gathers group-address messages into one list element under the Addresses tag, in a dictionary
 * message tagged FindGroupAddressesResult. A sender creates it empty and calls AddAddress once per
 * result. Because the list element is attached in the constructor, entries added later go out with
 * the message. A receiver gets an instance through Convert after a tag check.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    internal class FindGroupAddressesResult : DictionaryMessage
    {
        /// <summary>
        /// Built anew on each read, and any entry whose GroupAddressMessage.Convert result is null
        /// is left out.
        /// </summary>
        public IReadOnlyList<GroupAddressMessage> Addresses =>
            new List<GroupAddressMessage>(
            _addresses.Value
            .Select(GroupAddressMessage.Convert)
            .Where(groupAddress => groupAddress!=null)
            .ToList());

        private readonly ListElement _addresses = new ListElement();

        public FindGroupAddressesResult() :
            base(AddressBookTags.FindGroupAddressesResult)
        {
            AddMessage(AddressBookTags.Addresses, _addresses);
        }

        private FindGroupAddressesResult(Message message)
            : base(message)
        {
            _addresses = GetElement<ListElement>(AddressBookTags.Addresses);
        }

        public void AddAddress(GroupAddressMessage address)
        {
            _addresses.AddMessage(address);
        }

        public static FindGroupAddressesResult Convert(Message message)
        {
            if (message.Tag != AddressBookTags.FindGroupAddressesResult)
                return null;
            return new FindGroupAddressesResult(message);
        }
    }
}
