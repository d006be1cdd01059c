/*
 * Builds and parses the admin request that creates a diagnosis item with a name, a description and
 * the id of the creating admin. Convert checks the NewDiagnosisItem tag and the protected
 * constructor reads the three string elements back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class NewDiagnosisItemRequest : DictionaryMessage
    {
        public string Name { get; private set; }

        public string Description { get; private set; }

        public string CreateAdminId { get; private set; }

        public NewDiagnosisItemRequest(string name, string description, string adminId)
            : base(AdminTags.NewDiagnosisItem)
        {
            Name = name;
            AddMessage(AdminTags.Name, new StringElement(name));

            Description = description;
            AddMessage(AdminTags.ApplyDescription, new StringElement(description));

            CreateAdminId = adminId;
            // The creator id is written under the AdminId tag and read back into CreateAdminId.
            AddMessage(AdminTags.AdminId, new StringElement(adminId));
        }

        protected NewDiagnosisItemRequest(Message message) : base(message)
        {
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
            CreateAdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
        }

        public static NewDiagnosisItemRequest Convert(Message message)
        {
            if (message.Tag == AdminTags.NewDiagnosisItem)
            {
                return new NewDiagnosisItemRequest(message);
            }
            return null;
        }
    }
}
