/*
 * Asks to replace the administrators who own one item, sent under the
 * ChangeDiagnosisItemOwnersRequest tag. The item id is written under ID and the owner admin ids as
 * a ListElement of AdminId-tagged entries under AdminIds, and the message constructor reads them
 * back in the same shape.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Admin;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class ChangeItemOwnersRequest : DictionaryMessage
    {
        public string Id { get; }
        public IReadOnlyList<string> AdminIds { get; }
        /// <summary>
        /// The first parameter is stored as Id under the ID key. The owner list comes from
        /// adminIds, which is enumerated twice, once for the copy and once for the loop.
        /// </summary>
        public ChangeItemOwnersRequest(string adminId, IEnumerable<string> adminIds) : base(AdminTags.ChangeDiagnosisItemOwnersRequest)
        {
            Id = adminId;
            AddMessage(AdminTags.ID, new StringElement(adminId));
            AdminIds = new List<string>(adminIds);
            ListElement adminIdsElement = new ListElement();
            foreach (var id in adminIds)
            {
                adminIdsElement.AddMessage(AdminTags.AdminId, new StringElement(id));
            }
            AddMessage(AdminTags.AdminIds, adminIdsElement);
        }
        public ChangeItemOwnersRequest(Message message)
            : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            AdminIds = new List<string>(GetElement<ListElement>(AdminTags.AdminIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        /// <summary>
        /// Returns null for any tag other than ChangeDiagnosisItemOwnersRequest.
        /// </summary>
        public static new ChangeItemOwnersRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.ChangeDiagnosisItemOwnersRequest) return null;
            return new ChangeItemOwnersRequest(message);
        }
    }
}
