/*
 * Sending and receiving meet in the local store. SendMessage stores the message as Sending and
 * queues SendToServer, which uploads any image or audio file, sends the message, stores the final
 * status and raises MessageSended. Pushed messages come in through the message center's
 * ChatMessagesArrived handler, which skips ids already stored, fetches unknown tables, stores each
 * message, moves its table's time and raises ChatMessageCollectionChanged once per batch.
 * MessageCountCenter keeps the unread count per table, and WatchingChatTable decides whether an
 * arriving message counts as unread. The constructor subscribes to the message center's events,
 * and OnDisposeManagedResource unsubscribes from them and disposes the executor and queues.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Utilities;
using Alsaren.IUS.Common.Utilities.Executors;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Exceptions;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local.Storage;
using Alsaren.vCloud.Common.Client.Shared.Managers.Network;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Community
{
    /// <summary>
    /// The chats of the logged-in account: keeps chat tables, their members and messages in the
    /// local store, sends messages through the message center (uploading image and audio files to
    /// the chat storage server first, one message at a time), and stores and announces the
    /// messages and tables the server pushes. Messages of the watched table count as read.
    /// </summary>
    public class MessageManager : ClientManager, IMessageManager
    {
        /// <summary>
        /// GetMessageCategory returns the first entry whose key starts the content, so when one
        /// prefix begins another, the entry enumerated first decides the category.
        /// </summary>
        private static readonly Dictionary<string, MessageCategory> Categories = new Dictionary<string, MessageCategory>
        {
            { MessageContentKey.SystemMessagePrefix, MessageCategory.System },
            { MessageContentKey.TextMessagePrefix, MessageCategory.OtherText },
            { MessageContentKey.AudioMessagePrefix, MessageCategory.OtherAudio },
            { MessageContentKey.ImageMessagePrefix, MessageCategory.OtherImage },
            { MessageContentKey.LiveVideoMessagePrefix, MessageCategory.OtherLive },
            { MessageContentKey.ExamRecordMessagePrefix, MessageCategory.OtherExamRecord },
            { MessageContentKey.SendTextMessagePrefix, MessageCategory.MyText },
            { MessageContentKey.SendAudioMessagePrefix, MessageCategory.MyAudio },
            { MessageContentKey.SendImageMessagePrefix, MessageCategory.MyImage },
            { MessageContentKey.SendLiveVideoMessagePrefix, MessageCategory.MyLive },
            { MessageContentKey.SendExamRecordMessagePrefix, MessageCategory.MyExamRecord },
            { MessageContentKey.SendSelfAudioMessagePrefix, MessageCategory.SelfAudio },
            { MessageContentKey.SendSelfImageMessagePrefix, MessageCategory.SelfImage },
        };

        private readonly IvCloudClientManager _vCloudClientManager;
        private readonly ILocalDataManager _localDataManager;
        private readonly IPlatformManager _platformManager;
        /// <summary>
        /// Each SendMessage queues its SendToServer call here together with its parameter, and
        /// OnDisposeManagedResource disposes the executor.
        /// </summary>
        private readonly SequenceExecutor<IMessageContentParameter> _sendExecutor = new SequenceExecutor<IMessageContentParameter>("SendMessage");

        /// <summary>
        /// This is the page size of GetLastMessages: with 45 stored messages, the first call
        /// returns the newest 20.
        /// </summary>
        public int DefaultMessageCount => 20;

        public event EventHandler<IEnumerable<string>> FriendsDeleted;

        public event EventHandler<ChatMessageCollectionChangedArgs> ChatMessageCollectionChanged;

        public event EventHandler<MessageData> MessageSended;

        public event EventHandler<IEnumerable<LocalChatTable>> ChatTablesCreated;

        public event EventHandler<string> ChatTableRemoved;

        public event EventHandler<RecordAudioEventArgs> RecordAudioFinished;

        public event EventHandler<NotificationMessageData> NotificationMessagePushed;

        public ReceiveFullImageQueue ReceiveFullImageQueue { get; }

        public ReceiveFileDataQueue ReceiveFileDataQueue { get; }

        public MessageCountCenter MessageCountCenter { get; }

        public string CurrentTableId { get; set; }

        /// <summary>
        /// Messages that arrive for this table are stored as read, so they are neither counted nor
        /// announced through NotificationMessagePushed.
        /// </summary>
        public LocalChatTable WatchingChatTable { get; set; }

        /// <summary>
        /// The managers are fetched from AppManager, so they must already be registered there. The
        /// event subscriptions made here are undone in OnDisposeManagedResource.
        /// </summary>
        public MessageManager()
        {
            _vCloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            _localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            ReceiveFullImageQueue = new ReceiveFullImageQueue();
            ReceiveFileDataQueue = new ReceiveFileDataQueue();
            MessageCountCenter = new MessageCountCenter();
            _vCloudClientManager.MessageCenter.ChatMessagesArrived += OnChatMessagesArrived;
            _vCloudClientManager.MessageCenter.ChatTableCreated += OnChatTableCreated;
        }

        protected override void OnDisposeManagedResource()
        {
            // Unsubscribing comes before the disposals, so no arrival handler runs on the disposed
            // queues.
            _vCloudClientManager.MessageCenter.ChatMessagesArrived -= OnChatMessagesArrived;
            _vCloudClientManager.MessageCenter.ChatTableCreated -= OnChatTableCreated;
            _sendExecutor.Dispose();
            ReceiveFullImageQueue.Dispose();
            ReceiveFileDataQueue.Dispose();
        }

        /// <summary>
        /// Counts the unread messages kept in the local store.
        /// </summary>
        public void LoadDataBeforeShowMainPage()
        {
            // Counts from an earlier call are dropped first. Tables with no unread message get no
            // entry: 3 unread in table A and 1 in table B give A:3 and B:1.
            MessageCountCenter.Clear();
            foreach (var table in _localDataManager.GetMany<LocalMessage>(m => !m.HasRead).GroupBy(m => m.TableId))
            {
                MessageCountCenter.SetMessageCount(table.Key, table.Count());
            }
        }

        /// <summary>
        /// Fetches the messages that arrived while this account was offline.
        /// </summary>
        public async Task LoadDataAfterShowMainPageAsync()
        {
            try
            {
                // Any failure is only logged, so the page that called this keeps running.
                await _vCloudClientManager.MessageCenter.LoadFailedMessagesAsync(_platformManager.LoginSource);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"MessageManager LoadDataAfterShowMainPageAsync failed : {e}");
            }
        }

        /// <summary>
        /// The message is stored and shown as Sending at once; a resend (same message id) only
        /// changes its status. MessageSended reports the result under the returned transfer id.
        /// </summary>
        public TransferId SendMessage(IMessageContentParameter parameter)
        {
            // Every call gets a new transfer id, a resend too, so the MessageSended of an earlier
            // attempt can be told apart from this one.
            var transferId = new TransferId(IdHelper.Generate<string>());
            // Whether the parameter's id is already stored decides between a new message and a
            // resend.
            var message = _localDataManager.Get<LocalMessage>(parameter.Id);
            var isNew = message == null;
            if (isNew)
            {
                // The send prefix puts the content in one of the My categories, and HasRead is
                // true, so one's own messages never count as unread.
                message = new LocalMessage
                {
                    Id = parameter.Id,
                    TableId = parameter.ChatTableId,
                    SenderId = _localDataManager.AccountId,
                    Content = parameter.AddSendTextPrefix(),
                    UpdateTime = DateTime.Now,
                    HasRead = true
                };
            }

            // The status and transfer id are stored before the send is queued, so the UI sees
            // Sending before SendToServer writes the result.
            message.Status = MessageStatus.Sending;
            message.TransferId = transferId.Value;
            _localDataManager.Store(message);
            // Only a new message moves the table's time and raises ChatMessageCollectionChanged; a
            // resend shows up only through MessageSended.
            if (isNew)
            {
                UpdateChatTableTime(message.TableId, message.UpdateTime);
                OnChatMessagesAdded(new List<LocalMessage> { message });
            }

            // The lambda captures this LocalMessage, and SendToServer later writes the final
            // status into the same object and stores it.
            _sendExecutor.Add(p => SendToServer(p, message), parameter);
            return transferId;
        }

        public bool RemoveChatTable(string chatTableId, bool deleteTableMemebers = false)
        {
            var chatTable = _localDataManager.Get<LocalChatTable>(chatTableId);
            if (chatTable == null)
            {
                return false;
            }

            // The messages go before the table. The members go only on request, so by default they
            // stay for later use.
            _localDataManager.Delete<LocalMessage>(m => m.TableId == chatTableId);
            if (deleteTableMemebers)
            {
                _localDataManager.Delete<LocalTableMember>(m => m.TableId == chatTableId);
            }
            _localDataManager.Delete(chatTable);
            // The unread count is reset to 0, so no unread badge remains for the removed table.
            MessageCountCenter.SetMessageCount(chatTableId, 0);
            ChatTableRemoved?.Invoke(this, chatTableId);
            return true;
        }

        public LocalTableMember GetTableMember(string chatTableId, string memberId)
        {
            // Unlike GetMemebersById, this does not filter out removed members. It returns null
            // when there is no match.
            return _localDataManager.GetMany<LocalTableMember>(m => m.TableId == chatTableId && m.MemberId == memberId).FirstOrDefault();
        }

        public void UpdateAudioMessageStatus(string chatTableId, string messageId, bool hasPlayed)
        {
            var message = _localDataManager.Get<LocalMessage>(messageId);
            // An unknown id, or a message of another table, is ignored.
            if (message != null && message.TableId == chatTableId)
            {
                message.HasPlayed = hasPlayed;
                _localDataManager.Store(message);
            }
        }

        /// <summary>
        /// The summary of the table's last message and its time; the table's time when it has none.
        /// </summary>
        public MessageInfo GetMessageInfo(string chatTableId)
        {
            // GetLastMessages returns oldest first, so its last item is the newest message.
            var lastMessage = GetLastMessages(chatTableId).LastOrDefault();
            if (lastMessage != null)
            {
                return new MessageInfo { Summary = GetMessageSummary(lastMessage.Content), LastUpdateTime = lastMessage.UpdateTime };
            }

            var chatTable = _localDataManager.Get<LocalChatTable>(chatTableId);
            // A table that is not stored gets DateTime.MinValue, so it sorts as the oldest.
            return new MessageInfo { Summary = string.Empty, LastUpdateTime = chatTable?.LastUpdateTime ?? DateTime.MinValue };
        }

        /// <summary>
        /// The last DefaultMessageCount messages of the table older than lastMessageTime (all when
        /// null), oldest first.
        /// </summary>
        public IEnumerable<LocalMessage> GetLastMessages(string chatTableId, DateTime? lastMessageTime = null)
        {
            // With null, every message qualifies. The comparison is strict, so passing the time of
            // the oldest message shown pages backwards: with times 1 to 45, the first call gives
            // 26 to 45, and passing 26 gives 6 to 25.
            var before = lastMessageTime ?? DateTime.MaxValue;
            return _localDataManager.GetMany<LocalMessage>(m => m.TableId == chatTableId)
                .Where(m => m.UpdateTime < before)
                .OrderByDescending(m => m.UpdateTime)
                .Take(DefaultMessageCount)
                .Reverse()
                .ToList();
        }

        public MessageCategory GetMessageCategory(string content)
        {
            foreach (var category in Categories)
            {
                if (content.StartsWith(category.Key))
                {
                    return category.Value;
                }
            }
            // Content that matches no prefix throws, and GetMessageSummary lets this exception
            // out.
            throw new ArgumentException($"Unknown message content:{content}");
        }

        /// <summary>
        /// The recording is copied into the account's chat folder and sent as an audio message.
        /// </summary>
        public void OnRecordAudioFinished(RecordAudioEventArgs recordAudioEventArgs)
        {
            // The new id is both the recording's id and the message's id, so SendMessage treats
            // the message as new.
            var id = IdHelper.Generate<string>();
            var audio = new UserRecordAudio(id, recordAudioEventArgs.AudioPath, recordAudioEventArgs.ChatTableId);
            _localDataManager.Store(audio);
            // When the stored recording has no absolute path, nothing is sent, but
            // RecordAudioFinished is still raised.
            if (audio.AbsoluteAudioPath != null)
            {
                SendMessage(new AudioMessageParameter(id, recordAudioEventArgs.ChatTableId, audio.RelativeAudioPath,
                    recordAudioEventArgs.DurationInSeconds, audio.AbsoluteAudioPath));
            }
            RecordAudioFinished?.Invoke(this, recordAudioEventArgs);
        }

        public async Task<LocalChatTable> CreateCourseChatAsync(string chatTableId)
        {
            var chatTable = GetLocalChatTable(chatTableId);
            if (chatTable == null)
            {
                // The server is asked only when no local table exists. The fetched table is stored
                // with its members, and a failed fetch throws to the caller.
                chatTable = await _vCloudClientManager.MessageCenter.GetChatTableAsync(chatTableId);
                AddChatTable(chatTable, true);
            }
            return chatTable;
        }

        /// <summary>
        /// A group's chat table has the group's id; it is made locally from the group's members.
        /// </summary>
        public LocalChatTable CreateGroupChat(GroupDetail groupDetail)
        {
            // An existing table is returned unchanged, even if the group's name or members differ
            // from groupDetail.
            var chatTable = GetLocalChatTable(groupDetail.Id);
            if (chatTable == null)
            {
                chatTable = new LocalChatTable(groupDetail.Members)
                {
                    Id = groupDetail.Id,
                    Name = groupDetail.Name,
                    IsGroup = true,
                    MasterId = groupDetail.Creator?.Id,
                    LastUpdateTime = DateTime.Now
                };
                // storeMembers is false, so the members passed to the constructor are not written
                // to the store here.
                AddChatTable(chatTable, false);
            }
            return chatTable;
        }

        /// <summary>
        /// An existing one-to-one table with the friend is reused. Users the server says are no
        /// longer friends are reported through FriendsDeleted.
        /// </summary>
        public async Task<CreateChatTableOutcome> CreateOneToOneChatAsync(LocalUserAddress friend)
        {
            // The tables come newest first with their non-removed members, so the most recently
            // updated one-to-one table with the friend is reused.
            var existing = GetAllChatTables().FirstOrDefault(t => !t.IsGroup && t.TableMembers.Any(m => m.MemberId == friend.Id));
            if (existing != null)
            {
                return new CreateChatTableOutcome(CreateChatTableStatus.Success, existing, "Chat table exists");
            }

            // Without account details, the self entry carries only the account id and null names.
            var accountDetail = AppManager.Instance.GetManager<IAccountManager>().CurrentAccountDetail;
            var self = new LocalUserAddress
            {
                Id = _localDataManager.AccountId,
                Name = accountDetail?.Name,
                NickName = accountDetail?.NickName,
                SmallAvatar = accountDetail?.SmallAvatar
            };
            var outcome = await _vCloudClientManager.MessageCenter.CreateOneToOneChatAsync(new List<LocalUserAddress> { self, friend });
            if (outcome.CreateChatTableStatus == CreateChatTableStatus.NotFriends)
            {
                FriendsDeleted?.Invoke(this, outcome.RemovedUserIds);
            }
            return outcome;
        }

        /// <summary>
        /// Newest first, each with its members.
        /// </summary>
        public IEnumerable<LocalChatTable> GetAllChatTables()
        {
            var chatTables = _localDataManager.GetAll<LocalChatTable>().OrderByDescending(t => t.LastUpdateTime).ToList();
            // Each table's members are read in a separate query, and removed members are left out.
            chatTables.ForEach(t => t.TableMembers = GetMemebersById(t.Id).ToList());
            return chatTables;
        }

        /// <summary>
        /// Removes every chat table with its messages; members are kept for the groups.
        /// </summary>
        public void ClearAllChatTable()
        {
            // The list is copied first because RemoveChatTable deletes from the same store while
            // the loop runs. The default deleteTableMemebers of false keeps the members.
            foreach (var chatTable in _localDataManager.GetAll<LocalChatTable>().ToList())
            {
                RemoveChatTable(chatTable.Id);
            }
        }

        public IEnumerable<LocalTableMember> GetMemebersById(string localTableId)
        {
            // Members marked as removed are left out here, and so also from every table this
            // manager loads.
            return _localDataManager.GetMany<LocalTableMember>(m => m.TableId == localTableId && !m.IsRemoved);
        }

        public Task<bool> StoreMessageVideoToLocalAsync(string chatTableId, string videoToken, string filePath)
        {
            return Task.Run(() =>
            {
                try
                {
                    var creator = new TcpCreator(MessageBaseParameter.GetStorageServerPathFromToken(videoToken));
                    var data = StorageFileHelper.DownloadFile(MessageBaseParameter.GetTokenIdFromToken(videoToken), creator);
                    // Empty data returns false without writing the file. Any exception is logged
                    // and also returns false.
                    if (!data.Any())
                    {
                        return false;
                    }
                    File.WriteAllBytes(filePath, data);
                    return true;
                }
                catch (Exception e)
                {
                    Logger.WriteLineError($"Store video {videoToken} of chat {chatTableId} failed:{e}");
                    return false;
                }
            });
        }

        public async Task SetMessageToReadStatusAsync(string chatTableId)
        {
            await Task.Run(() =>
            {
                // Only the unread messages are written, but the count is reset to 0 in every case.
                var unread = _localDataManager.GetMany<LocalMessage>(m => m.TableId == chatTableId && !m.HasRead).ToList();
                if (unread.Any())
                {
                    unread.ForEach(m => m.HasRead = true);
                    _localDataManager.StoreMany(unread);
                }
                MessageCountCenter.SetMessageCount(chatTableId, 0);
            });
        }

        public void UpdateChatTableName(string tableId, string newName)
        {
            // An unknown table is ignored, and no event is raised for the new name.
            var chatTable = _localDataManager.Get<LocalChatTable>(tableId);
            if (chatTable != null)
            {
                chatTable.Name = newName;
                _localDataManager.Store(chatTable);
            }
        }

        /// <summary>
        /// Sends the share's text, then the live, exam record, image or movie message, to the friend's one-to-one
        /// chat or the group's chat. A failure is logged.
        /// </summary>
        public async void ShareMessage(IShareContext context)
        {
            try
            {
                // Any other kind of share target leaves the table null, and that case is logged
                // below.
                LocalChatTable chatTable = null;
                switch (context.SharedTarget)
                {
                    case LocalUserAddress friend:
                        // The outcome's table can be null, for example when the server says the
                        // users are not friends. That case ends in the log below.
                        chatTable = (await CreateOneToOneChatAsync(friend)).ChatTable;
                        break;
                    case LocalGroupAddress group:
                        // The group's table is built from the locally stored members, with no
                        // creator; CreateGroupChat keeps a table that already exists.
                        chatTable = CreateGroupChat(new GroupDetail(group.Id, group.Name, null, GetMemebersById(group.Id).ToList()));
                        break;
                }
                if (chatTable == null)
                {
                    Logger.WriteLineError("Share message failed: no chat table for the target");
                    return;
                }

                var parameter = context.ShareMessageParameter;
                if (!string.IsNullOrEmpty(parameter.TextMessage))
                {
                    // The text is queued before the shared item, and the send executor keeps that
                    // order.
                    SendMessage(new TextMessageParameter(IdHelper.Generate<string>(), chatTable.Id, parameter.TextMessage));
                }
                switch (parameter)
                {
                    case ShareLiveMessageParameter live:
                        // The live message's content is the terminal id and its display name,
                        // joined by a colon.
                        SendMessage(new LiveMessageParameter(IdHelper.Generate<string>(), chatTable.Id, $"{live.TerminalId}:{live.TerminalDisplayName}"));
                        break;
                    case ShareExamRecordMessageParameter record:
                        SendMessage(new ExamRecordMessageParameter(IdHelper.Generate<string>(), chatTable.Id, record.ExamRecordId,
                            record.PatientName, record.OrganizationName, record.TerminalName));
                        break;
                    // An image goes as an image message over the file already stored; a movie as its link.
                    case ShareFileMessageParameter file when file.ShareType == ShareType.Image:
                        var image = new ImageMessageParameter(IdHelper.Generate<string>(), chatTable.Id, string.Empty, string.Empty, string.Empty, string.Empty);
                        // The stored file's token is set as both the preview token and the image
                        // token. ImageToken is then not null, so UploadFiles skips the upload for
                        // this message.
                        image.SetImageToken(file.FileToken, file.FileToken);
                        SendMessage(image);
                        break;
                    case ShareFileMessageParameter file:
                        // Any other shared file is sent as a text message that holds its token.
                        SendMessage(new TextMessageParameter(IdHelper.Generate<string>(), chatTable.Id, file.FileToken));
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Share message failed:{e}");
            }
        }

        /// <summary>
        /// The text of a text or system message, else the translated kind, e.g. "[Image]".
        /// </summary>
        public string GetMessageSummary(string content)
        {
            string text;
            // System messages are tried before text messages, and the parsed text is returned as
            // it stands.
            if (SystemMessageParameter.TryParseContent(content, out text) || TextMessageParameter.TryParseContent(content, out text))
            {
                return text;
            }

            switch (GetMessageCategory(content))
            {
                case MessageCategory.OtherAudio:
                case MessageCategory.MyAudio:
                case MessageCategory.SelfAudio:
                    return $"[{TranslateHelper.Translate("Audio")}]";
                case MessageCategory.OtherImage:
                case MessageCategory.MyImage:
                case MessageCategory.SelfImage:
                    return $"[{TranslateHelper.Translate("Image")}]";
                case MessageCategory.OtherLive:
                case MessageCategory.MyLive:
                    return $"[{TranslateHelper.Translate("Live")}]";
                // Exam records, and any category not named above, get the Record label.
                default:
                    return $"[{TranslateHelper.Translate("Record")}]";
            }
        }

        private bool SendToServer(IMessageContentParameter parameter, LocalMessage message)
        {
            // Any exception other than ChatTableNotExistingException leaves this SendFail.
            var status = MessageStatus.SendFail;
            try
            {
                // Files are uploaded first because the message must carry their tokens. A failed
                // upload throws, so the message is not sent.
                UploadFiles(parameter);
                _vCloudClientManager.MessageCenter.SendMessage(parameter);
                status = MessageStatus.SendSuccess;
            }
            catch (ChatTableNotExistingException)
            {
                status = MessageStatus.ChatTableNotExisting;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Send message {parameter.Id} failed:{e}");
            }

            // The status goes into the same LocalMessage that SendMessage stored, and the
            // listeners find it under its transfer id.
            message.Status = status;
            _localDataManager.Store(message);
            MessageSended?.Invoke(this, new MessageData(new TransferId(message.TransferId), status));
            // This returns true in every case; the outcome is reported only through the status.
            return true;
        }

        /// <summary>
        /// Image and audio files go to the chat storage server; the message then carries their tokens.
        /// </summary>
        private void UploadFiles(IMessageContentParameter parameter)
        {
            switch (parameter)
            {
                // An image that already has a token, as a shared one does, is not uploaded again.
                // The preview is uploaded first, then the full image, both on one connection
                // creator.
                case ImageMessageParameter image when image.ImageToken == null:
                    var imageCreator = new TcpCreator(_vCloudClientManager.MessageCenter.GetStorageUrl());
                    image.SetImageToken(Upload(image.AbsolutePreviewImage, imageCreator), Upload(image.AbsoluteImagePath, imageCreator));
                    break;
                case AudioMessageParameter audio:
                    var audioCreator = new TcpCreator(_vCloudClientManager.MessageCenter.GetStorageUrl());
                    // Audio is uploaded on every send, a resend too.
                    audio.SetAudioToken(Upload(audio.AbsoluteAudioPath, audioCreator));
                    break;
            }
        }

        private static string Upload(string filePath, TcpCreator tcpCreator)
        {
            var token = StorageFileHelper.Upload(filePath, tcpCreator);
            // A null or empty token becomes an IOException, which SendToServer turns into
            // SendFail.
            if (string.IsNullOrEmpty(token))
            {
                throw new IOException($"Upload {filePath} failed");
            }
            return token;
        }

        private void OnChatMessagesArrived(object sender, IEnumerable<IChatMessage> chatMessages)
        {
            // The stored messages are gathered so that one ChatMessageCollectionChanged covers the
            // whole batch.
            var added = new List<LocalMessage>();
            foreach (var chatMessage in chatMessages)
            {
                // Each message has its own try, so one failure is logged and the rest of the batch
                // is still stored.
                try
                {
                    // Ids already stored are skipped, such as one's own message that SendMessage
                    // already stored, or a message delivered twice.
                    if (_localDataManager.Get<LocalMessage>(chatMessage.Id) != null)
                    {
                        continue;
                    }

                    var chatTable = GetLocalChatTable(chatMessage.TableId);
                    // A course's table is stored without its members: it is fetched with them while the sender is not among them.
                    if (chatTable == null || chatTable.IsCourse && chatTable.TableMembers.All(m => m.MemberId != chatMessage.SenderId))
                    {
                        // The fetch is synchronous, and the server's table replaces the local one
                        // with its members stored.
                        chatTable = _vCloudClientManager.MessageCenter.GetChatTable(chatMessage.TableId);
                        AddChatTable(chatTable, true);
                    }

                    var message = new LocalMessage
                    {
                        Id = chatMessage.Id,
                        TableId = chatMessage.TableId,
                        SenderId = chatMessage.SenderId,
                        Content = chatMessage.Content,
                        UpdateTime = chatMessage.Time,
                        HasRead = chatMessage.IsFromSelf || WatchingChatTable?.Id == chatMessage.TableId,
                        Status = chatMessage.IsFromSelf ? MessageStatus.SendSuccess : MessageStatus.ReceiveSuccess
                    };
                    _localDataManager.Store(message);
                    // The table's time becomes the message's time, so GetAllChatTables puts this
                    // table first.
                    UpdateChatTableTime(chatTable.Id, message.UpdateTime);
                    added.Add(message);

                    if (!message.HasRead)
                    {
                        // Each unread message adds one to its table's count, and a notification is
                        // raised for each with the table's name and the message summary.
                        MessageCountCenter.SetMessageCount(message.TableId, MessageCountCenter.GetMessageCount(message.TableId) + 1);
                        NotificationMessagePushed?.Invoke(this, new NotificationMessageData(chatTable.Name, GetMessageSummary(message.Content)));
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLineError($"Receive chat message {chatMessage.Id} failed:{e}");
                }
            }

            // Nothing is raised for a batch in which every message was skipped or failed.
            if (added.Any())
            {
                OnChatMessagesAdded(added);
            }
        }

        /// <summary>
        /// The members of a table the server created are stored by the group and contacts managers.
        /// </summary>
        private void OnChatTableCreated(object sender, LocalChatTable chatTable)
        {
            // storeMembers is false, so the members of a table the server pushes are not written
            // here.
            AddChatTable(chatTable, false);
        }

        private void AddChatTable(LocalChatTable chatTable, bool storeMembers)
        {
            // The table is stored over any earlier copy, and ChatTablesCreated is raised on every
            // call, including when a stored course table is fetched again.
            _localDataManager.Store(chatTable);
            if (storeMembers)
            {
                _localDataManager.StoreMany(chatTable.TableMembers.ToList());
            }
            ChatTablesCreated?.Invoke(this, new List<LocalChatTable> { chatTable });
        }

        private LocalChatTable GetLocalChatTable(string chatTableId)
        {
            var chatTable = _localDataManager.Get<LocalChatTable>(chatTableId);
            if (chatTable != null)
            {
                // The members are kept apart from the table in the store, so they are loaded here,
                // removed ones excluded.
                chatTable.TableMembers = GetMemebersById(chatTableId).ToList();
            }
            return chatTable;
        }

        private void UpdateChatTableTime(string chatTableId, DateTime time)
        {
            // A table that is not stored is ignored.
            var chatTable = _localDataManager.Get<LocalChatTable>(chatTableId);
            if (chatTable != null)
            {
                chatTable.LastUpdateTime = time;
                _localDataManager.Store(chatTable);
            }
        }

        private void OnChatMessagesAdded(List<LocalMessage> messages)
        {
            // Only additions are reported: one list is empty and the other holds the messages.
            ChatMessageCollectionChanged?.Invoke(this, new ChatMessageCollectionChangedArgs(new List<LocalMessage>(), messages));
        }
    }
}
