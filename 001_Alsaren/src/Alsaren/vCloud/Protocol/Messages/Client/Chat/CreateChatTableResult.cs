/*
 * Carries the outcome of creating a chat table: the table's id, its name and whether it is a
 * group. The public constructor stores the three values and adds each as a tagged element for
 * sending. Convert checks the tag of a received Message and hands it to the private constructor,
 * which reads the same three elements back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    internal class CreateChatTableResult : DictionaryMessage
    {
        public string TableId { get; }
        public string TableName { get; }
        public bool IsGroup { get; }

        public CreateChatTableResult(string tableId, string tableName, bool isGroup)
            : base(ChatTags.CreateChatTableResult)
        {
            TableId = tableId;
            TableName = tableName;
            IsGroup = isGroup;
            AddMessage(ChatTags.TableId, new StringElement(tableId));
            AddMessage(ChatTags.TableName, new StringElement(tableName));
            AddMessage(ChatTags.IsGroup, new BoolElement(IsGroup));
        }

        private CreateChatTableResult(Message message)
            : base(message)
        {
            TableName = GetElement<StringElement>(ChatTags.TableName).Value;
            TableId = GetElement<StringElement>(ChatTags.TableId).Value;
            IsGroup = GetElement<BoolElement>(ChatTags.IsGroup).Value;
        }

        /// <summary>
        /// Returns null rather than throwing when the tag is not CreateChatTableResult, so callers
        /// must check for null.
        /// </summary>
        public static CreateChatTableResult Convert(Message message)
        {
            if (message.Tag != ChatTags.CreateChatTableResult)
            {
                return null;
            }

            return new CreateChatTableResult(message);
        }
    }
}
