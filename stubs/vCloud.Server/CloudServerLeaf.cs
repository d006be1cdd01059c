// Stand-in for the cloud server's side of one client connection (the server is not in the sources): answers each
// request the cloud client's jobs send with the protocol's own messages, computed from the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Transfer;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Admin;
using Alsaren.vCloud.Protocol.Messages.Client;
using Alsaren.vCloud.Protocol.Messages.Client.Account;
using Alsaren.vCloud.Protocol.Messages.Client.Chat;
using Alsaren.vCloud.Protocol.Messages.Client.Live;
using Alsaren.vCloud.Protocol.Messages.Client.Login;
using Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminialReords;
using Alsaren.vCloud.Protocol.Messages.Client.Storage;
using Alsaren.vCloud.Protocol.Messages.Common;
using Alsaren.vCloud.Protocol.Messages.Login;
using Alsaren.vCloud.Protocol.Messages.RegisterAccount;
using Alsaren.vCloud.Protocol.Messages.Terminal;
using Alsaren.vCloud.Protocol.Messages.Upgrade;
using ApplicationInfoMessage = Alsaren.vCloud.Protocol.Messages.Client.Account.ApplicationInfoMessage;
using GetExamRecordRequest = Alsaren.vCloud.Protocol.Messages.Terminal.Lorvizo.TerminialReords.GetExamRecordRequest;
using GetExamRecordResult = Alsaren.vCloud.Protocol.Messages.Terminal.Lorvizo.TerminialReords.GetExamRecordResult;
using GetStorageServerRequest = Alsaren.vCloud.Protocol.Messages.Client.Chat.GetStorageServerRequest;
using GetStorageServerResult = Alsaren.vCloud.Protocol.Messages.Client.Chat.GetStorageServerResult;

namespace vCloud.Server
{
    /// <summary>
    /// Before log-on a connection may log on, register, recover a password, store and fetch files and ask for the
    /// client's newest version; everything else needs a logged-on account. A request not served here, and one that
    /// fails, gets the protocol's failure answer (an error result).
    /// </summary>
    internal partial class CloudServerLeaf : ServerLeaf
    {
        private const int PartSize = 4 * 1024 * 1024;
        private static readonly Random Codes = new Random();
        private readonly CloudServer _server;
        private MemoryStream _upload;
        private string _sessionId;
        private string _recovering;

        public string AccountId { get; private set; }

        private CloudData Data => _server.Data;

        private Account Me => Data.Accounts.First(a => a.Id == AccountId);

        private string Address => $"{Local.Address}:{Local.Port}";

        public CloudServerLeaf(ChannelContext context, CloudServer server) : base(context.LeafId, context.Mode, context)
        {
            _server = server;
            // Raised for every request but the echo, which the server leaf answers itself.
            MessageArrived += OnRequest;
        }

        private void OnRequest(object sender, MessageArrivedEventArgs e)
        {
            lock (_server)
            {
                try
                {
                    foreach (var reply in Answer(e.Message))
                    {
                        e.Reply(reply);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"vCloud.Server: {e.Message.Tag} failed: {ex}");
                    if (!e.Replied) e.Reply(new ErrorResult(1, ex.Message));
                }
            }
        }

