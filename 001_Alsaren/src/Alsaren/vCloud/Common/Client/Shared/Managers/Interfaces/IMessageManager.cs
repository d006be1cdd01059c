/*
 * Declares the message manager, which loads data both before and after the main page shows. It
 * sends messages and returns a TransferId, and it reads, renames and removes chat tables and their
 * members. Events report sent and pushed messages, created and removed tables, recorded audio and
 * deleted friends. It exposes queues for received full images and file data and a message counter.
 * CurrentTableId and WatchingChatTable are settable state shared with callers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Community;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local.Storage;
using Alsaren.vCloud.Common.Client.Shared.Managers.Network;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// 供UI使用
    /// </summary>
    public interface IMessageManager : IClientManager, ILoadDataAfterShowMainPageManager, ILoadDataBeforeShowMainPageManager
    {
        int DefaultMessageCount { get; }

        event EventHandler<IEnumerable<String>> FriendsDeleted;

        event EventHandler<ChatMessageCollectionChangedArgs> ChatMessageCollectionChanged;

        event EventHandler<MessageData> MessageSended;

        event EventHandler<IEnumerable<LocalChatTable>> ChatTablesCreated;

        event EventHandler<string> ChatTableRemoved;

        event EventHandler<RecordAudioEventArgs> RecordAudioFinished;

        event EventHandler<NotificationMessageData> NotificationMessagePushed;

        ReceiveFullImageQueue ReceiveFullImageQueue { get; }

        ReceiveFileDataQueue ReceiveFileDataQueue { get; }

        MessageCountCenter MessageCountCenter { get; }

        TransferId SendMessage(IMessageContentParameter parameter);

        /// <summary>
        /// deleteTableMemebers defaults to false; pass true to ask for the table's members to be
        /// removed as well.
        /// </summary>
        bool RemoveChatTable(string chatTableId, bool deleteTableMemebers = false);

        LocalTableMember GetTableMember(string chatTableId, string memberId);

        void UpdateAudioMessageStatus(string chatTableId, string messageId, bool hasPlayed);

        MessageInfo GetMessageInfo(string chatTableId);

        //通过chatTable获得此table的消息
        IEnumerable<LocalMessage> GetLastMessages(string chatTableId, DateTime? lastMessageTime = null);

        MessageCategory GetMessageCategory(String content);

        /// <summary>
        /// Takes the same RecordAudioEventArgs that RecordAudioFinished carries.
        /// </summary>
        void OnRecordAudioFinished(RecordAudioEventArgs recordAudioEventArgs);

        Task<LocalChatTable> CreateCourseChatAsync(string chatTableId);

        LocalChatTable CreateGroupChat(GroupDetail groupDetail);

        /// <summary>
        /// Takes a single friend, whereas IMessageCenter's version takes a member list; both return
        /// CreateChatTableOutcome.
        /// </summary>
        Task<CreateChatTableOutcome> CreateOneToOneChatAsync(LocalUserAddress friend);

        IEnumerable<LocalChatTable> GetAllChatTables();

        void ClearAllChatTable();

        IEnumerable<LocalTableMember> GetMemebersById(string localTableId);

        Task SetMessageToReadStatusAsync(String chatTableId);

        /// <summary>
        /// Downloads the video of a message of the table from the chat storage server into the file;
        /// answers whether it was written.
        /// </summary>
        Task<bool> StoreMessageVideoToLocalAsync(string chatTableId, string videoToken, string filePath);

        void UpdateChatTableName(string tableId, string newName);

        void ShareMessage(IShareContext context);

        string CurrentTableId { get; set; }

        LocalChatTable WatchingChatTable { get; set; }

        string GetMessageSummary(string content);
    }
}
