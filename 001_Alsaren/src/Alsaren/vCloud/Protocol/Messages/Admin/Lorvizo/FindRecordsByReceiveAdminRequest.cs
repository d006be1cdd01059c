/*
 * Asks for the share records between one sharing admin and one receiving admin. The two ids go
 * under AdminTags.ShareAdminId and AdminTags.ReceiveAdminId in a FindRecordsByReceiveAdmin
 * message. Convert reads both ids back from a received message.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class FindRecordsByReceiveAdminRequest : DictionaryMessage
    {
        public string ShareAdminId { get; }
        public string ReceiveAdminId { get; }

        public FindRecordsByReceiveAdminRequest(string shareAdminId, string receiveAdminId) : base(AdminTags.FindRecordsByReceiveAdmin)
        {
            ShareAdminId = shareAdminId;
            // Each id is kept as a property and as an element; the decoding constructor reads them
            // under the same two tags.
            AddMessage(AdminTags.ShareAdminId, new StringElement(shareAdminId));

            ReceiveAdminId = receiveAdminId;
            AddMessage(AdminTags.ReceiveAdminId, new StringElement(receiveAdminId));
        }

        /// <summary>
        /// Protected, so subclasses can decode through it; outside callers go through Convert,
        /// which checks the tag first.
        /// </summary>
        protected FindRecordsByReceiveAdminRequest(Message message) : base(message)
        {
            ShareAdminId = GetElement<StringElement>(AdminTags.ShareAdminId).Value;
            ReceiveAdminId = GetElement<StringElement>(AdminTags.ReceiveAdminId).Value;
        }
        
        public new static FindRecordsByReceiveAdminRequest Convert(Message message)
        {
            // Any other tag gives null.
            if (message.Tag == AdminTags.FindRecordsByReceiveAdmin)
                return new FindRecordsByReceiveAdminRequest(message);
            return null;
        }
    }
}