        private IEnumerable<Message> Answer(Message m)
        {
            if (LoginRequest.Convert(m) is LoginRequest login) return One(LogOn(login));
            if (SendVerifyCodeRequest.Convert(m) is SendVerifyCodeRequest send) return One(SendVerifyCode(send));
            if (RegistAccountRequest.Convert(m) is RegistAccountRequest regist) return One(Register(regist));
            if (CheckVerifyCodeRequest.Convert(m) is CheckVerifyCodeRequest check) return One(CheckVerifyCode(check));
            if (ChangeUserPasswordRequest.Convert(m) is ChangeUserPasswordRequest change) return One(ChangePassword(change));
            if (StoreFileRequest.Convert(m) is StoreFileRequest store) return One(Store(store));
            if (GetFileRequest.Convert(m) is GetFileRequest get)
            {
                var file = Data.ReadFile(get.FileToken.Split('/').Last());
                return file == null ? One(new ErrorResult(1, "File not found.")) : InParts(file, part => new GetFileSuccess(part));
            }
            if (AnswerStorageAndDisplay(m) is IEnumerable<Message> stored) return stored;
            if (GetUpgradeVersionRequest.Convert(m) is GetUpgradeVersionRequest version)
            {
                var package = Data.FindPackage(version.Platform, version.Type);
                return One(package == null ? new ErrorResult(1, "No package.")
                    : new GetUpgradeVersionResult(Address, package.Item2, new ByteBuffer(MD5.GetHash(File.ReadAllBytes(package.Item1))), DateTime.UtcNow));
            }
            if (GetVersionDescriptionRequest.Convert(m) is GetVersionDescriptionRequest description)
            {
                return One(new GetVersionDescriptionResult(Data.ReadDescription(description.Platform, description.Type, description.Version)));
            }
            if (GetUpgradeFileDataRequest.Convert(m) is GetUpgradeFileDataRequest download)
            {
                var package = Data.FindPackage(download.Platform, download.Type);
                return package == null ? One(new ErrorResult(1, "No package.")) : InParts(File.ReadAllBytes(package.Item1), part => new GetUpgradeFileDataResult(part));
            }

            if (AnswerUpgradeFiles(m) is Message upgradeFiles) return One(upgradeFiles);
            if (AccountId == null) return One(TCR.SessionUnauthenticated);
            if (HeartRateRequest.Convert(m) is HeartRateRequest beat) return One(beat.AccountSessionId == _sessionId ? CCR.OK : TCR.SessionUnauthenticated);
            if (LogoffRequest.Convert(m) is LogoffRequest logoff) return One(LogOff(logoff));
            if (GetAccountInfoRequest.Convert(m) is GetAccountInfoRequest info) return One(AccountInfo(info.AccountId));
            if (FindTerminalsRequest.Convert(m) is FindTerminalsRequest terminals) return One(AssignedTerminals(terminals.FindString));
            if (GetRecordsRequest.Convert(m) is GetRecordsRequest records) return One(Records(records));
            if (GetExamRecordRequest.Convert(m) is GetExamRecordRequest record) return One(Record(record.ExamRecordId));
            if (GetStorageServerRequest.Convert(m) != null) return One(new GetStorageServerResult(Address));
            if (AnswerRecordsAndReports(m) is Message recordsAndReports) return One(recordsAndReports);
            if (CreateChatTableRequest.Convert(m) is CreateChatTableRequest create) return One(CreateChatTable(create.MemberIds));
            if (GetChatTableRequest.Convert(m) is GetChatTableRequest table)
            {
                var found = MyChatTables(new[] { table.TableId }).FirstOrDefault();
                return One(found == null ? CCR.TableNotExits
                    : new GetChatTableResult(found.Id, found.Name, found.MasterId, found.IsGroup, found.Members.Select(ChatMember), Data.Courses.Any(c => c.ChatTableId == found.Id)));
            }
            if (GetChatTableByIdsRequest.Convert(m) is GetChatTableByIdsRequest tables)
            {
                return One(new GetChatTableByIdsResult(MyChatTables(tables.ChatTableIds)
                    .Select(t => new ChatTableMessage(t.Id, t.Name, t.MasterId, t.IsGroup, t.Members.Select(ChatMember), false))));
            }
            if (SendMessageRequest.Convert(m) is SendMessageRequest message) return One(Relay(message));
            if (AnswerContacts(m) is Message contacts) return One(contacts);
            if (AnswerGroups(m) is Message groups) return One(groups);
            if (AnswerLive(m) is Message live) return One(live);
            if (AnswerCourses(m) is Message course) return One(course);
            if (AnswerAccount(m) is Message account) return One(account);
            return One(new ErrorResult(1, $"{m.Tag} is not served."));
        }

        private static IEnumerable<Message> One(Message message) => new[] { message };

        /// <summary>
        /// A file sent back as a sequence of parts of at most 4 MiB, as the client's downloads take it.
        /// </summary>
        private static IEnumerable<Message> InParts(byte[] data, Func<IBuffer, Message> part)
        {
            var count = Math.Max(1, (data.Length + PartSize - 1) / PartSize);
            return Enumerable.Range(0, count).Select(i => (Message)new SequenceMessage(i, count,
                part(new ByteBuffer(data.Skip(i * PartSize).Take(PartSize).ToArray()))));
        }

