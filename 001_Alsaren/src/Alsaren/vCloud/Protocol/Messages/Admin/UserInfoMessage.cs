/*
 * Carries a user's account details, creator and permission as a message tagged UserInfo. The
 * public constructor assigns every property and writes it as a string, date-time or integer
 * element. Convert checks the tag, and the private constructor reads each element back by the same
 * tag and type, casting the integer permission back to UserPermissions.
 */
using System;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class UserInfoMessage : DictionaryMessage
    {
        public string Id { get; }
        public DateTime CreateTime { get; }
        public string Name { get; }
        public string LastName { get; }
        public string FirstName { get; }
        public string Phone { get; }
        public string Email { get; }
        /// <summary>
        /// Creator is filled from the createAdmin argument and travels under the AccountName tag.
        /// </summary>
        public string Creator { get; }
        public UserPermissions UserPermission { get; }

        /// <summary>
        /// Parameter order differs from property order: the name fields come first and id is sixth.
        /// Seven arguments are strings, so swapping any two of them still compiles.
        /// </summary>
        public UserInfoMessage(string name,string lastName,string firstName,string phone,string email,
            string id, DateTime createTime,string createAdmin,UserPermissions userPermission)
          :base(AdminTags.UserInfo)
        {
            Id = id;
            CreateTime = createTime;
            Name = name;
            LastName = lastName;
            FirstName = firstName;
            Phone = phone;
            Email = email;
            Creator = createAdmin;
            UserPermission = userPermission;
            AddMessage(AdminTags.ID, new StringElement(Id));
            AddMessage(AdminTags.CreateTime, new DateTimeElement(createTime));
            AddMessage(AdminTags.Name, new StringElement(name));
            AddMessage(AdminTags.LastName, new StringElement(lastName));
            AddMessage(AdminTags.FirstName, new StringElement(firstName));
            AddMessage(AdminTags.Phone, new StringElement(phone));
            AddMessage(AdminTags.Email, new StringElement(email));
            AddMessage(AdminTags.AccountName, new StringElement(createAdmin));
            // The permission is sent as its integer value, so a member whose value is 2 travels as
            // IntegerElement 2. The cast on decoding accepts any integer without a range check.
            AddMessage(AdminTags.UserPermission, new IntegerElement((int)userPermission));
        }

        UserInfoMessage(Message message)
            :base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            CreateTime = GetElement<DateTimeElement>(AdminTags.CreateTime).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            LastName = GetElement<StringElement>(AdminTags.LastName).Value;
            FirstName = GetElement<StringElement>(AdminTags.FirstName).Value;
            Phone = GetElement<StringElement>(AdminTags.Phone).Value;
            Email = GetElement<StringElement>(AdminTags.Email).Value;
            Creator = GetElement<StringElement>(AdminTags.AccountName).Value;
            UserPermission = (UserPermissions)GetElement<IntegerElement>(AdminTags.UserPermission).Value;
        }

        public static UserInfoMessage Convert(Message message)
        {
            if(message.Tag!=AdminTags.UserInfo)
            {
                return null;
            }
            return new UserInfoMessage(message);
        }
    }
}
