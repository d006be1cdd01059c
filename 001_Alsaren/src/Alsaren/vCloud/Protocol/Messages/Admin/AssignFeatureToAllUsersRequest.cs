/*
 * Asks to assign one feature to every user on behalf of an administrator, carried as two strings
 * in a message tagged AssignFeatureToAllUsersRequest.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Admin;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class AssignFeatureToAllUsersRequest : DictionaryMessage
    {
        public string AdminId;
        public string FeatureId;
        public AssignFeatureToAllUsersRequest(string adminId, string featureId)
            : base(AdminTags.AssignFeatureToAllUsersRequest)
        {
            AdminId = adminId;
            FeatureId = featureId;
            AddMessage(AdminTags.AdminId, new StringElement(adminId));
            // The feature id is stored under the ApplicationId key, and the message constructor
            // reads it from that same key.
            AddMessage(AdminTags.ApplicationId, new StringElement(featureId));
        }
        /// <summary>
        /// This constructor is public and does not check the tag; only Convert does, returning null
        /// on a mismatch.
        /// </summary>
        public AssignFeatureToAllUsersRequest(Message message)
            : base(message)
        {
            AdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
            FeatureId = GetElement<StringElement>(AdminTags.ApplicationId).Value;
        }

        public static new AssignFeatureToAllUsersRequest Convert(Message message)
        {
            if(message.Tag != AdminTags.AssignFeatureToAllUsersRequest)
            {
                return null;
            }
            return new AssignFeatureToAllUsersRequest(message);
        }
    }
}