        private static IEnumerable<T> Page<T>(IEnumerable<T> items, int pageIndex, int pageSize) => items.Skip(pageIndex * pageSize).Take(pageSize);

        private static bool Matches(string keyword, params string[] values) => string.IsNullOrEmpty(keyword) || values.Any(v => v.Contains(keyword));

        private Terminal Terminal(string id) => Data.Terminals.FirstOrDefault(t => t.Id == id) ?? new Terminal { Id = id, Name = id };

        #region Account

        private Message LogOn(LoginRequest login)
        {
            var account = Data.Accounts.FirstOrDefault(a => a.Name == login.Name);
            if (account == null) return new ClientLoginResult(LoginStatus.WrongAccount, string.Empty, string.Empty);
            if (account.Password != login.Password) return new ClientLoginResult(LoginStatus.WrongPassword, string.Empty, string.Empty);
            AccountId = account.Id;
            _sessionId = Guid.NewGuid().ToString("N");
            return new ClientLoginResult(LoginStatus.Success, AccountId, _sessionId);
        }

        private Message LogOff(LogoffRequest logoff)
        {
            if (Me.Name != logoff.Name) return new LogoffResult(LogoffStatus.WrongAccount);
            if (Me.Password != logoff.Password) return new LogoffResult(LogoffStatus.WrongPassword);
            AccountId = null;
            _sessionId = null;
            return new LogoffResult(LogoffStatus.Success);
        }

        /// <summary>
        /// No message leaves this machine: the code is kept in verifycodes.json and written on the console.
        /// </summary>
        private Message SendVerifyCode(SendVerifyCodeRequest send)
        {
            var byEmail = send.RegistInfoCategory == RegistInfoCategory.FromEmail;
            if (string.IsNullOrEmpty(send.RegistInfo))
            {
                return new RegistAccountResult(byEmail ? RegistAccountStatus.EmailAddressIsEmpty : RegistAccountStatus.PhoneNumberIsEmpty);
            }
            var code = Codes.Next(100000, 1000000).ToString();
            Data.VerifyCodes[send.RegistInfo] = code;
            Data.SaveVerifyCodes();
            Console.WriteLine($"Verify code for {send.RegistInfo}: {code}");
            return new RegistAccountResult(byEmail ? RegistAccountStatus.SendEmailSuccess : RegistAccountStatus.SendVerifyCodeSuccess);
        }

        private Message Register(RegistAccountRequest regist)
        {
            var byEmail = regist.RegistInfoCategory == RegistInfoCategory.FromEmail;
            if (!Data.VerifyCodes.TryGetValue(regist.RegistInfo, out var code) || code != regist.VerifyCode)
                return new RegistAccountResult(RegistAccountStatus.VerifyCodeIsInvalid);
            if (string.IsNullOrEmpty(regist.AccountName)) return new RegistAccountResult(RegistAccountStatus.AccountIsEmpty);
            if (string.IsNullOrEmpty(regist.Password)) return new RegistAccountResult(RegistAccountStatus.PasswordIsEmpty);
            if (Data.Accounts.Any(a => a.Name == regist.AccountName)) return new RegistAccountResult(RegistAccountStatus.DuplicateAccount);
            if (Data.Accounts.Any(a => (byEmail ? a.Email : a.Phone) == regist.RegistInfo))
                return new RegistAccountResult(byEmail ? RegistAccountStatus.DuplicateEmailAddress : RegistAccountStatus.DuplicatePhoneNumber);
            Data.Accounts.Add(new Account
            {
                Id = Guid.NewGuid().ToString("N"), Name = regist.AccountName, Password = regist.Password,
                Phone = byEmail ? string.Empty : regist.RegistInfo, Email = byEmail ? regist.RegistInfo : string.Empty
            });
            Data.VerifyCodes.Remove(regist.RegistInfo);
            Data.SaveAccounts();
            Data.SaveVerifyCodes();
            return new RegistAccountResult(RegistAccountStatus.RegistSuccessful);
        }

