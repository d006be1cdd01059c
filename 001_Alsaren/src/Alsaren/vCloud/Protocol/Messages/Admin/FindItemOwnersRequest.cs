/*
 * Builds and parses a request naming one item by id. The message tag is
 * FindDiagnosisItemOwnersRequest and the id sits under DiagnosisItemId, on both the writing and
 * reading sides.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindItemOwnersRequest : DictionaryMessage
    {
        public string ItemId { get; }
        public FindItemOwnersRequest(string itemId)
            : base(AdminTags.FindDiagnosisItemOwnersRequest)
        {
            ItemId = itemId;
            AddMessage(AdminTags.DiagnosisItemId, new StringElement(itemId));
        }
        FindItemOwnersRequest(Message message)
            : base(message)
        {
            ItemId = GetElement<StringElement>(AdminTags.DiagnosisItemId).Value;
        }
        public static FindItemOwnersRequest Convert(Message message)
        {
            // A message with another tag gives null, not an error.
            if (message.Tag != AdminTags.FindDiagnosisItemOwnersRequest) return null;
            return new FindItemOwnersRequest(message);
        }
    }
}
