/*
 * Holds one page of diagnosis items plus a total count as a success reply. The sending side
 * registers an empty ListElement under AdminTags.DiagnosisItems and appends to it through Add. The
 * reading side takes both values from a received message, and Convert reads only
 * AdminTags.FindDiagnosisItemsSuccess.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    internal class FindDiagnosisItemsSuccess : DictionaryMessage
    {
        private readonly ListElement _diagnosisItems;

        public int TotalCount { get; }

        /// <summary>
        /// Every read converts the stored entries again with DiagnosisItemMessage.Convert into a
        /// new list.
        /// </summary>
        public IReadOnlyList<DiagnosisItemMessage> DiagnosisItems => new List<DiagnosisItemMessage>(_diagnosisItems.Value.Select(DiagnosisItemMessage.Convert));

        public FindDiagnosisItemsSuccess(int totalCount)
            : base(AdminTags.FindDiagnosisItemsSuccess)
        {
            TotalCount = totalCount;
            AddMessage(AdminTags.TotalCount, new IntegerElement(totalCount));
            // The list element is registered before any Add call and kept in _diagnosisItems,
            // which is where Add appends each item.
            _diagnosisItems = new ListElement();
            AddMessage(AdminTags.DiagnosisItems, _diagnosisItems);
        }

        public FindDiagnosisItemsSuccess(Message message)
            : base(message)
        {
            _diagnosisItems = GetElement<ListElement>(AdminTags.DiagnosisItems);
            TotalCount = GetElement<IntegerElement>(AdminTags.TotalCount).Value;
        }

        public void Add(DiagnosisItemMessage message)
        {
            _diagnosisItems.AddMessage(message);
        }

        public static FindDiagnosisItemsSuccess Convert(Message message)
        {
            if (message.Tag == AdminTags.FindDiagnosisItemsSuccess)
            {
                return new FindDiagnosisItemsSuccess(message);
            }
            return null;
        }
    }
}
