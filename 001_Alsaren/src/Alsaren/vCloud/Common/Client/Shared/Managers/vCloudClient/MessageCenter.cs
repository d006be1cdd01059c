/*
 * Sends chat requests through a client leaf and turns server replies and pushed notifications into
 * local chat messages and tables. Each reply is tried against expected result types in turn, each
 * type's Convert giving null on a mismatch, and the first match decides the outcome. Pushed
 * messages arrive through the leaf's MessageArrived event, are acknowledged, parsed and re-raised
 * as ChatMessagesArrived or ChatTableCreated. Initialize must run before any other call because it
 * sets the account id and leaf that every method reads. Dispose detaches the handler and clears
 * both again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Transfer;
using Alsaren.IUS.Common.Utilities;
using Alsaren.IUS.Common.Utilities.Executors;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Exceptions;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Client;
using Alsaren.vCloud.Protocol.Messages.Client.Account;
using Alsaren.vCloud.Protocol.Messages.Client.Chat;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient
{
    /// <summary>
    /// 消息中心
    /// </summary>
    public class MessageCenter : IMessageCenter
    {
        /// <summary>
        /// Account the center acts for; set by Initialize and reset to an empty string by Dispose.
        /// It is compared with sender and member ids to tell own messages apart and to choose table
        /// names.
        /// </summary>
        private string _accountId;
        /// <summary>
        /// Connection every request goes through; null before Initialize and after Dispose, so
        /// calls made outside that window fail when they dereference it.
        /// </summary>
        private ClientLeaf _clientLeaf;

        /// <summary>
        /// One parser is reused for recovered and live messages, and the caller picks the self or
        /// other parse method.
        /// </summary>
        private readonly ChatMessageParser _chatMessageParser;

        /// <summary>
        /// 本地聊天表被创建
        /// </summary>
        public event EventHandler<LocalChatTable> ChatTableCreated;

        /// <summary>
        /// 有聊天消息到达
        /// </summary>
        public event EventHandler<IEnumerable<IChatMessage>> ChatMessagesArrived;

        /// <summary>
        /// 构造函数
        /// </summary>
        public MessageCenter()
        {
            _chatMessageParser = new ChatMessageParser();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="clientLeaf"></param>
        public void Initialize(String accountId, ClientLeaf clientLeaf)
        {
            _accountId = accountId;
            _clientLeaf = clientLeaf;
            // Incoming pushes reach OnMessageArrived from here; each Initialize call adds one
            // subscription, and Dispose removes one from whatever leaf is current then.
            _clientLeaf.MessageArrived += OnMessageArrived;
        }

        public string GetStorageUrl()
        {
            return StorageUrlHelper.GetChatStorageServerUrl(_clientLeaf);
        }

        /// <summary>
        /// 加载未接收消息
        /// </summary>
        public async Task LoadFailedMessagesAsync(LoginSource loginSource)
        {
            // The login source travels as its integer value, and the same value is reused in the
            // clear request below.
            LoadFailedMessagesRequest fetchRequest = new LoadFailedMessagesRequest(_accountId, (Int32)loginSource);
            // The fetch uses the blocking Send, so the caller's thread waits here before the first
            // await; a reply that is not a LoadFailedMessagesResult gives null and the method
            // returns without raising or clearing anything.
            LoadFailedMessagesResult fetchResult = LoadFailedMessagesResult.Convert(_clientLeaf.Send(fetchRequest));

            if (fetchResult != null)
            {
                // 记录消息id
                var messageIds = new List<String>();
                var failedMessages = fetchResult.FailedMessages.ToList();

                var chatMessages = new List<IChatMessage>();
                foreach (FailedMessage failedMessage in failedMessages)
                {
                    var messageId = failedMessage.MessageId;
                    var tableId = failedMessage.TableId;
                    var senderId = failedMessage.SenderId;
                    var content = failedMessage.Content;
                    var time = failedMessage.Time;
                    // Each record is rebuilt into the same notification shape a live push uses,
                    // with the receiver fixed to this account, so one parser handles both paths.
                    var receiveMessageNotification = new ReceiveMessageNotification(tableId, messageId, senderId, _accountId, time, content);

                    // Because the receiver was set to this account above, only the sender decides
                    // self versus other here; OnMessageArrived checks both ids and reaches the
                    // same choice for these notifications.
                    var chatMessage = _accountId == senderId ? _chatMessageParser.ParsesSelfMessage(receiveMessageNotification) : _chatMessageParser.ParseOtherMessage(receiveMessageNotification);
                    if (chatMessage != null)
                        chatMessages.Add(chatMessage);

                    // Ids are collected even when the parser returned null, so unparseable
                    // messages are included in the clear request too.
                    messageIds.Add(messageId);
                }

                if (chatMessages.Any())
                {
                    // Handlers run on a thread-pool thread, and the await holds the clear step
                    // until they return; an exception from a handler surfaces here and the clear
                    // is skipped.
                    await Task.Run(() =>
                    {
                        OnChatMessagesArrived(chatMessages);
                    });
                }

                // 处理完的数据清除
                if (messageIds.Count > 0)
                {
                    ClearFailedMessagesRequest clearRequest = new ClearFailedMessagesRequest(_accountId, (Int32)loginSource, messageIds);
                    ResultMessage result = ResultMessage.Convert(await _clientLeaf.SendAsync(clearRequest));

                    // A reply that does not convert to a ResultMessage gives null and counts as
                    // success; only a converted result other than OK throws.
                    if (result != null && result != CCR.OK)
                    {
                        throw new InvalidOperationException("ClearFailedMessages fail");
                    }
                }
            }
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="parameter">参数</param>
        /// <returns>消息内容</returns>
        public MessageContext SendMessage(IMessageContentParameter parameter)
        {
            // The stored content is sent with its receive-format key, e.g. a text parameter with
            // content hi sends TEXT:hi, and the same string is echoed in the returned context.
            String sentContent = parameter.AddKeyPrefix();
            SendMessageRequest request = new SendMessageRequest(parameter.ChatTableId, _accountId, sentContent);
            Message response = _clientLeaf.Send(request);
            // The response is tried as a send result first and, failing that, as a plain result
            // code below.
            SendMessageResult result = SendMessageResult.Convert(response);
            if (result != null)
            {
                return new MessageContext(result.MessageId, parameter.ChatTableId, _accountId, sentContent, result.Time);
            }
            else
            {
                ResultMessage errorMessage = ResultMessage.Convert(response);
                // Only the table-missing code maps to ChatTableNotExistingException; any other
                // code, or a reply that converts to neither type, becomes
                // InvalidOperationException.
                if (errorMessage != null && errorMessage == CCR.TableNotExits)
                {
                    throw new ChatTableNotExistingException();
                }
                else
                {
                    throw new InvalidOperationException("SendMessage fail");
                }
            }
        }
        
        /// <summary>
        /// 获得聊天表
        /// </summary>
        /// <param name="chatTableId"></param>
        /// <returns></returns>
        public async Task<LocalChatTable> GetChatTableAsync(String chatTableId)
        {
            GetChatTableRequest request = new GetChatTableRequest(chatTableId);
            // Same request and mapping as GetChatTable but awaited; a reply that is not a
            // GetChatTableResult throws rather than returning null.
            GetChatTableResult result = GetChatTableResult.Convert(await _clientLeaf.SendAsync(request));
            if (result != null)
            {
                var tableName = result.TableName;
                var masterId = result.MasterId;
                var isGroup = result.IsGroup;
                var isCourse = result.IsCourse;
                // An empty table name is replaced inside CreateLocalChatTable with the first other
                // member's nickname or name.
                return CreateLocalChatTable(tableName, result.Members.ToList(), chatTableId, isGroup, masterId, isCourse);
            }
            throw new InvalidOperationException("GetChatTableAsync fail");
        }

        /// <summary>
        /// 获得聊天表
        /// </summary>
        /// <param name="chatTableId"></param>
        /// <returns></returns>
        public LocalChatTable GetChatTable(String chatTableId)
        {
            GetChatTableRequest request = new GetChatTableRequest(chatTableId);
            // Blocking twin of GetChatTableAsync; both build the table identically, so a change to
            // one belongs in the other.
            GetChatTableResult result = GetChatTableResult.Convert(_clientLeaf.Send(request));
            if (result != null)
            {
                var tableName = result.TableName;
                var masterId = result.MasterId;
                var isGroup = result.IsGroup;
                var isCourse = result.IsCourse;
                return CreateLocalChatTable(tableName, result.Members.ToList(), chatTableId, isGroup, masterId, isCourse);
            }

            throw new InvalidOperationException("GetChatTable fail");
        }

        /// <summary>
        /// 获得本地不存在的聊天表
        /// </summary>
        /// <param name="chatTableIds"></param>
        /// <returns></returns>
        public IEnumerable<LocalChatTable> GetNewChatTables(IEnumerable<String> chatTableIds)
        {
            GetChatTableByIdsRequest request = new GetChatTableByIdsRequest(chatTableIds);
            // One request covers every given id, and one local table is built for each table in
            // the reply, whatever their count.
            GetChatTableByIdsResult result = GetChatTableByIdsResult.Convert(_clientLeaf.Send(request));
            if (result != null)
            {
                var localChatTables = new List<LocalChatTable>();
                foreach (var chatTable in result.ChatTableMessages)
                {
                    var tableId = chatTable.TableId;
                    var tableName = chatTable.TableName;
                    var masterId = chatTable.MasterId;
                    var isGroup = chatTable.IsGroup;
                    var isCourse = chatTable.IsCourse;
                    // Tables built here do not raise ChatTableCreated; only creation and join
                    // pushes do.
                    var localChatTable = CreateLocalChatTable(tableName, chatTable.Members.ToList(), tableId, isGroup, masterId, isCourse);
                    localChatTables.Add(localChatTable);
                }

                return localChatTables;
            }

            throw new InvalidOperationException("GetChatTables fail");
        }

        /// <summary>
        /// 创建群聊表
        /// </summary>
        /// <param name="members"></param>
        /// <returns></returns>
        public async Task<CreateChatTableOutcome> CreateGroupChatAsync(IList<LocalUserAddress> members)
        {
            // Group and one-to-one creation share one path, and only the IsGroup flag differs.
            return await CreateChatTable(members, true);
        }

        /// <summary>
        /// 创建1对1聊天
        /// </summary>
        /// <param name="members"></param>
        /// <returns></returns>
        public async Task<CreateChatTableOutcome> CreateOneToOneChatAsync(IList<LocalUserAddress> members)
        {
            return await CreateChatTable(members, false);
        }

        private async Task<CreateChatTableOutcome> CreateChatTable(IList<LocalUserAddress> members, Boolean isGroup)
        {
            try
            {
                // 抽取 IDs
                var ids = members.Select(x => x.Id).ToList();

                //  创建CreateChatTableRequest
                CreateChatTableRequest request = new CreateChatTableRequest(ids.First(x => x != _accountId), ids);

                //  发送CreateChatTableRequest
                Message message = await _clientLeaf.SendAsync(request);

                // 转换CreateChatTableResult
                CreateChatTableResult createChatTableResult = CreateChatTableResult.Convert(message);

                // Reply types are tried in order: created table, unknown accounts, non-friends,
                // then a generic Fail.
                if (createChatTableResult != null)
                {
                    // 设置聊天表属性
                    var tableId = createChatTableResult.TableId;
                    var tableName = createChatTableResult.TableName;
                    // The master is set to this account locally rather than read from the result.
                    var masterId = _accountId;
                    if (String.IsNullOrEmpty(tableName))
                    {
                        // This fallback also applies to group tables: when the server sends no
                        // name, the first member other than this account lends its DisplayName.
                        tableName = GetOneToOneChatTableName(members);
                    }

                    // Members are copied from the caller's addresses, not from the server reply,
                    // and IsCourse stays at its default.
                    var newChatTable = new LocalChatTable(members.Select(m => new LocalTableMember()
                    {
                        MemberId = m.Id,
                        MemberName = m.DisplayName,
                        SmallAvatar = m.SmallAvatar,
                        TableId = tableId
                    }))
                    {
                        Id = tableId,
                        Name = tableName,
                        IsGroup = isGroup,
                        MasterId = masterId,
                        LastUpdateTime = DateTime.Now,
                    };

                    // Listeners hear of the new table before the outcome returns to the caller.
                    OnChatTableCreated(newChatTable);

                    return new CreateChatTableOutcome(CreateChatTableStatus.Success, newChatTable, "Create chat table success");
                }

                // 转换AccountsIsNotExsitingResult  -> accountIds不存在
                var notExsitingResult = AccountsIsNotExsitingResult.Convert(message);
                if (notExsitingResult != null)
                {
                    var result = new CreateChatTableOutcome(CreateChatTableStatus.HasInvalidUsers, notExsitingResult.AccountIds, "Existing not existing users");
                    return result;
                }

                var badResult = UsersIsNotFriendsResult.Convert(message);
                if (badResult != null)
                {
                    var result = new CreateChatTableOutcome(CreateChatTableStatus.NotFriends, badResult.NotFriendIds, "Existing not friend users");
                    return result;
                }

                return new CreateChatTableOutcome(CreateChatTableStatus.Fail, "CreateChatTable fail");
            }
            catch (Exception e)
            {
                // Any exception, including one from the send, is logged and reported as Fail
                // rather than rethrown.
                Logger.WriteLineError($"CreateChatTable Exception:{e}");
                return new CreateChatTableOutcome(CreateChatTableStatus.Fail, "CreateChatTable fail");
            }
        }

        private string GetOneToOneChatTableName(IList<LocalUserAddress> members)
        {
            // 使用对方的名字为聊天表名字
            return members.First(x => x.Id != _accountId).DisplayName;
        }

        // 接收消息
        private void OnMessageArrived(object sender, MessageArrivedEventArgs e)
        {
            // Each push is tried as a chat message and then, independently, as a table join
            // notification, and either match replies OK before any local handling.
            var request = ReceiveMessageNotification.Convert(e.Message);
            if (request != null)
            {
                // The reply goes out before parsing, so receipt is acknowledged even when the
                // parser yields nothing.
                e.Reply(CCR.OK);

                // 解析消息内容
                IChatMessage chatMessage;
                // Only a message this account sent to itself takes the self parser; a message it
                // sent to someone else takes the other parser.
                if (_accountId == request.SenderId && _accountId == request.ReceiverId)
                {
                    chatMessage = _chatMessageParser.ParsesSelfMessage(request);
                }
                else
                {
                    chatMessage = _chatMessageParser.ParseOtherMessage(request);
                }

                if (chatMessage != null)
                {
                    OnChatMessagesArrived(new List<IChatMessage>() { chatMessage });
                }
            }

            // 接收 聊天表
            var chatTableMessage = JoinChatTableNotification.Convert(e.Message);
            if (chatTableMessage != null)
            {
                e.Reply(CCR.OK);

                var tableId = chatTableMessage.TableId;
                var tableName = chatTableMessage.TableName;
                var masterId = chatTableMessage.MasterId;
                var isGroup = chatTableMessage.IsGroup;
                var members = chatTableMessage.Members;

                // 创建本地聊天表
                var chatTable = CreateLocalChatTable(tableName, members, tableId, isGroup, masterId, false);
                OnChatTableCreated(chatTable);
            }
        }

        /// <summary>
        /// 抛出聊天消息来到事件
        /// </summary>
        /// <param name="chatMessages"></param>
        private void OnChatMessagesArrived(IEnumerable<IChatMessage> chatMessages)
        {
            // Handlers run on the calling thread: the thread that raised MessageArrived for
            // pushes, or a pool thread for recovered messages.
            ChatMessagesArrived?.Invoke(this, chatMessages);
        }

        /// <summary>
        /// 实例本地聊天表
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="members"></param>
        /// <param name="tableId"></param>
        /// <param name="isGroup"></param>
        /// <param name="masterId"></param>
        /// <param name="isCourse"></param>
        /// <returns></returns>
        private LocalChatTable CreateLocalChatTable(String tableName, List<ChatMemberMessage> members, String tableId, Boolean isGroup, String masterId, Boolean isCourse)
        {
            // Name fallback example: members self, then B with an empty nickname and name Bob,
            // then C, gives Bob. First throws when no member differs from this account.
            if (String.IsNullOrEmpty(tableName))
            {
                // 设置聊天表名字 
                ChatMemberMessage longOperator = members.First(x => x.MemberId != _accountId);
                tableName = String.IsNullOrEmpty(longOperator.MemberNickName) ? longOperator.MemberName : longOperator.MemberNickName;
            }

            LocalChatTable chatTable = new LocalChatTable(members.Select(m => new LocalTableMember()
            {
                MemberId = m.MemberId,
                MemberName = String.IsNullOrEmpty(m.MemberNickName) ? m.MemberName : m.MemberNickName,
                TableId = tableId,
                SmallAvatar = m.SmallAvatar
            }))
            {
                Id = tableId,
                Name = tableName,
                IsGroup = isGroup,
                MasterId = masterId,
                LastUpdateTime = DateTime.Now,
                IsCourse = isCourse
            };
            return chatTable;
        }

        /// <summary>
        /// 抛出本地聊天表被创建事件
        /// </summary>
        /// <param name="e"></param>
        private void OnChatTableCreated(LocalChatTable e)
        {
            ChatTableCreated?.Invoke(this, e);
        }

        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            if (_clientLeaf != null)
            {
                // Unsubscribing first keeps pushes from reaching a center that is being reset; the
                // null check covers Dispose before Initialize or a second Dispose.
                _clientLeaf.MessageArrived -= OnMessageArrived;
            }

            _accountId = string.Empty;
            _clientLeaf = null;
        }
    }
}
