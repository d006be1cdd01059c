/*
 * Wraps one DiagnosisPackageMessage as the reply to a single-package lookup, nesting it when
 * sending and unwrapping it when reading.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    internal class FindDiagnosisPackageSuccess : DictionaryMessage
    {
        public DiagnosisPackageMessage DiagnosisPackage { get; private set; }

        public FindDiagnosisPackageSuccess(DiagnosisPackageMessage package)
            : base(AdminTags.FindDiagnosisPackage)
        {
            DiagnosisPackage = package;
            AddMessage(package);
        }

        public FindDiagnosisPackageSuccess(Message message)
            : base(message)
        {
            // DiagnosisPackageMessage.Convert returns null when the nested message is not tagged
            // AdminTags.DiagnosisPackage, so DiagnosisPackage can end up null here.
            DiagnosisPackage = DiagnosisPackageMessage.Convert(GetMessage(AdminTags.DiagnosisPackage));
        }

        public static FindDiagnosisPackageSuccess Convert(Message message)
        {
            if (message.Tag == AdminTags.FindDiagnosisPackage)
            {
                return new FindDiagnosisPackageSuccess(message);
            }

            return null;
        }
    }
}
