/*
 * Carries an admin's request for the users of one feature. The public constructor writes the admin
 * id and the feature, as an integer, under their tags. The private constructor reads both back
 * from a received message and is reached only through Convert.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindFeatureUsersRequest : DictionaryMessage
    {
        public string AdminId { get; }
        public FeatureSource Feature { get; }
        public FindFeatureUsersRequest(string adminId, FeatureSource feature)
            : base(AdminTags.FindFeatureUsersRequest)
        {
            AdminId = adminId;
            AddMessage(AdminTags.AdminId, new StringElement(adminId));
            Feature = feature;
            // The enum goes on the wire as its underlying integer, because the dictionary holds
            // integer elements, not enum values.
            AddMessage(AdminTags.FeatureSource, new IntegerElement((int)feature));
        }
        FindFeatureUsersRequest(Message message)
            : base(message)
        {
            AdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
            // A plain cast, so an integer with no matching FeatureSource member, such as 99, still
            // converts without error to (FeatureSource)99.
            Feature = (FeatureSource)GetElement<IntegerElement>(AdminTags.FeatureSource).Value;
        }
        public static FindFeatureUsersRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindFeatureUsersRequest) return null;
            return new FindFeatureUsersRequest(message);
        }
    }
}
