/*
 * Carries a request to change an existing user's details and permission level as a tagged message.
 * The first constructor takes the values, keeps them as properties and adds one element per field
 * under an AdminTags key. The second constructor reads the same keys back from a received Message.
 * Convert checks the tag first and only then parses, so it is the entry point for incoming
 * messages.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class ModifyUserRequest : DictionaryMessage
    {
        public string Id { get; }

        public string Name { get; }

        public string LastName { get; }

        public string FirstName { get; }

        public string Phone { get; }

        public string Email { get; }

        public UserPermissions UserPermission { get; }

        /// <summary>
        /// Properties are set before the elements are added, so at construction each property
        /// matches the value written under its tag.
        /// </summary>
        public ModifyUserRequest(string userId, string name, string firstName, string lastName,
                                 string phone, string email, UserPermissions userPermission)
            : base(AdminTags.ModifyUser)
        {
            Name = name;
            Id = userId;
            LastName = lastName;
            FirstName = firstName;
            Phone = phone;
            Email = email;
            UserPermission = userPermission;

            AddMessage(AdminTags.Name, new StringElement(name));
            AddMessage(AdminTags.ID, new StringElement(userId));
            AddMessage(AdminTags.LastName, new StringElement(lastName));
            AddMessage(AdminTags.FirstName, new StringElement(firstName));
            AddMessage(AdminTags.Phone, new StringElement(phone));
            AddMessage(AdminTags.Email, new StringElement(email));
            // The enum travels as its int value and is cast back in the Message constructor. C#
            // enum casts do not validate, so a received integer with no matching UserPermissions
            // member still converts without an exception.
            AddMessage(AdminTags.UserPermission, new IntegerElement((int)userPermission));
        }

        public ModifyUserRequest(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            LastName = GetElement<StringElement>(AdminTags.LastName).Value;
            FirstName = GetElement<StringElement>(AdminTags.FirstName).Value;
            Phone = GetElement<StringElement>(AdminTags.Phone).Value;
            Email = GetElement<StringElement>(AdminTags.Email).Value;
            UserPermission = (UserPermissions)GetElement<IntegerElement>(AdminTags.UserPermission).Value;
        }

        public static ModifyUserRequest Convert(Message message)
        {
            // Any other tag yields null rather than an exception, so the caller must check the
            // result before using it.
            if (message.Tag != AdminTags.ModifyUser) return null;

            return new ModifyUserRequest(message);
        }
    }
}
