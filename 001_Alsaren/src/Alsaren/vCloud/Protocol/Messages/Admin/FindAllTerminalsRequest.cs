/*
 * Sends one admin id under the AdminId key of a FindAllTerminalsRequest message and recovers it on
 * the receiving side. The public constructor sets the property and the payload from the same
 * argument; the private one reads the property back from the payload.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindAllTerminalsRequest : DictionaryMessage
    {
        #region Public Properties

        public string AdminId { get; }

        #endregion

        #region Constructors

        public FindAllTerminalsRequest(string adminId) : base(AdminTags.FindAllTerminalsRequest)
        {
            AdminId = adminId;
            AddMessage(AdminTags.AdminId, new StringElement(adminId));
        }

        #endregion

        #region Private Constructors


        private FindAllTerminalsRequest(Message message) : base(message)
        {
            AdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
        }

        #endregion

        #region Public Methods

        public static FindAllTerminalsRequest Convert(Message message)
        {
            // Returns null unless the tag matches, so the caller can test a message against
            // several types in turn.
            if (message.Tag != AdminTags.FindAllTerminalsRequest) return null;
            return new FindAllTerminalsRequest(message);
        }

        #endregion
    }
}
