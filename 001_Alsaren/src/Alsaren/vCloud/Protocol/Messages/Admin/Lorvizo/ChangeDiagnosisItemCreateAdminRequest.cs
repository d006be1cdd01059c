/*
 * Requests a change of the creating admin for a diagnosis item. The public constructor writes the
 * adminId argument under AdminTags.ID and the new admin under AdminTags.AdminId. On a matching
 * tag, Convert reads both back into Id and NewAdmin.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    internal class ChangeDiagnosisItemCreateAdminRequest : DictionaryMessage
    {

        public string Id { get; }

        public string NewAdmin { get; }

        public ChangeDiagnosisItemCreateAdminRequest(string adminId, string newAdmin)
            : base(AdminTags.ChangeDiagnosisItemCreateAdmin)
        {
            Id = adminId;
            AddMessage(AdminTags.ID, new StringElement(adminId));

            NewAdmin = newAdmin;
            AddMessage(AdminTags.AdminId, new StringElement(newAdmin));
        }

        private ChangeDiagnosisItemCreateAdminRequest(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            NewAdmin = GetElement<StringElement>(AdminTags.AdminId).Value;
        }

        public static ChangeDiagnosisItemCreateAdminRequest Convert(Message message)
        {
            // Any other tag gives null, not an exception.
            return message.Tag != AdminTags.ChangeDiagnosisItemCreateAdmin ? null : new ChangeDiagnosisItemCreateAdminRequest(message);
        }
    }
}
