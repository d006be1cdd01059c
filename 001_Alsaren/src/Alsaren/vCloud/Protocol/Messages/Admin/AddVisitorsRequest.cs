/*
 * Carries a request to create visitor accounts as a tagged message that can be built from values
 * or decoded from a received one. The public constructor keeps seven values as read-only
 * properties and also writes each into the base dictionary under its own AdminTags key. The
 * private constructor does the reverse and reads each key back from a received Message. Convert is
 * the only way to reach the private constructor, and it returns null unless the message's tag is
 * AddVisitorsRequest.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Admin;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class AddVisitorsRequest : DictionaryMessage
    {
        public string VisitorName { get; }
        public int TotalCount { get; }
        public string Password { get; }
        public int UserPermission { get; }
        public string AdminId { get; }
        public int UserType { get; }
        public int FriendCount { get; }

        /// <summary>
        /// Each argument is stored on a property and added to the dictionary, so the object reads
        /// the same whether it was built locally or decoded.
        /// </summary>
        public AddVisitorsRequest(string name, int count, string password, int permission, string adminId,
            int type, int friendCount)
            : base(AdminTags.AddVisitorsRequest)
        {
            VisitorName = name;
            TotalCount = count;
            Password = password;
            UserPermission = permission;
            AdminId = adminId;
            UserType = type;
            FriendCount = friendCount;
			
            AddMessage(AdminTags.VistorName, new StringElement(VisitorName));
            AddMessage(AdminTags.TotalCount, new IntegerElement(TotalCount));
            AddMessage(AdminTags.Password, new StringElement(Password));
            AddMessage(AdminTags.UserPermission, new IntegerElement(UserPermission));
            AddMessage(AdminTags.AdminId, new StringElement(AdminId));
            AddMessage(AdminTags.UserType, new IntegerElement(UserType));
            AddMessage(AdminTags.FriendCount, new IntegerElement(FriendCount));
        }


        /// <summary>
        /// Reads back the keys the public constructor writes, using the same element types; a key
        /// written as an IntegerElement must be read as one.
        /// </summary>
        private AddVisitorsRequest(Message message)
            : base(message)
        {
            VisitorName = GetElement<StringElement>(AdminTags.VistorName).Value;
            TotalCount = GetElement<IntegerElement>(AdminTags.TotalCount).Value;
            Password = GetElement<StringElement>(AdminTags.Password).Value;
            UserPermission = GetElement<IntegerElement>(AdminTags.UserPermission).Value;
            AdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
            UserType = GetElement<IntegerElement>(AdminTags.UserType).Value;
            FriendCount = GetElement<IntegerElement>(AdminTags.FriendCount).Value;
        }

        /// <summary>
        /// Declared new to hide the inherited static Convert so that callers get the typed result;
        /// a wrong tag gives null before any decoding is tried.
        /// </summary>
        public static new AddVisitorsRequest Convert(Message message)
        {
            if (message.Tag == AdminTags.AddVisitorsRequest)
            {
                return new AddVisitorsRequest(message);
            }

            return null;
        }
    }
}
