/*
 * Builds the chat message tags. Each static property holds one MessageTag made by ChatTag from a
 * ChatTagId member and a TransferType. InitializeTags has to run before any property is read,
 * since every property is null until then. It assigns them all and sets a static flag, so repeat
 * calls do nothing. The setters are private, so the objects InitializeTags creates are the ones
 * every caller shares for the life of the process. ChatTag adds no behaviour beyond turning the
 * enum member into the integer id and the name that MessageTag takes.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    /// <summary>
    /// Holds one shared MessageTag per chat field and message; the id comes from ChatTagId.
    /// Every property stays null until InitializeTags runs.
    /// </summary>
    internal class ChatTags
    {
        /// <summary>
        /// True only after the whole of InitializeTags has run. If any constructor throws before
        /// the end, it stays false and the next call starts over from the first tag.
        /// </summary>
        private static bool _initialized = false;

        public static MessageTag ReceiveMessageNotification { get; private set; }
        public static MessageTag SendMessage { get; private set; }
        public static MessageTag SendMessageResult { get; private set; }
        /// <summary>
        /// Field tags such as TableId, SenderId and MessageContent use String, and MessageTime is
        /// the only DateTime tag in this class.
        /// </summary>
        public static MessageTag TableId { get; private set; }
        public static MessageTag TableName { get; private set; }
        public static MessageTag MessageId { get; private set; }
        public static MessageTag SenderId { get; private set; }
        public static MessageTag ReceiverId { get; private set; }
        public static MessageTag MessageTime { get; private set; }
        public static MessageTag MessageContent { get; private set; }
        /// <summary>
        /// ChatMemberIds, ChatMembers, FailedMessages, MessageIds, ChatTableIds and ChatTables are
        /// the List tags. ChatMember and FailedMessage are Dictionary, not List.
        /// </summary>
        public static MessageTag ChatMemberIds { get; private set; }
        public static MessageTag ChatMembers { get; private set; }
        public static MessageTag ChatMember { get; private set; }
        public static MessageTag ChatMemberId { get; private set; }
        public static MessageTag ChatMemberName { get; private set; }
        public static MessageTag TableCreatorId { get; private set; }
        public static MessageTag TableMasterId { get; private set; }
        public static MessageTag CreateChatTable { get; private set; }
        public static MessageTag CreateChatTableResult { get; private set; }
        public static MessageTag GetChatTable { get; private set; }
        public static MessageTag GetChatTableResult { get; private set; }
        public static MessageTag GetChatTableMembers { get; private set; }
        public static MessageTag GetChatTableMembersResult { get; private set; }
        public static MessageTag JoinChatTableNotification { get; private set; }
        public static MessageTag AddedTableMemberNotification { get; private set; }
        public static MessageTag RemovedTableMemberNotification { get; private set; }
        public static MessageTag LoadFailedMessages { get; private set; }
        public static MessageTag FailedMessage { get; private set; }
        public static MessageTag FailedMessages { get; private set; }
        public static MessageTag LoadFailedMessagesResult { get; private set; }
        public static MessageTag GetStorageServer { get; private set; }
        public static MessageTag GetStorageServerResult { get; private set; }
        public static MessageTag StorageServerUrl { get; private set; }
        public static MessageTag ChatTableNameChangedNotification { get; private set; }
        /// <summary>
        /// ChatTableId and ChatTableName are separate objects from TableId and TableName, built
        /// from different ChatTagId members.
        /// </summary>
        public static MessageTag ChatTableId { get; private set; }
        public static MessageTag ChatTableName { get; private set; }
        public static MessageTag ClearFailedMessagesRequest { get; private set; }
        public static MessageTag MessageIds { get; private set; }
        public static MessageTag ValidationChatTables { get; private set; }
        public static MessageTag ValidationChatTablesResult { get; private set; }
        public static MessageTag IsGroup { get; private set; }
        public static MessageTag UsersIsNotFriendsResult { get; private set; }
        public static MessageTag ChatMemberNickName { get; private set; }
        /// <summary>
        /// SessionSource is the only Integer tag and SmallAvatar the only Binary tag in this class.
        /// IsGroup and IsCourse are its Bool tags.
        /// </summary>
        public static MessageTag SessionSource { get; private set; }
        public static MessageTag SmallAvatar { get; private set; }
        public static MessageTag IsCourse { get; private set; }
        public static MessageTag ChatTableIds { get; private set; }
        public static MessageTag GetChatTableByIdsRequest { get; private set; }
        public static MessageTag GetChatTableByIdsResult { get; private set; }
        public static MessageTag ChatTableMessage { get; private set; }
        public static MessageTag ChatTables { get; private set; }

        /// <summary>
        /// Builds each chat tag once and then marks the set as done. Calling it again keeps the
        /// existing instances, so code holding an earlier reference still sees the same object.
        /// </summary>
        internal static void InitializeTags()
        {
            if (!_initialized)
            {
                // For example, ChatTagId.SendMessage with TransferType.Dictionary yields a tag
                // named "SendMessage" whose id is that member's integer value.
                ReceiveMessageNotification = new ChatTag(ChatTagId.ReceiveMessageNotification, TransferType.Dictionary);
                SendMessage = new ChatTag(ChatTagId.SendMessage, TransferType.Dictionary);
                SendMessageResult = new ChatTag(ChatTagId.SendMessageResult, TransferType.Dictionary);
                TableId = new ChatTag(ChatTagId.TableId, TransferType.String);
                TableName = new ChatTag(ChatTagId.TableName, TransferType.String);
                MessageId = new ChatTag(ChatTagId.MessageId, TransferType.String);
                SenderId = new ChatTag(ChatTagId.SenderId, TransferType.String);
                ReceiverId = new ChatTag(ChatTagId.ReceiverId, TransferType.String);
                MessageTime = new ChatTag(ChatTagId.MessageTime, TransferType.DateTime);
                MessageContent = new ChatTag(ChatTagId.MessageContent, TransferType.String);
                ChatMemberIds = new ChatTag(ChatTagId.ChatMemberIds, TransferType.List);
                ChatMembers = new ChatTag(ChatTagId.ChatMembers, TransferType.List);
                ChatMember = new ChatTag(ChatTagId.ChatMember, TransferType.Dictionary);
                ChatMemberId = new ChatTag(ChatTagId.ChatMemberId, TransferType.String);
                ChatMemberName = new ChatTag(ChatTagId.ChatMemberName, TransferType.String);
                TableCreatorId = new ChatTag(ChatTagId.TableCreatorId, TransferType.String);
                TableMasterId = new ChatTag(ChatTagId.TableMasterId, TransferType.String);
                CreateChatTable = new ChatTag(ChatTagId.CreateChatTable, TransferType.Dictionary);
                CreateChatTableResult = new ChatTag(ChatTagId.CreateChatTableResult, TransferType.Dictionary);
                GetChatTable = new ChatTag(ChatTagId.GetChatTable, TransferType.Dictionary);
                GetChatTableResult = new ChatTag(ChatTagId.GetChatTableResult, TransferType.Dictionary);
                GetChatTableMembers = new ChatTag(ChatTagId.GetChatTableMembers, TransferType.Dictionary);
                GetChatTableMembersResult = new ChatTag(ChatTagId.GetChatTableMembersResult, TransferType.Dictionary);
                JoinChatTableNotification = new ChatTag(ChatTagId.JoinChatTableNotification, TransferType.Dictionary);
                // Unlike most lines here, the enum member differs from the property name, so
                // MessageTag receives the name "AddTableMemberNotification" for the
                // AddedTableMemberNotification property.
                AddedTableMemberNotification = new ChatTag(ChatTagId.AddTableMemberNotification, TransferType.Dictionary);
                // The same mismatch applies here: the name passed on is
                // "RemoveTableMemberNotification", not the property name.
                RemovedTableMemberNotification = new ChatTag(ChatTagId.RemoveTableMemberNotification, TransferType.Dictionary);
                LoadFailedMessages = new ChatTag(ChatTagId.LoadFailedMessages, TransferType.Dictionary);
                FailedMessage = new ChatTag(ChatTagId.FailedMessage, TransferType.Dictionary);
                FailedMessages = new ChatTag(ChatTagId.FailedMessages, TransferType.List);
                LoadFailedMessagesResult = new ChatTag(ChatTagId.LoadFailedMessagesResult, TransferType.Dictionary);
                GetStorageServer = new ChatTag(ChatTagId.GetStorageServer, TransferType.Dictionary);
                GetStorageServerResult = new ChatTag(ChatTagId.GetStorageServerResult, TransferType.Dictionary);
                StorageServerUrl = new ChatTag(ChatTagId.StorageServerUrl, TransferType.String);
                ChatTableNameChangedNotification = new ChatTag(ChatTagId.ChatTableNameChangedNotification, TransferType.Dictionary);
                ChatTableId = new ChatTag(ChatTagId.ChatTableId, TransferType.String);
                ChatTableName = new ChatTag(ChatTagId.ChatTableName, TransferType.String);
                ClearFailedMessagesRequest = new ChatTag(ChatTagId.ClearFailedMessagesRequest, TransferType.Dictionary);
                MessageIds = new ChatTag(ChatTagId.MessageIds, TransferType.List);
                ValidationChatTables = new ChatTag(ChatTagId.ValidationChatTables, TransferType.Dictionary);
                ValidationChatTablesResult = new ChatTag(ChatTagId.ValidationChatTablesResult, TransferType.Dictionary);
                IsGroup = new ChatTag(ChatTagId.IsGroup, TransferType.Bool);
                UsersIsNotFriendsResult = new ChatTag(ChatTagId.UsersIsNotFriendsResult, TransferType.Dictionary);
                ChatMemberNickName = new ChatTag(ChatTagId.ChatMemberNickName, TransferType.String);
                SessionSource = new ChatTag(ChatTagId.SessionSource, TransferType.Integer);
                SmallAvatar = new ChatTag(ChatTagId.SmallAvatar, TransferType.Binary);
                IsCourse = new ChatTag(ChatTagId.IsCourse, TransferType.Bool);
                ChatTableIds = new ChatTag(ChatTagId.ChatTableIds, TransferType.List);
                GetChatTableByIdsRequest = new ChatTag(ChatTagId.GetChatTableByIdsRequest, TransferType.Dictionary);
                GetChatTableByIdsResult = new ChatTag(ChatTagId.GetChatTableByIdsResult, TransferType.Dictionary);
                ChatTableMessage = new ChatTag(ChatTagId.ChatTableMessage, TransferType.Dictionary);
                ChatTables = new ChatTag(ChatTagId.ChatTables, TransferType.List);

                // Set only after all assignments, so a true flag means every property above holds
                // a tag.
                _initialized = true;
            }
        }
    }

    /// <summary>
    /// Ties each chat tag's id and name to a single ChatTagId member.
    /// </summary>
    internal class ChatTag : MessageTag
    {
        /// <summary>
        /// Passes the enum's integer value as the id and its ToString() result as the name, with
        /// the transfer type unchanged.
        /// </summary>
        public ChatTag(ChatTagId id, TransferType type) :
            base((int)id, id.ToString(), type)
        {
        }
    }
}
