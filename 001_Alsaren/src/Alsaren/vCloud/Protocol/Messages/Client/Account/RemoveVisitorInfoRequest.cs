/*
 * Asks to remove visitor information identified by a single dynamic id, written under
 * AccountTags.DynamicId with the RemoveVisitorInfoRequest tag. The private Message constructor
 * reads that id back and is reached only through Convert, which returns null for any other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Account
{
    internal class RemoveVisitorInfoRequest : DictionaryMessage
    {
        public string DynamicId { get; }

        public RemoveVisitorInfoRequest(string dynamicId)
            : base(AccountTags.RemoveVisitorInfoRequest)
        {
            DynamicId = dynamicId;

            AddMessage(AccountTags.DynamicId, new StringElement(DynamicId));

        }

        RemoveVisitorInfoRequest(Message message)
            : base(message)
        {
            DynamicId = GetElement<StringElement>(AccountTags.DynamicId).Value;
        }

        public static RemoveVisitorInfoRequest Convert(Message message)
        {
            if (message.Tag == AccountTags.RemoveVisitorInfoRequest)
            {
                return new RemoveVisitorInfoRequest(message);
            }

            return null;
        }
    }
} 
