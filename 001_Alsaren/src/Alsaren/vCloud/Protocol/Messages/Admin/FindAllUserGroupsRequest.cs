/*
 * Sends one admin id under the AdminId key of a FindAllUserGroupsRequest message and reads it back
 * from a received one. In both constructors AdminId ends up equal to the payload value, and
 * Convert checks the tag before wrapping.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindAllUserGroupsRequest : DictionaryMessage
    {
        #region Public Properties

        public string AdminId { get; }

        #endregion

        #region Constructors

        public FindAllUserGroupsRequest(string adminId) : base(AdminTags.FindAllUserGroupsRequest)
        {
            AdminId = adminId;
            AddMessage(AdminTags.AdminId, new StringElement(adminId));
        }

        #endregion

        #region Private Constructors

        public FindAllUserGroupsRequest(Message message) : base(message)
        {
            AdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
        }

        #endregion

        #region Public Methods 

        public static FindAllUserGroupsRequest Convert(Message message)
        {
            // A mismatched tag yields null rather than an exception, so callers must check the
            // result.
            if (message.Tag != AdminTags.FindAllUserGroupsRequest) return null;
            return new FindAllUserGroupsRequest(message);
        }

        #endregion
    }
}
