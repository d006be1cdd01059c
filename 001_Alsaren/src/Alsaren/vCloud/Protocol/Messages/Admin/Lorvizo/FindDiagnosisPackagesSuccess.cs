/*
 * Holds one page of diagnosis packages plus a total count as a success reply. When sending, an
 * empty ListElement is registered under AdminTags.DiagnosisPackages and Add appends packages to
 * it. When reading, both the list and the count come from the received message, and Convert allows
 * that only for AdminTags.FindDiagnosisPackagesSuccess.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    internal class FindDiagnosisPackagesSuccess : DictionaryMessage
    {
        private readonly ListElement _diagnosisPackages;

        public int TotalCount { get; }

        /// <summary>
        /// Each read runs DiagnosisPackageMessage.Convert over the stored entries into a new list.
        /// That Convert returns null for any tag but AdminTags.DiagnosisPackage, so such an entry
        /// shows up as a null element instead of being dropped.
        /// </summary>
        public IReadOnlyList<DiagnosisPackageMessage> DiagnosisPackages => new List<DiagnosisPackageMessage>(_diagnosisPackages.Value.Select(DiagnosisPackageMessage.Convert));

        public FindDiagnosisPackagesSuccess(int totalCount)
            : base(AdminTags.FindDiagnosisPackagesSuccess)
        {
            TotalCount = totalCount;
            AddMessage(AdminTags.TotalCount, new IntegerElement(totalCount));
            _diagnosisPackages = new ListElement();
            AddMessage(AdminTags.DiagnosisPackages, _diagnosisPackages);
        }

        private FindDiagnosisPackagesSuccess(Message message)
            : base(message)
        {
            _diagnosisPackages = GetElement<ListElement>(AdminTags.DiagnosisPackages);
            TotalCount = GetElement<IntegerElement>(AdminTags.TotalCount).Value;
        }

        public void Add(DiagnosisPackageMessage message)
        {
            _diagnosisPackages.AddMessage(message);
        }

        public static FindDiagnosisPackagesSuccess Convert(Message message)
        {
            if (message.Tag == AdminTags.FindDiagnosisPackagesSuccess)
            {
                return new FindDiagnosisPackagesSuccess(message);
            }

            return null;
        }
    }
}
