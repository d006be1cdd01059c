/*
 * Requests a change of the creating admin for a diagnosis package, using the same layout as the
 * diagnosis item request but under its own message tag. Id is kept under AdminTags.ID and NewAdmin
 * under AdminTags.AdminId. Convert parses only messages tagged ChangeDiagnosisPackageCreateAdmin
 * and returns null otherwise.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    internal class ChangeDiagnosisPackageCreateAdminRequest : DictionaryMessage
    {

        public string Id { get; }

        public string NewAdmin { get; }

        public ChangeDiagnosisPackageCreateAdminRequest(string adminId, string newAdmin)
            : base(AdminTags.ChangeDiagnosisPackageCreateAdmin)
        {
            Id = adminId;
            AddMessage(AdminTags.ID, new StringElement(adminId));

            NewAdmin = newAdmin;
            AddMessage(AdminTags.AdminId, new StringElement(newAdmin));
        }

        private ChangeDiagnosisPackageCreateAdminRequest(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            NewAdmin = GetElement<StringElement>(AdminTags.AdminId).Value;
        }

        public static ChangeDiagnosisPackageCreateAdminRequest Convert(Message message)
        {
            return message.Tag != AdminTags.ChangeDiagnosisPackageCreateAdmin ? null : new ChangeDiagnosisPackageCreateAdminRequest(message);
        }
    }
}
