/*
 * Asks for one diagnosis item by id, storing the id under AdminTags.ID and reading it from there.
 * Convert builds the read-side object only for AdminTags.FindDiagnosisItem and returns null
 * otherwise.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    public class FindDiagnosisItemRequest : DictionaryMessage
    {
        /// <summary>
        /// 诊断项目Id
        /// </summary>
        public string ItemId { get; }

        public FindDiagnosisItemRequest(string id)
            : base(AdminTags.FindDiagnosisItem)
        {
            ItemId = id;
            AddMessage(AdminTags.ID, new StringElement(id));
        }

        /// <summary>
        /// Protected, so subclasses can reuse the read path while other code goes through Convert.
        /// </summary>
        protected FindDiagnosisItemRequest(Message message)
            : base(message)
        {
            ItemId = GetElement<StringElement>(AdminTags.ID).Value;
        }

        public static FindDiagnosisItemRequest Convert(Message message)
        {
            if (message.Tag == AdminTags.FindDiagnosisItem)
            {
                return new FindDiagnosisItemRequest(message);
            }

            return null;
        }
    }
}
