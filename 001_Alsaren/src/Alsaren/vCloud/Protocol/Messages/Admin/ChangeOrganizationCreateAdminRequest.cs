/*
 * Asks to change the administrator recorded as the creator of an organization, sending two strings
 * under the ChangeOrganizationCreateAdmin tag.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Admin;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class ChangeOrganizationCreateAdminRequest : DictionaryMessage
    {
        public string Id { get; }
        public string NewAdmin { get; }
        public ChangeOrganizationCreateAdminRequest(string adminId, string newAdmin) : base(AdminTags.ChangeOrganizationCreateAdmin)
        {
            Id = adminId;
            AddMessage(AdminTags.ID, new StringElement(adminId));
            NewAdmin = newAdmin;
            // The new administrator goes under the AccountName key, and the message constructor
            // reads it from there.
            AddMessage(AdminTags.AccountName, new StringElement(newAdmin));
        }
        public ChangeOrganizationCreateAdminRequest(Message message)
            : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            NewAdmin = GetElement<StringElement>(AdminTags.AccountName).Value;
        }

        public static new ChangeOrganizationCreateAdminRequest Convert(Message message)
        {
            // Any other tag gives null; the public message constructor itself does no such check.
            if (message.Tag != AdminTags.ChangeOrganizationCreateAdmin) return null;
            return new ChangeOrganizationCreateAdminRequest(message);
        }
    }
}
