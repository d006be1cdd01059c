/*
 * Wraps one DiagnosisItemMessage as the successful reply to a single-item lookup. It nests the
 * item when sending and unwraps it with DiagnosisItemMessage.Convert when reading.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    internal class FindDiagnosisItemSuccess : DictionaryMessage
    {
        public DiagnosisItemMessage DiagnosisItem { get; private set; }

        public FindDiagnosisItemSuccess(DiagnosisItemMessage package)
            : base(AdminTags.FindDiagnosisItemSuccess)
        {
            DiagnosisItem = package;
            // Added through the overload that takes no tag; the reading constructor later fetches
            // it under AdminTags.DiagnosisItem.
            AddMessage(package);
        }

        public FindDiagnosisItemSuccess(Message message)
            : base(message)
        {
            DiagnosisItem = DiagnosisItemMessage.Convert(GetMessage(AdminTags.DiagnosisItem));
        }

        public static FindDiagnosisItemSuccess Convert(Message message)
        {
            if (message.Tag == AdminTags.FindDiagnosisItemSuccess)
            {
                return new FindDiagnosisItemSuccess(message);
            }

            return null;
        }
    }
}
