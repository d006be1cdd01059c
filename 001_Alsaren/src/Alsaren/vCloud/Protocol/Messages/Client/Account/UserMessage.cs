/*
 * Holds a user's editable profile under the AccountTags.UserInfo tag: user id, nickname, gender,
 * region, hospital and department. The first constructor writes each value as an element, and the
 * Message constructor reads the same tags back. UpdateUserInfoRequest nests one of these and
 * decodes it with Convert, which returns null for any other tag.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Account
{
    internal class UserMessage : DictionaryMessage
    {
        /// <summary>
        /// All properties can be set, but the elements are written once at construction, so
        /// changing a property afterwards doesn't change what the message carries.
        /// </summary>
        public string UserId { get; set; }
        public string NickName { get; set; }
        public GenderType GenderType { get; set; }
        public string Region { get; set; }
        public string Hospital { get; set; }
        public string Department { get; set; }

        public UserMessage(string userId, string nickName, GenderType genderType, string region, string hosptial,
            string department)
            : base(AccountTags.UserInfo)
        {

            UserId = userId;
            NickName = nickName;
            GenderType = genderType;
            Region = region;
            Hospital = hosptial;
            Department = department;

            AddMessage(AccountTags.UserId, new StringElement(UserId));
            AddMessage(AccountTags.NickName, new StringElement(NickName));
            // Gender is written as an integer and cast back without checking that the value is a
            // defined GenderType.
            AddMessage(AccountTags.GenderType, new IntegerElement((int)GenderType));
            AddMessage(AccountTags.Region, new StringElement(Region));
            // The AccountTags.Hosptial tag is used for both writing and reading, so the two
            // constructors agree.
            AddMessage(AccountTags.Hosptial, new StringElement(Hospital));
            AddMessage(AccountTags.Department, new StringElement(Department));
        }
        public UserMessage(Message message) : base(message)
        {
            UserId = GetElement<StringElement>(AccountTags.UserId).Value;
            NickName = GetElement<StringElement>(AccountTags.NickName).Value;
            GenderType = (GenderType)GetElement<IntegerElement>(AccountTags.GenderType).Value;
            Region = GetElement<StringElement>(AccountTags.Region).Value;
            Hospital = GetElement<StringElement>(AccountTags.Hosptial).Value;
            Department = GetElement<StringElement>(AccountTags.Department).Value;

        }

        public static UserMessage Convert(Message message)
        {
            if (message.Tag != AccountTags.UserInfo)
            {
                return null;
            }

            return new UserMessage(message);
        }
    }
}
