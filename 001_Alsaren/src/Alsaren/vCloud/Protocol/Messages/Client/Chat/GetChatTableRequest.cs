/*
 * Asks for one chat table's details by id, and the id travels under the TableId tag. Convert
 * accepts only messages tagged GetChatTable and returns null otherwise; the private constructor
 * then reads the id back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    internal class GetChatTableRequest : DictionaryMessage
    {
        public string TableId { get; }

        public GetChatTableRequest(string tableId)
            : base(ChatTags.GetChatTable)
        {
            TableId = tableId;
            AddMessage(ChatTags.TableId, new StringElement(tableId));
        }

        private GetChatTableRequest(Message message) : base(message)
        {
            TableId = GetElement<StringElement>(ChatTags.TableId).Value;
        }

        public static GetChatTableRequest Convert(Message message)
        {
            if (message.Tag != ChatTags.GetChatTable)
            {
                return null;
            }

            return new GetChatTableRequest(message);
        }
    }
}
