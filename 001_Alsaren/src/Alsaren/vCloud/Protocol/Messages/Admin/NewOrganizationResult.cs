/*
 * Marks an organization-creation reply by its tag alone. Neither constructor adds any elements,
 * and Convert recognizes the message purely by AdminTags.NewOrganizationResult, returning null for
 * any other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class NewOrganizationResult : DictionaryMessage
    {
        public NewOrganizationResult()
            : base(AdminTags.NewOrganizationResult)
        {
        }

        public NewOrganizationResult(Message message) : base(message)
        {
        }
        
        public static NewOrganizationResult Convert(Message message)
        {
            if (message.Tag != AdminTags.NewOrganizationResult) return null;
            return new NewOrganizationResult(message);
        }
    }
}
