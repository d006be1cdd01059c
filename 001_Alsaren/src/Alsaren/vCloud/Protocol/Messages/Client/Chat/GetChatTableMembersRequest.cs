/*
 * Requests the member list of one chat table. The table id is written under the TableId tag on
 * send and read back after Convert checks for the GetChatTableMembers tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    internal class GetChatTableMembersRequest : DictionaryMessage
    {
        public string TableId { get; }

        public GetChatTableMembersRequest(string tableId)
            : base(ChatTags.GetChatTableMembers)
        {
            TableId = tableId;
            AddMessage(ChatTags.TableId, new StringElement(tableId));
        }

        private GetChatTableMembersRequest(Message message) : base(message)
        {
            TableId = GetElement<StringElement>(ChatTags.TableId).Value;
        }

        /// <summary>
        /// Returns null for any other tag.
        /// </summary>
        public static GetChatTableMembersRequest Convert(Message message)
        {
            if (message.Tag != ChatTags.GetChatTableMembers)
            {
                return null;
            }

            return new GetChatTableMembersRequest(message);
        }
    }
}
