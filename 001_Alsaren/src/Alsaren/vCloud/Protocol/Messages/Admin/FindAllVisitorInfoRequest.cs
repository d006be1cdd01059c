/*
 * Sends one admin id under the AdminId key of a FindAllVisitorInfoRequest message and reads it
 * back on the receiving side. The property is set in both constructors, so it always matches what
 * the payload holds for that key.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindAllVisitorInfoRequest : DictionaryMessage
    {
        #region Public Properties

        public string AdminId { get; }

        #endregion

        #region Constructors

        public FindAllVisitorInfoRequest(string adminId) : base(AdminTags.FindAllVisitorInfoRequest)
        {
            AdminId = adminId;
            AddMessage(AdminTags.AdminId, new StringElement(adminId));
        }

        #endregion

        #region Private Constructors

        private FindAllVisitorInfoRequest(Message message) : base(message)
        {
            AdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
        }

        #endregion

        #region Public Methods 

        public static FindAllVisitorInfoRequest Convert(Message message)
        {
            // Null marks a message of some other type; only a matching tag reaches the private
            // constructor.
            if(message.Tag != AdminTags.FindAllVisitorInfoRequest ) return null;
            return new FindAllVisitorInfoRequest(message);
        }

        #endregion

    }
}
