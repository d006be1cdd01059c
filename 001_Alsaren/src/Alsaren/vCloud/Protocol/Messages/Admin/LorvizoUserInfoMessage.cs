/*
 * Carries a user type and an integer permission as one admin message tagged LorvizoUser. The
 * public constructor writes both values as integer elements under the UserType and UserPermission
 * tags. Convert hands a matching message to the private constructor, which reads those same two
 * tags back.
 */
using System;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class LorvizoUserInfoMessage : DictionaryMessage
    {
        public UserTypes UserType { get; }

        public int UserPermission { get; }

        public LorvizoUserInfoMessage(UserTypes userType, int userPermission)
            : base(AdminTags.LorvizoUser)
        {
            UserType = userType;
            UserPermission = userPermission;
            AddMessage(AdminTags.UserType, new IntegerElement((int)userType));
            AddMessage(AdminTags.UserPermission, new IntegerElement(userPermission));
        }

        LorvizoUserInfoMessage(Message message)
            : base(message)
        {
            // The enum cast does no range check, so any stored integer becomes a UserTypes value,
            // whether or not it names a member.
            UserType = (UserTypes)GetElement<IntegerElement>(AdminTags.UserType).Value;
            UserPermission = GetElement<IntegerElement>(AdminTags.UserPermission).Value;
        }

        public static LorvizoUserInfoMessage Convert(Message message)
        {
            // Only LorvizoUser-tagged messages convert; others give null.
            if (message.Tag != AdminTags.LorvizoUser)
            {
                return null;
            }
            return new LorvizoUserInfoMessage(message);
        }
    }
}
