/*
 * Builds and parses a request to create a user account. It holds credentials, contact fields, the
 * creating admin's id, a numeric user type and permission, and a list of application ids. The
 * sending constructor sets the properties and writes each scalar under its own tag. It then nests
 * the application ids in a ListElement, keying each entry with AdminTags.ApplicationId. The
 * private Message constructor, reached only through Convert, reads the scalars back and rebuilds
 * ApplicationIds from the list's elements.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class NewUserRequest : DictionaryMessage
    {
        public string Name { get; }

        public string Password { get; }
        
        public string LastName { get; }

        public string FirstName { get; }

        public string Phone { get; }

        public string Email { get; }

        public string CreateAdminId { get; }

        /// <summary>
        /// UserType and UserPermission are plain ints here, while ModifyUserRequest exposes the
        /// permission as UserPermissions. Neither side checks the range.
        /// </summary>
        public int UserType { get; }

        public int UserPermission { get; }

        public IReadOnlyList<string> ApplicationIds { get;  }

        public NewUserRequest(string name, string password, string firstName, string lastName,
                              string phone, string email, string adminId,
                              IReadOnlyList<string> applicationIds,
                              int userType, int userPermission)
            : base(AdminTags.NewUser)
        {
            Name = name;
            Password = password;
            CreateAdminId = adminId;
            LastName = lastName;
            FirstName = firstName;
            Phone = phone;
            Email = email;
            UserType = userType;
            UserPermission = userPermission;

            AddMessage(AdminTags.Name, new StringElement(name));
            AddMessage(AdminTags.Password, new StringElement(password));
            AddMessage(AdminTags.LastName, new StringElement(lastName));
            AddMessage(AdminTags.FirstName, new StringElement(firstName));
            AddMessage(AdminTags.Phone, new StringElement(phone));
            AddMessage(AdminTags.Email, new StringElement(email));
            AddMessage(AdminTags.AdminId, new StringElement(adminId));
            AddMessage(AdminTags.UserType, new IntegerElement(userType));
            AddMessage(AdminTags.UserPermission, new IntegerElement(userPermission));

            // ApplicationIds keeps the caller's list reference, whereas the parsing side builds a
            // new List. applicationIds must be non-null because the foreach below enumerates it.
            ApplicationIds = applicationIds;
            ListElement appListElement = new ListElement();
            foreach (var appId in ApplicationIds)
            {
                // For an empty applicationIds the loop adds nothing, but the empty ListElement is
                // still added under AdminTags.ApplicationIds, so the tag is present for the
                // parser.
                appListElement.AddMessage(AdminTags.ApplicationId, new StringElement(appId));
            }
            AddMessage(AdminTags.ApplicationIds, appListElement);
        }

        private NewUserRequest(Message message) : base(message)
        {
            CreateAdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            Password = GetElement<StringElement>(AdminTags.Password).Value;
            LastName = GetElement<StringElement>(AdminTags.LastName).Value;
            FirstName = GetElement<StringElement>(AdminTags.FirstName).Value;
            Phone = GetElement<StringElement>(AdminTags.Phone).Value;
            Email = GetElement<StringElement>(AdminTags.Email).Value;
            UserType = GetElement<IntegerElement>(AdminTags.UserType).Value;
            UserPermission = GetElement<IntegerElement>(AdminTags.UserPermission).Value;
            // Each entry's Element is cast to StringElement. Two entries "x" and "y" give a
            // two-item ApplicationIds, and an entry of another element type raises
            // InvalidCastException.
            ApplicationIds = new List<string>(GetElement<ListElement>(AdminTags.ApplicationIds).Value.Select(x => ((StringElement) x.Element).Value).ToArray());
        }

        public static NewUserRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.NewUser) return null;

            return new NewUserRequest(message);
        }
    }
}