        /// <summary>
        /// A password recovery: the code sent to the account's phone or e-mail lets this connection set its password.
        /// </summary>
        private Message CheckVerifyCode(CheckVerifyCodeRequest check)
        {
            var account = Data.Accounts.FirstOrDefault(a => a.Name == check.UserName
                && (check.RegistInfoCategory == RegistInfoCategory.FromEmail ? a.Email : a.Phone) == check.RegistInfo);
            if (account == null || !Data.VerifyCodes.TryGetValue(check.RegistInfo, out var code) || code != check.VerifyCode)
            {
                return new CheckVerifyCodeResult(RegistAccountStatus.VerifyCodeIsInvalid);
            }
            _recovering = account.Id;
            Data.VerifyCodes.Remove(check.RegistInfo);
            Data.SaveVerifyCodes();
            return new CheckVerifyCodeResult(RegistAccountStatus.VerifyCodeIsAvailable);
        }

        /// <summary>
        /// Sets a password after a recovery's code check.
        /// </summary>
        private Message ChangePassword(ChangeUserPasswordRequest change)
        {
            var account = Data.Accounts.FirstOrDefault(a => a.Id == change.Id || a.Name == change.Id);
            if (account == null || account.Id != _recovering)
            {
                return TCR.AccountUnauthenticated;
            }
            account.Password = change.Password;
            _recovering = null;
            Data.SaveAccounts();
            return CCR.OK;
        }

        private Message AccountInfo(string accountId)
        {
            var account = Data.Accounts.FirstOrDefault(a => a.Id == accountId) ?? Me;
            var terminals = account.Terminals.Select(Terminal).ToList();
            return new GetAccountInfoSuccess(account.Id, account.Name, account == Me ? account.Password : string.Empty, account.NickName, account.LastName, account.FirstName, account.UserType,
                account.Permission, account.Phone, account.Email, account.SmallAvatar, account.Avatar, GenderType.Unassigned, string.Empty, string.Empty, string.Empty,
                terminals.GroupBy(t => t.OrganizationId).Select(g => new OrganBaseInfoMessage(g.Key, g.First().OrganizationName, g.First().OrganizationDescription)),
                terminals.Select(t => new TerminalBaseInfoMessage(t.Id, t.Name, t.Description, t.OrganizationId)),
                account.Features.Select(f => new ApplicationInfoMessage(f, f)));
        }

        private Message AssignedTerminals(string findString)
        {
            var result = new FindTerminalsResult();
            foreach (var t in Me.Terminals.Select(Terminal).Where(t => Matches(findString, t.Name, t.Description)))
            {
                result.Add(new TerminalInfoMessage(t.Id, t.Description, t.CreateTime, false, t.Online, t.OrganizationDescription, t.Model,
                    t.OrganizationId, t.Name, t.FileToken, t.OrganizationName, t.AdminId, t.SupportLive));
            }
            return result;
        }

        #endregion

        #region Exam records and files

        /// <summary>
        /// A page of the records on the account's terminals, newest first. Empty organization or terminal lists in the
        /// filter leave them all; the filter's times are the client's local times.
        /// </summary>
        private Message Records(GetRecordsRequest request)
        {
            var filter = request.Filter;
            var start = DateTime.SpecifyKind(filter.StartDateTime, DateTimeKind.Local).ToUniversalTime();
            var end = DateTime.SpecifyKind(filter.EndDateTime, DateTimeKind.Local).ToUniversalTime();
            var me = Me;
            var found = Data.Records.Where(r => me.Terminals.Contains(r.TerminalId)
                    && (filter.TerminalIds.Count == 0 || filter.TerminalIds.Contains(r.TerminalId))
                    && (filter.OrganizationIds.Count == 0 || filter.OrganizationIds.Contains(Terminal(r.TerminalId).OrganizationId))
                    && r.CreateTime >= start && r.CreateTime <= end
                    && (!filter.IsFilterByCurrentUser || r.ExpertId == me.Id)
                    && (filter.FilterType == RecordFilterType.ToDo ? !r.Finished : filter.FilterType != RecordFilterType.Finished || r.Finished)
                    && Matches(filter.Keyword, r.PatientId, r.FirstName, r.LastName))
                .OrderByDescending(r => r.CreateTime).ToList();
            return new GetRecordsSuccess(found.Count, Page(found, request.PageIndex, request.PageSize).Select(r =>
            {
                var t = Terminal(r.TerminalId);
                return new ExamRecordMessage(r.Id, r.CreateTime, t.Description, t.OrganizationDescription, r.PatientId, r.FirstName,
                    r.LastName, r.ExamId, r.AccessionNumber);
            }), DateTime.UtcNow);
        }

