/*
 * Carries a full user profile in a GetUserAddressDetailResult message. The profile covers
 * identity, name parts, contact fields, head images, a deleted flag, and profile fields such as
 * gender and remark name. The public constructor stores every value in a property and writes each
 * one as a typed element under its own tag. The message constructor, used by Convert after a tag
 * check, reads every one of those tags back in the same element types. Both constructors must stay
 * in step key by key.
 */
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
	internal class GetUserAddressDetailResult : DictionaryMessage
	{
		public string Id { get; }

		public string Name { get; }

		public string LastName { get; }

		public string FirstName { get; }

		public string Phone { get; }

		public string Email { get; }

		public byte[] SmallHeadImage { get; }

		public string HeadImage { get; }

		public bool IsDeleted { get; }

		/// <summary>
		/// This setter, like those of the four properties below, changes only the property.
		/// Elements are written once in the constructor, so setting the value afterward does not
		/// change what the message holds.
		/// </summary>
		public string NickName { get; set; }

		public GenderType GenderType { get; set; }

		public string Region { get; set; }

		public string Hospital { get; set; }

		public string Department { get; set; }

		public string RemarkName { get; set; }

		#region Public Constructors

		public GetUserAddressDetailResult(string id, string name, string lastName, string firstName, string phone,
			string email, byte[] smallHeadImage, string headImage, bool isDeleted,
			string nickName, GenderType genderType, string region, string hospital, string department, string remarkName)
			: base(AddressBookTags.GetUserAddressDetailResult)
		{
			Id = id;
			Name = name;
			LastName = lastName;
			FirstName = firstName;
			Phone = phone;
			Email = email;
			// A null image becomes an empty array, so the BufferElement below always wraps an
			// array and SmallHeadImage is never null on the sending side.
			SmallHeadImage = smallHeadImage ?? new byte[0];
			HeadImage = headImage;
			IsDeleted = isDeleted;
			NickName = nickName;
			GenderType = genderType;
			Region = region;
			Hospital = hospital;
			Department = department;
			RemarkName = remarkName;

			// Each property gets one element under its own tag, and the message constructor
			// fetches them by those same tags.
			AddMessage(AddressBookTags.AddressId, new StringElement(id));
			AddMessage(AddressBookTags.AddressName, new StringElement(name));
			AddMessage(AddressBookTags.UserLastName, new StringElement(lastName));
			AddMessage(AddressBookTags.UserFirstName, new StringElement(firstName));
			AddMessage(AddressBookTags.UserPhone, new StringElement(phone));
			AddMessage(AddressBookTags.UserEmail, new StringElement(email));
			AddMessage(AddressBookTags.SmallHeadImage, new BufferElement(new ByteBuffer(SmallHeadImage)));
			AddMessage(AddressBookTags.HeadImage, new StringElement(headImage));
			AddMessage(AddressBookTags.IsDeleted, new BoolElement(isDeleted));
			AddMessage(AddressBookTags.NickName, new StringElement(NickName));
			// Written as the enum's int value, which the message constructor casts back.
			AddMessage(AddressBookTags.GenderType, new IntegerElement((int)GenderType));
			AddMessage(AddressBookTags.Region, new StringElement(Region));
			AddMessage(AddressBookTags.Hospital, new StringElement(Hospital));
			AddMessage(AddressBookTags.Department, new StringElement(Department));
			AddMessage(AddressBookTags.RemarkName, new StringElement(RemarkName));
		}

		#endregion

        #region Private Constructers

        private GetUserAddressDetailResult(Message message)
			: base(message)
		{
			Id = GetElement<StringElement>(AddressBookTags.AddressId).Value;
			Name = GetElement<StringElement>(AddressBookTags.AddressName).Value;
			LastName = GetElement<StringElement>(AddressBookTags.UserLastName).Value;
			FirstName = GetElement<StringElement>(AddressBookTags.UserFirstName).Value;
			Phone = GetElement<StringElement>(AddressBookTags.UserPhone).Value;
			Email = GetElement<StringElement>(AddressBookTags.UserEmail).Value;
			SmallHeadImage = GetElement<BufferElement>(AddressBookTags.SmallHeadImage).Value.GetBytes();
			HeadImage = GetElement<StringElement>(AddressBookTags.HeadImage).Value;
			IsDeleted = GetElement<BoolElement>(AddressBookTags.IsDeleted).Value;
			NickName = GetElement<StringElement>(AddressBookTags.NickName).Value;
			// Casting an integer that matches no GenderType member succeeds without error, so an
			// unknown value from the sender comes through as that raw number.
			GenderType = (GenderType)GetElement<IntegerElement>(AddressBookTags.GenderType).Value;
			Region = GetElement<StringElement>(AddressBookTags.Region).Value;
			Hospital = GetElement<StringElement>(AddressBookTags.Hospital).Value;
			Department = GetElement<StringElement>(AddressBookTags.Department).Value;
			RemarkName = GetElement<StringElement>(AddressBookTags.RemarkName).Value;
		}

		#endregion

		#region Public Static Methods

		public static GetUserAddressDetailResult Convert(Message message)
		{
			if (message.Tag != AddressBookTags.GetUserAddressDetailResult)
			{
				return null;
			}

			return new GetUserAddressDetailResult(message);
		}

		#endregion
	}
}
