/*
 * Carries one search keyword as a dictionary message tagged FindGroupAddresses. It shares the
 * AddressKeyword element tag with the user-address search and differs only in the message tag.
 * Convert returns null for any other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    internal class FindGroupAddressesRequest : DictionaryMessage
    {
        public string Keyword { get; }

        public FindGroupAddressesRequest(string keyword)
            : base(AddressBookTags.FindGroupAddresses)
        {
            Keyword = keyword;
            AddMessage(AddressBookTags.AddressKeyword, new StringElement(keyword));
        }

        private FindGroupAddressesRequest(Message message)
            : base(message)
        {
            Keyword = GetElement<StringElement>(AddressBookTags.AddressKeyword).Value;
        }

        public static FindGroupAddressesRequest Convert(Message message)
        {
            if (message.Tag != AddressBookTags.FindGroupAddresses)
                return null;
            return new FindGroupAddressesRequest(message);
        }
    }
}