        /// <summary>
        /// One record by its id, as a record shared in a chat is opened.
        /// </summary>
        private Message Record(string id)
        {
            var r = Data.Records.FirstOrDefault(x => x.Id == id);
            if (r == null) return new ErrorResult(1, "Record not found.");
            var t = Terminal(r.TerminalId);
            return new GetExamRecordResult(r.Id, r.CreateTime, t.Description, t.OrganizationDescription, r.PatientId, r.FirstName,
                r.LastName, r.ExamId, r.AccessionNumber);
        }

        /// <summary>
        /// The parts of an upload come in order on one connection; the last one stores the file, whose token is this
        /// server's address and the file's id.
        /// </summary>
        private Message Store(StoreFileRequest store)
        {
            if (store.Index == 0) _upload = new MemoryStream();
            var part = store.FileData.GetBytes();
            _upload.Write(part, 0, part.Length);
            if (store.Index < store.Count - 1) return new StoreFileSuccess(string.Empty);
            var id = Data.StoreFile(_upload.ToArray());
            _upload = null;
            return new StoreFileSuccess($"{Address}/{id}");
        }

        #endregion

        #region Chat

        private ChatMemberMessage ChatMember(string id)
        {
            var a = Data.Accounts.First(x => x.Id == id);
            return new ChatMemberMessage(a.Id, a.Name, a.NickName, new byte[0]);
        }

        private IEnumerable<ChatTable> MyChatTables(IEnumerable<string> ids)
        {
            return Data.ChatTables.Where(t => ids.Contains(t.Id) && t.Members.Contains(AccountId)).ToList();
        }

        /// <summary>
        /// A chat of the account and the others named: two make one chat (kept and given again), more a group.
        /// </summary>
        private Message CreateChatTable(IEnumerable<string> memberIds)
        {
            var members = memberIds.Concat(new[] { AccountId }).Distinct().ToList();
            var unknown = members.Where(id => Data.Accounts.All(a => a.Id != id)).ToList();
            if (unknown.Any()) return new AccountsIsNotExsitingResult(unknown);
            var isGroup = members.Count > 2;
            var table = isGroup ? null : Data.ChatTables.FirstOrDefault(t => !t.IsGroup && t.Members.Count == members.Count && !t.Members.Except(members).Any());
            if (table == null)
            {
                table = new ChatTable
                {
                    Id = Guid.NewGuid().ToString("N"), MasterId = AccountId, IsGroup = isGroup, Members = members,
                    Name = isGroup ? string.Join(", ", members.Select(id => Data.Accounts.First(a => a.Id == id).Name)) : string.Empty
                };
                Data.ChatTables.Add(table);
                Data.SaveChatTables();
            }
            return new CreateChatTableResult(table.Id, table.Name, table.IsGroup);
        }

        /// <summary>
        /// A message goes to every other connection of the chat's members, this account's included; it is kept for
        /// another member with no connection.
        /// </summary>
        private Message Relay(SendMessageRequest request)
        {
            var table = MyChatTables(new[] { request.TableId }).FirstOrDefault();
            if (table == null) return CCR.TableNotExits;
            ShareLive(table, request.Content);
            var id = Guid.NewGuid().ToString("N");
            var time = DateTime.UtcNow;
            foreach (var member in table.Members)
            {
                foreach (var leaf in _server.LeavesOf(member, this))
                {
                    leaf.Push(new PushData(id, new ReceiveMessageNotification(table.Id, id, AccountId, member, time, request.Content)));
                }
                if (member != AccountId && !_server.LeavesOf(member, this).Any()) Keep(member, id, table.Id, time, request.Content);
            }
            return new SendMessageResult(id, time);
        }

        #endregion
    }
}
