/*
 * Wraps one AdminShareInfoMessage as the reply to a single-share lookup, nesting it inside the
 * result when sending and unwrapping it again on the read side.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    internal class FindAdminShareResult : DictionaryMessage
    {
        public AdminShareInfoMessage AdminShare { get; }

        public FindAdminShareResult(AdminShareInfoMessage message) : base(AdminTags.FindAdminShareResult)
        {
            AdminShare = message;
            // The nested message is added through the overload that takes no tag, while the
            // reading constructor looks it up under AdminTags.AdminShare.
            AddMessage(message);
        }

        private FindAdminShareResult(Message message) : base(message)
        {
            AdminShare = AdminShareInfoMessage.Convert(GetMessage(AdminTags.AdminShare));
        }

        public static FindAdminShareResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindAdminShareResult)
                return null;

            return new FindAdminShareResult(message);
        }
    }
}
