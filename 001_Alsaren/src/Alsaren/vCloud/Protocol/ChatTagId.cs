/*
 * Numbers the chat members from 140001 to 140051 with no gaps or repeats, in declaration order.
 * Messages, members, tables and their requests and notifications come first, and the groups after
 * each blank line continue the same count.
 */
namespace Alsaren.vCloud.Protocol
{
    internal enum ChatTagId
    {
        ReceiveMessageNotification = 140001,
        SendMessage = 140002,
        SendMessageResult = 140003,
        TableId = 140004,
        TableName = 140005,
        MessageId = 140006,
        SenderId = 140007,
        ReceiverId = 140008,
        MessageTime = 140009,
        MessageContent = 140010,
        ChatMemberIds = 140011,
        ChatMembers = 140012,
        ChatMember = 140013,
        ChatMemberId = 140014,
        ChatMemberName = 140015,
        TableCreatorId = 140016,
        TableMasterId = 140017,
        CreateChatTable = 140018,
        CreateChatTableResult = 140019,
        GetChatTable = 140020,
        GetChatTableResult = 140021,
        GetChatTableMembers = 140022,
        GetChatTableMembersResult = 140023,
        JoinChatTableNotification = 140024,
        AddTableMemberNotification = 140025,
        RemoveTableMemberNotification = 140026,

        /// <summary>
        /// The failed-message members, 140027 to 140030, follow RemoveTableMemberNotification
        /// directly despite the blank line.
        /// </summary>
        LoadFailedMessages = 140027,
        FailedMessage = 140028,
        FailedMessages = 140029,
        LoadFailedMessagesResult = 140030,

        /// <summary>
        /// GetStorageServer, GetStorageServerResult and StorageServerUrl are 140031 to 140033 here,
        /// but 130308 to 130310 in AdminTagId.
        /// </summary>
        GetStorageServer = 140031,
        GetStorageServerResult = 140032,
        StorageServerUrl = 140033,
        ChatTableNameChangedNotification = 140034,
        ChatTableId = 140035,
        ChatTableName = 140036,

        ClearFailedMessagesRequest = 140037,
        MessageIds = 140038,
        ValidationChatTables = 140039,
        ValidationChatTablesResult = 140040,
        IsGroup = 140041,

        UsersIsNotFriendsResult = 140042,

        ChatMemberNickName = 140043,

        SessionSource = 140044,

        /// <summary>
        /// SmallAvatar is 140045 here and 130288 in AdminTagId. The table members that follow end
        /// at ChatTables, 140051.
        /// </summary>
        SmallAvatar = 140045,
        IsCourse = 140046,
        ChatTableIds = 140047,
        GetChatTableByIdsRequest = 140048,
        GetChatTableByIdsResult = 140049,

        ChatTableMessage = 140050,
        ChatTables = 140051
    }
}
