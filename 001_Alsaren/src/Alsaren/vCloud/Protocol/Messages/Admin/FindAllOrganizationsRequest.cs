/*
 * Carries one admin id under the ID key of a FindAllOrganizationsRequest message and reads it back
 * on the receiving side. AdminId is set in both constructors, so the property and the payload hold
 * the same value either way.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindAllOrganizationsRequest : DictionaryMessage
    {
        #region Public Properties

        public string AdminId { get; }

        #endregion

        #region Constructors

        public FindAllOrganizationsRequest(string adminId) : base(AdminTags.FindAllOrganizationsRequest)
        {
            AdminId = adminId;
            AddMessage(AdminTags.ID, new StringElement(adminId));
        }

        #endregion

        #region Private Constructors

        private FindAllOrganizationsRequest(Message message) : base(message)
        {
            AdminId = GetElement<StringElement>(AdminTags.ID).Value;
        }
        #endregion

        #region Public Methods

        public static FindAllOrganizationsRequest Convert(Message message)
        {
            // Null tells the caller that the message is some other type; only a matching tag
            // reaches the private constructor.
            if (message.Tag != AdminTags.FindAllOrganizationsRequest) return null;
            return new FindAllOrganizationsRequest(message);
        }

        #endregion

    }
}
