/*
 * Carries one admin id under the AdminId key of a FindAllUsersRequest message. The public
 * constructor writes the id into both the property and the payload. Convert checks the tag and
 * then reads the id back through the private constructor.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindAllUsersRequest : DictionaryMessage
    {
        #region Public Properties

        public string AdminId { get; }

        #endregion

        #region Constructors

        public FindAllUsersRequest(string adminId) : base(AdminTags.FindAllUsersRequest)
        {
            AdminId = adminId;
            AddMessage(AdminTags.AdminId, new StringElement(adminId));
        }

        #endregion


        #region Private Constructors

        private FindAllUsersRequest(Message message) : base(message)
        {
            AdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
        }

        #endregion

        #region Public Methods

        public static FindAllUsersRequest Convert(Message message)
        {
            // Returns null for any other tag, so a caller can try this type and move on.
            if (message.Tag != AdminTags.FindAllUsersRequest) return null;
            return new FindAllUsersRequest(message);
        }

        #endregion


    }
}
