/*
 * Represents one contact as a dictionary message tagged Contact: a contact id, its phone numbers,
 * a friend flag and a nested user-address message. The public constructor writes the phones as a
 * list of string elements and adds the user-address message as a child. The private constructor,
 * reached through Convert, keeps the received phone list element. It converts the nested message
 * with UserAddressMessage.Convert.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    internal class ContactMessage : DictionaryMessage
    {
        /// <summary>
        /// Holds the list element itself rather than strings, so Phones builds a new list from it
        /// on every read.
        /// </summary>
        private readonly ListElement _phones;

        /// <summary>
        /// 通讯录ID
        /// </summary>
        public string ContactId { get; }

        /// <summary>
        /// 该联系人包含的手机号码
        /// </summary>
        public List<string> Phones => _phones.Value.Select(m => ((StringElement)m.Element).Value).ToList();

        /// <summary>
        /// 关联通讯地址
        /// </summary>
        public UserAddressMessage UserAddress { get; }

        /// <summary>
        /// 是否为好友
        /// </summary>
        public bool IsFriend { get; }

        public ContactMessage(string contactId, IEnumerable<string> phones, UserAddressMessage userAddressMessage, bool isFriend = false)
            : base(AddressBookTags.Contact)
        {
            ContactId = contactId;
            _phones = new ListElement();
            IsFriend = isFriend;
            // Each phone becomes its own UserPhone string element, in the order given; duplicates
            // are kept.
            foreach (var phone in phones)
            {
                _phones.AddMessage(AddressBookTags.UserPhone, new StringElement(phone));
            }
            UserAddress = userAddressMessage;
            AddMessage(AddressBookTags.ContactId, new StringElement(ContactId));
            AddMessage(AddressBookTags.UserPhones, _phones);
            AddMessage(AddressBookTags.IsFriend, new BoolElement(isFriend));
            // The nested message is added as a child, and the private constructor later looks it
            // up by the UserAddress tag.
            AddMessage(UserAddress);
        }

        private ContactMessage(Message message)
            : base(message)
        {
            _phones = GetElement < ListElement>(AddressBookTags.UserPhones);
            ContactId = GetElement<StringElement>(AddressBookTags.ContactId).Value;
            var userAddressMessage = GetMessage(AddressBookTags.UserAddress);
            UserAddress = UserAddressMessage.Convert(userAddressMessage);
            IsFriend = GetElement<BoolElement>(AddressBookTags.IsFriend).Value;
        }

        public static ContactMessage Convert(Message message)
        {
            if (message.Tag != AddressBookTags.Contact)
                return null;
            return new ContactMessage(message);
        }
    }
}
