/*
 * Asks for one diagnosis package by id, writing the id under AdminTags.ID and reading it back from
 * the same tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    public class FindDiagnosisPackageRequest : DictionaryMessage
    {
        /// <summary>
        /// 诊断包Id
        /// </summary>
        public string DiagnosisPackageId { get; }

        public FindDiagnosisPackageRequest(string id)
            : base(AdminTags.FindDiagnosisPackage)
        {
            DiagnosisPackageId = id;
            AddMessage(AdminTags.ID, new StringElement(id));
        }

        protected FindDiagnosisPackageRequest(Message message)
            : base(message)
        {
            DiagnosisPackageId = GetElement<StringElement>(AdminTags.ID).Value;
        }

        /// <summary>
        /// Returns the read-side object only for messages tagged AdminTags.FindDiagnosisPackage;
        /// any other tag gives null rather than an exception.
        /// </summary>
        public static FindDiagnosisPackageRequest Convert(Message message)
        {
            if (message.Tag == AdminTags.FindDiagnosisPackage)
            {
                return new FindDiagnosisPackageRequest(message);
            }

            return null;
        }
    }
}
