/*
 * Carries one search keyword as a dictionary message tagged FindUserAddresses. The public
 * constructor writes it under the AddressKeyword tag. Convert returns null for any other tag;
 * otherwise the private constructor reads the keyword back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    internal class FindUserAddressesRequest : DictionaryMessage
    {
        public string Keyword { get; }

        public FindUserAddressesRequest(string keyword)
            : base(AddressBookTags.FindUserAddresses)
        {
            Keyword = keyword;
            AddMessage(AddressBookTags.AddressKeyword, new StringElement(keyword));
        }

        private FindUserAddressesRequest(Message message)
            : base(message)
        {
            Keyword = GetElement<StringElement>(AddressBookTags.AddressKeyword).Value;
        }

        public static FindUserAddressesRequest Convert(Message message)
        {
            if (message.Tag != AddressBookTags.FindUserAddresses)
                return null;
            return new FindUserAddressesRequest(message);
        }
    }
}
