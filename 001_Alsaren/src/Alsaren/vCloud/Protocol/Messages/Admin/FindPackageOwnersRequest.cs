/*
 * Asks for the owners of a diagnosis package. The id is kept in PackageId and written as a string
 * under AdminTags.DiagnosisPackageId. The private message constructor reads it back, and Convert
 * reaches it only when the tag is FindDiagnosisPackageOwnersRequest, returning null otherwise.
 */
namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    using IUS.Common.Transfer;

    class FindPackageOwnersRequest : DictionaryMessage
    {
        public string PackageId { get; }
        public FindPackageOwnersRequest(string diagnosisPackageId)
            : base(AdminTags.FindDiagnosisPackageOwnersRequest)
        {
            PackageId = diagnosisPackageId;
            AddMessage(AdminTags.DiagnosisPackageId, new StringElement(diagnosisPackageId));
        }

        private FindPackageOwnersRequest(Message message)
            : base(message)
        {
            PackageId = GetElement<StringElement>(AdminTags.DiagnosisPackageId).Value;
        }

        public static FindPackageOwnersRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindDiagnosisPackageOwnersRequest) return null;
            return new FindPackageOwnersRequest(message);
        }
    }


}
