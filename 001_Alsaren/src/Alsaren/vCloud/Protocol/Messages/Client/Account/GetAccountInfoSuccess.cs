/*
 * Carries a full account record under AccountTags.FindUserSuccess: identity, credentials, names,
 * type and permission, contact data, avatars, profile fields, and lists of organizations,
 * terminals and applications. The long constructor sets every property and writes a matching
 * element for each, turning null lists into empty ones and a null small avatar into an empty
 * array. The Message constructor reads the same tags back and rebuilds the three lists through
 * each item type's Convert. Convert uses that constructor only when the tag matches.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Common;

namespace Alsaren.vCloud.Protocol.Messages.Client.Account
{
    internal class GetAccountInfoSuccess : DictionaryMessage
    {
        public string Id { get; }

        public string Name { get; }

        public string Password { get; }

        public string NickName { get; }
        public string LastName { get; }
        public string FirstName { get; }
        public UserTypes UserType { get; }
        public UserPermissions UserPermission { get; }
        public string Avatar { get; }
        public byte[] SmallAvatar { get; }
        public string Phone { get; }
        public string Email { get; }
        /// <summary>
        /// GenderType, Region, Hospital and Department can be set later, but the elements written
        /// by the constructor keep the values passed in, so a later assignment changes only the
        /// property and not the message.
        /// </summary>
        public GenderType GenderType { get; set; }
        public string Region { get; set; }
        public string Hospital { get; set; }
        public string Department { get; set; }
        public IEnumerable<OrganBaseInfoMessage> AssignedOrganizations { get; }
        public IEnumerable<TerminalBaseInfoMessage> AssignedTerminals { get; }

        public IEnumerable<ApplicationInfoMessage> AssignedFeatures { get; }

        public GetAccountInfoSuccess(string id, string account, string password, string nickName, string lastName,
            string firstName, UserTypes userType, UserPermissions userPermission, string phone, string email,
            byte[] smallAvatar, string avatar, GenderType genderType, string region, string hospital, string department,
            IEnumerable<OrganBaseInfoMessage> organizationInfoMessages,
            IEnumerable<TerminalBaseInfoMessage> terminalInfoMessages, IEnumerable<ApplicationInfoMessage> featureInfoMessages)
            : base(AccountTags.FindUserSuccess)
        {
            Id = id;
            AddMessage(LorvizoTags.ID, new StringElement(id));
            Name = account;
            Password = password;
            NickName = nickName;
            LastName = lastName;
            FirstName = firstName;
            UserType = userType;
            UserPermission = userPermission;
            Phone = phone;
            Email = email;
            // A null avatar becomes an empty array so the ByteBuffer below is given an array
            // rather than null; SmallAvatar then holds that same array.
            SmallAvatar = smallAvatar ?? new byte[0];
            Avatar = avatar;
            // The Region, GenderType, Hospital and Department elements below are built from these
            // properties rather than from the parameters, so these assignments must come before
            // their AddMessage calls.
            Region = region;
            GenderType = genderType;
            Hospital = hospital;
            Department = department;
            // The account parameter is written under LorvizoTags.Name and becomes the Name
            // property.
            AddMessage(LorvizoTags.Name, new StringElement(account));
            AddMessage(LorvizoTags.Password, new StringElement(password));
            AddMessage(LorvizoTags.NickName, new StringElement(nickName));
            AddMessage(LorvizoTags.LastName, new StringElement(lastName));
            AddMessage(LorvizoTags.FirstName, new StringElement(firstName));
            // Enums are written as their integer values, and the Message constructor casts them
            // back without a range check.
            AddMessage(LorvizoTags.UserType, new IntegerElement((int)userType));
            AddMessage(LorvizoTags.UserPermission, new IntegerElement((int)userPermission));
            AddMessage(AddressBookTags.UserPhone, new StringElement(phone));
            AddMessage(AddressBookTags.UserEmail, new StringElement(email));
            AddMessage(AddressBookTags.SmallHeadImage, new BufferElement(new ByteBuffer(SmallAvatar)));
            AddMessage(AddressBookTags.HeadImage, new StringElement(avatar));
            AddMessage(AddressBookTags.Region, new StringElement(Region));
            AddMessage(AddressBookTags.GenderType, new IntegerElement((int)GenderType));
            AddMessage(AddressBookTags.Hospital, new StringElement(Hospital));
            AddMessage(AddressBookTags.Department, new StringElement(Department));
            // A null list is replaced by an empty one, so the Organizations element is still added
            // when there are no organizations.
            if (organizationInfoMessages == null)
            {
                organizationInfoMessages = new List<OrganBaseInfoMessage>();
            }
            // ToList takes one snapshot, and that same list fills the ListElement and becomes
            // AssignedOrganizations, so the property and the message hold the same items.
            var organizationMessageArray = organizationInfoMessages.ToList();
            var organizationListMessage = new ListElement();
            foreach (var message in organizationMessageArray)
            {
                organizationListMessage.AddMessage(message);
            }
            AssignedOrganizations = organizationMessageArray;

            AddMessage(LorvizoTags.Organizations, organizationListMessage);

            // Terminals follow the same pattern: null becomes an empty list, and one snapshot
            // fills both the element and AssignedTerminals.
            if (terminalInfoMessages == null)
            {
                terminalInfoMessages = new List<TerminalBaseInfoMessage>();
            }
            var terminalMessageArray = terminalInfoMessages.ToList();
            var terminalListMessage = new ListElement();
            foreach (var message in terminalMessageArray)
            {
                terminalListMessage.AddMessage(message);
            }
            AssignedTerminals = terminalMessageArray;
            AddMessage(LorvizoTags.Terminals, terminalListMessage);

            // Applications follow the same pattern under AccountTags.ApplicationInfoMessages, and
            // AssignedFeatures holds the snapshot taken by ToList.
            if (featureInfoMessages == null)
            {
                featureInfoMessages = new List<ApplicationInfoMessage>();
            }
            var featureMessageArray = featureInfoMessages.ToList();
            var featureListMessage = new ListElement();
            foreach (var message in featureInfoMessages)
            {
                featureListMessage.AddMessage(message);
            }
            AssignedFeatures = featureMessageArray;
            AddMessage(AccountTags.ApplicationInfoMessages, featureListMessage);
        }

        public GetAccountInfoSuccess(Message message)
            : base(message)
        {
            Id = GetElement<StringElement>(LorvizoTags.ID).Value;
            Name = GetElement<StringElement>(LorvizoTags.Name).Value;
            Password = GetElement<StringElement>(LorvizoTags.Password).Value;
            NickName = GetElement<StringElement>(LorvizoTags.NickName).Value;
            LastName = GetElement<StringElement>(LorvizoTags.LastName).Value;
            FirstName = GetElement<StringElement>(LorvizoTags.FirstName).Value;
            UserType = (UserTypes)GetElement<IntegerElement>(LorvizoTags.UserType).Value;
            UserPermission = (UserPermissions)GetElement<IntegerElement>(LorvizoTags.UserPermission).Value;
            Phone = GetElement<StringElement>(AddressBookTags.UserPhone).Value;
            Email = GetElement<StringElement>(AddressBookTags.UserEmail).Value;
            // The small avatar is read back as bytes from the stored buffer element.
            SmallAvatar = GetElement<BufferElement>(AddressBookTags.SmallHeadImage).Value.GetBytes();
            Avatar = GetElement<StringElement>(AddressBookTags.HeadImage).Value;

            GenderType = (GenderType)GetElement<IntegerElement>(AddressBookTags.GenderType).Value;
            Region = GetElement<StringElement>(AddressBookTags.Region).Value;
            Hospital = GetElement<StringElement>(AddressBookTags.Hospital).Value;
            Department = GetElement<StringElement>(AddressBookTags.Department).Value;

            // Each list item is decoded with its type's Convert and collected into an array.
            // Results are kept as returned, with no null filtering like the one done for
            // application lists in other messages.
            AssignedTerminals =
                GetElement<ListElement>(LorvizoTags.Terminals)
                    .Value.Select(TerminalBaseInfoMessage.Convert)
                    .ToArray();
            AssignedOrganizations =
                GetElement<ListElement>(LorvizoTags.Organizations)
                    .Value.Select(OrganBaseInfoMessage.Convert)
                    .ToArray();

            AssignedFeatures =
                GetElement<ListElement>(AccountTags.ApplicationInfoMessages)
                    .Value.Select(ApplicationInfoMessage.Convert)
                    .ToArray();
        }

        /// <summary>
        /// Returns null for any other tag, so callers can try several Convert methods on one
        /// message.
        /// </summary>
        public static GetAccountInfoSuccess Convert(Message message)
        {
            if (message.Tag == AccountTags.FindUserSuccess)
            {
                return new GetAccountInfoSuccess(message);
            }
            return null;
        }
    }
}
