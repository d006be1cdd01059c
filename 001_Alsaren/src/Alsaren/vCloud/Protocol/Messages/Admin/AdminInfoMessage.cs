/*
 * Wraps an administrator's profile as a message tagged AdminInfo: id, creation time, type and
 * personal fields. Building one from values stores each value on a property and writes it to the
 * base dictionary. Decoding reads the same keys back in the private constructor, which Convert
 * reaches only after checking the tag. The AdminType enum travels as an IntegerElement and the
 * time as a DateTimeElement.
 */
using System;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Admin;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class AdminInfoMessage : DictionaryMessage
    {
        public string Id { get; }
        public DateTime CreateTime { get; }
        public AdminType Type { get; }
        public string Name { get; }
        public string Password { get; }
        public string LastName { get; }
        public string FirstName { get; }
        public string Phone { get; }
        public string Email { get; }

        public AdminInfoMessage(AdminType type, string name, string password, string lastName,
            string firstName, string phone, string email, string id, DateTime createTime)
            : base(AdminTags.AdminInfo)
        {
            Id = id;
            CreateTime = createTime;
            AddMessage(AdminTags.ID, new StringElement(id));
            AddMessage(AdminTags.CreateTime, new DateTimeElement(createTime));
            Type = type;
            // The enum is sent as its underlying int, so renumbering AdminType members changes
            // what both sides mean by a value already stored or in flight.
            AddMessage(AdminTags.AdminType, new IntegerElement((int)type));
            Name = name;
            Password = password;
            LastName = lastName;
            FirstName = firstName;
            Phone = phone;
            Email = email;
            AddMessage(AdminTags.Name, new StringElement(name));
            AddMessage(AdminTags.Password, new StringElement(password));
            AddMessage(AdminTags.LastName, new StringElement(lastName));
            AddMessage(AdminTags.FirstName, new StringElement(firstName));
            AddMessage(AdminTags.Phone, new StringElement(phone));
            AddMessage(AdminTags.Email, new StringElement(email));
        }

        private AdminInfoMessage(Message message)
            : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            CreateTime = GetElement<DateTimeElement>(AdminTags.CreateTime).Value;
            // The int is cast straight back to AdminType. C# allows a value with no named member,
            // so an unknown number comes through as that number and does not fail.
            Type = (AdminType)GetElement<IntegerElement>(AdminTags.AdminType).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            Password = GetElement<StringElement>(AdminTags.Password).Value;
            LastName = GetElement<StringElement>(AdminTags.LastName).Value;
            FirstName = GetElement<StringElement>(AdminTags.FirstName).Value;
            Phone = GetElement<StringElement>(AdminTags.Phone).Value;
            Email = GetElement<StringElement>(AdminTags.Email).Value;
        }

        /// <summary>
        /// Returns null for any other tag before the private constructor runs.
        /// </summary>
        public static new AdminInfoMessage Convert(Message message)
        {
            if (message.Tag != AdminTags.AdminInfo) return null;
            return new AdminInfoMessage(message);
        }
    }
}
