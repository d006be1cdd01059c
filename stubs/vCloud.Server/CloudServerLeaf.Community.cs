// Stand-in for the cloud server's side of one client connection (the server is not in the sources): the address book
// (friends, friend requests and groups), the terminals' live pictures and the live courses, answered from the data folder.
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Client;
using Alsaren.vCloud.Protocol.Messages.Client.Account;
using Alsaren.vCloud.Protocol.Messages.Client.AddressBook;
using Alsaren.vCloud.Protocol.Messages.Client.Live;
using Alsaren.vCloud.Protocol.Messages.Client.Training;
using Alsaren.vCloud.Protocol.Messages.Common;

namespace vCloud.Server
{
    internal partial class CloudServerLeaf
    {
        /// <summary>
        /// A notice to every connection of the account, this one included.
        /// </summary>
        private void Notify(string accountId, Message notification)
        {
            var leaves = _server.LeavesOf(accountId, this).ToList();
            if (accountId == AccountId) leaves.Add(this);
            foreach (var leaf in leaves)
            {
                leaf.Push(new PushData(Guid.NewGuid().ToString("N"), notification));
            }
        }

        #region Address book

        /// <summary>
        /// Friends, friend requests, groups and the accounts' and groups' address details; null for any other request.
        /// </summary>
        private Message AnswerContacts(Message m)
        {
            if (GetAddressesRequest.Convert(m) != null)
            {
                var result = new GetAddressesResult();
                foreach (var friend in Me.Friends.Select(FindAccount).Where(a => a != null)) result.AddAddress(UserAddress(friend));
                foreach (var g in Groups().Where(t => t.Members.Contains(AccountId))) result.AddAddress(new GroupAddressMessage(g.Id, g.Name));
                return result;
            }
            if (CreateGroupRequest.Convert(m) is CreateGroupRequest create) return CreateGroup(create);
            if (GetGroupAddressDetailRequest.Convert(m) is GetGroupAddressDetailRequest group) return GroupDetail(group.AddressId);
            if (GetGroupAddressRequest.Convert(m) is GetGroupAddressRequest groupAddress)
            {
                var g = Groups().FirstOrDefault(t => t.Id == groupAddress.AddressId);
                return g == null ? CCR.GroupNotExist : new GetGroupAddressResult(new GroupAddressMessage(g.Id, g.Name));
            }
            if (FindUserAddressesRequest.Convert(m) is FindUserAddressesRequest find)
            {
                var result = new FindUserAddressesResult();
                foreach (var a in Data.Accounts.Where(a => !string.IsNullOrEmpty(find.Keyword) && Matches(find.Keyword, a.Name, a.NickName, a.Phone, a.Email)))
                {
                    result.AddAddress(UserAddress(a));
                }
                return result;
            }
            if (GetUserAddressRequest.Convert(m) is GetUserAddressRequest user)
            {
                var account = FindAccount(user.AddressId);
                return account == null ? new ErrorResult(1, "Account not found.") : new GetUserAddressResult(UserAddress(account));
            }
            if (GetUserAddressDetailRequest.Convert(m) is GetUserAddressDetailRequest detail)
            {
                var a = FindAccount(detail.AddressId);
                return a == null
                    ? new GetUserAddressDetailResult(detail.AddressId, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, new byte[0], string.Empty, true,
                        string.Empty, GenderType.Unassigned, string.Empty, string.Empty, string.Empty, string.Empty)
                    : new GetUserAddressDetailResult(a.Id, a.Name, a.LastName, a.FirstName, a.Phone, a.Email, new byte[0], string.Empty, false,
                        a.NickName, GenderType.Unassigned, string.Empty, string.Empty, string.Empty, string.Empty);
            }
            if (ApplyFriendRequest.Convert(m) is ApplyFriendRequest apply && apply.Type == ApplyType.Friend) return ApplyFriend(apply);
            if (ApplyFriendResult.Convert(m) is ApplyFriendResult answer && answer.ApplyType == ApplyType.Friend) return AnswerFriendRequest(answer);
            if (DeleteFriendRequest.Convert(m) is DeleteFriendRequest delete) return DeleteFriend(delete.FriendId);
            if (GetSystemMessagesRequest.Convert(m) != null)
            {
                var result = new GetSystemMessagesResult();
                foreach (var a in Me.FriendApplies)
                {
                    result.Add(new SystemMessage(a.Id, $"{a.Id};{a.SenderId};{a.Message}", SystemMessageType.ApplyFriend));
                }
                foreach (var a in Me.GroupApplies) result.Add(new SystemMessage(a.Id, $"{a.Id};{a.SenderId};{a.GroupId};{a.Message}", SystemMessageType.ApplyJoinGroup));
                return result;
            }
            if (GetSystemMessagesReply.Convert(m) != null) return CCR.OK;
            if (GetApplyFormsRequest.Convert(m) is GetApplyFormsRequest forms)
            {
                return new GetApplyFormsResult(forms.ContactIds.Where(id => FindAccount(id)?.FriendApplies.Any(a => a.SenderId == forms.AccountId) == true).ToList());
            }
            return null;
        }

        private Account FindAccount(string id) => Data.Accounts.FirstOrDefault(a => a.Id == id);

        /// <summary>
        /// The groups: the group chats that are no course's chat.
        /// </summary>
        private IEnumerable<ChatTable> Groups() => Data.ChatTables.Where(t => t.IsGroup && Data.Courses.All(c => c.ChatTableId != t.Id));

        /// <summary>
        /// A named group chat of the account, its creator and master, and the members named, who are told.
        /// </summary>
        private Message CreateGroup(CreateGroupRequest create)
        {
            var members = new[] { AccountId }.Concat(create.MemberIds).Distinct().ToList();
            var unknown = members.Where(id => FindAccount(id) == null).ToList();
            if (unknown.Any()) return new AccountsIsNotExsitingResult(unknown);
            var table = new ChatTable { Id = Guid.NewGuid().ToString("N"), Name = create.Name, MasterId = AccountId, IsGroup = true, Members = members };
            Data.ChatTables.Add(table);
            Data.SaveChatTables();
            foreach (var member in members.Where(id => id != AccountId)) Notify(member, new GroupCreatedNotification(table.Id));
            return new CreateGroupResult(table.Id);
        }

        /// <summary>
        /// A group's name, creator (its master too) and members.
        /// </summary>
        private Message GroupDetail(string groupId)
        {
            var group = Groups().FirstOrDefault(t => t.Id == groupId);
            var master = group == null ? null : FindAccount(group.MasterId);
            if (master == null) return CCR.GroupNotExist;
            var result = new GetGroupAddressDetailResult(group.Name, new GroupCreatorMessage(master.Id, master.Name, new byte[0], master.NickName),
                new GroupMasterMessage(master.Id, master.Name, new byte[0], master.NickName));
            foreach (var member in group.Members.Select(FindAccount).Where(a => a != null)) result.Add(UserAddress(member));
            return result;
        }

        private UserAddressMessage UserAddress(Account a) => new UserAddressMessage(a.Id, a.Name, a.SmallAvatar, a.NickName, Me.Remarks.TryGetValue(a.Id, out var remark) ? remark : string.Empty, string.Empty, a.Phone);

        /// <summary>
        /// The request is kept with the account asked and sent to its connections; one the other side already made is
        /// answered with that request's id.
        /// </summary>
        private Message ApplyFriend(ApplyFriendRequest apply)
        {
            var target = FindAccount(apply.TargetId);
            if (target == null) return new ErrorResult(1, "Account not found.");
            var byOther = Me.FriendApplies.FirstOrDefault(a => a.SenderId == target.Id);
            if (byOther != null) return new FriendApplyByOtherExistResult(byOther.Id);
            if (target.FriendApplies.Any(a => a.SenderId == AccountId)) return CCR.ApplyExist;
            var request = new FriendApply { Id = Guid.NewGuid().ToString("N"), SenderId = AccountId, Message = apply.Message ?? string.Empty };
            target.FriendApplies.Add(request);
            Data.SaveAccounts();
            Notify(target.Id, new ApplyFriendNotification(request.Id, AccountId, target.Id, request.Message));
            return CCR.OK;
        }

        /// <summary>
        /// An accepted request makes the two friends and tells both; a rejected one is dropped.
        /// </summary>
        private Message AnswerFriendRequest(ApplyFriendResult answer)
        {
            var me = Me;
            var request = me.FriendApplies.FirstOrDefault(a => a.Id == answer.ApplyId);
            var sender = request == null ? null : FindAccount(request.SenderId);
            if (sender == null) return new ErrorResult(1, "Apply not found.");
            me.FriendApplies.Remove(request);
            if (answer.Status == ApplyResultStatus.Accept)
            {
                if (!me.Friends.Contains(sender.Id)) me.Friends.Add(sender.Id);
                if (!sender.Friends.Contains(me.Id)) sender.Friends.Add(me.Id);
            }
            Data.SaveAccounts();
            if (answer.Status == ApplyResultStatus.Accept)
            {
                Notify(sender.Id, new BeFriendsNotification(me.Id));
                Notify(me.Id, new BeFriendsNotification(sender.Id));
            }
            return CCR.OK;
        }

        /// <summary>
        /// Both sides stop being friends and their one-to-one chat goes; the other side is told.
        /// </summary>
        private Message DeleteFriend(string friendId)
        {
            var friend = FindAccount(friendId);
            if (friend == null || !Me.Friends.Contains(friendId)) return new ErrorResult(1, "Not a friend.");
            Me.Friends.Remove(friendId);
            friend.Friends.Remove(AccountId);
            var table = Data.ChatTables.FirstOrDefault(t => !t.IsGroup && t.Members.Count == 2 && t.Members.Contains(AccountId) && t.Members.Contains(friendId));
            if (table != null)
            {
                Data.ChatTables.Remove(table);
                Data.SaveChatTables();
            }
            Data.SaveAccounts();
            Notify(friendId, new DeleteFriendNotification(AccountId));
            return new DeleteFriendResult(table?.Id ?? string.Empty);
        }

        #endregion

        #region Live

        /// <summary>
        /// A terminal's online state and its live picture: an opened picture (of a terminal assigned to the account or
        /// shared to it) is announced with the terminal's live address (none when the data gives it no address, so the
        /// client's wait for it ends in its time-out).
        /// </summary>
        private Message AnswerLive(Message m)
        {
            if (CheckTerminalOnlineStatusRequest.Convert(m) is CheckTerminalOnlineStatusRequest check)
            {
                return new CheckTerminalOnlineStatusResult(Data.Terminals.Any(t => t.Id == check.TerminalId && t.Online) ? TerminalOnlineStatus.Online : TerminalOnlineStatus.Offline);
            }
            if (OpenVideoRequest.Convert(m) is OpenVideoRequest open)
            {
                var terminal = Data.Terminals.FirstOrDefault(t => t.Id == open.TerminalId);
                if (terminal == null || !MayOpen(terminal.Id)) return new ErrorResult(1, "Terminal not found.");
                Notify(AccountId, VideoInfo(terminal));
                return CCR.OK;
            }
            if (CloseVideoRequest.Convert(m) != null) return CCR.OK;
            return null;
        }

        private static VideoInfoNotification VideoInfo(Terminal terminal)
        {
            var notification = new VideoInfoNotification(terminal.Id);
            notification.AddVideoStatusMessage(string.IsNullOrEmpty(terminal.LiveUrl) || !terminal.Online
                ? new VideoStatusMessage(OpenVideoStatus.FailPushStream)
                : new VideoStatusMessage(OpenVideoStatus.Success, LoginSource.UltrasoundMachine,
                    new ChannelInfoMessage(terminal.Id, terminal.LiveUrl, ChannelDescription.TerminalChannel)));
            return notification;
        }

        private bool MayOpen(string terminalId) => Me.Terminals.Contains(terminalId) || Me.SharedTerminals.Contains(terminalId);

        /// <summary>
        /// A live message sent into a chat ("LIVEVIDEO:terminal id:name", as a terminal's live is shared) shares that
        /// terminal's live with the chat's other members, when the sender may open it.
        /// </summary>
        private void ShareLive(ChatTable table, string content)
        {
            if (!LiveMessageParameter.TryParseContent(content, out var live)) return;
            var terminalId = live.Split(':')[0];
            if (!MayOpen(terminalId)) return;
            foreach (var member in table.Members.Where(id => id != AccountId).Select(FindAccount).Where(a => a != null && !a.SharedTerminals.Contains(terminalId)))
            {
                member.SharedTerminals.Add(terminalId);
            }
            Data.SaveAccounts();
        }

        #endregion

        #region Courses

        /// <summary>
        /// The live courses: a student's lists (not started, signed up), signing up and cancelling, a teacher's
        /// courses by the teaching page's filters, a course applied for, changed, started, switched to a terminal,
        /// finished or deleted, the class a member enters or its teacher leaves, its members (muted, assistants) and
        /// channels, its students muted and its assistants appointed.
        /// </summary>
        private Message AnswerCourses(Message m)
        {
            var me = Me;
            if (FindNotStartedCoursesRequest.Convert(m) is FindNotStartedCoursesRequest notStarted)
            {
                return Courses(Data.Courses.Where(c => c.ApplyState == ApplyState.Passed && c.State == CourseState.NotStarted
                    && c.TeacherId != me.Id && !c.Students.Contains(me.Id)), notStarted.PageIndex, notStarted.PageSize);
            }
            if (FindSignedUpCoursesRequest.Convert(m) is FindSignedUpCoursesRequest signedUp)
            {
                return Courses(Data.Courses.Where(c => c.Students.Contains(me.Id)), signedUp.PageIndex, signedUp.PageSize);
            }
            if (FindCoursesByTeacherRequest.Convert(m) is FindCoursesByTeacherRequest byTeacher)
            {
                var filters = byTeacher.CourseFilters;
                bool Mine(Course c) => c.TeacherId == me.Id || c.Students.Contains(me.Id);
                var found = Data.Courses.Where(c => Matches(byTeacher.KeyWord, c.Name)
                    && (filters.Contains(CourseFilter.OtherCourse) ? !Mine(c) && c.ApplyState == ApplyState.Passed && c.State == CourseState.NotStarted : Mine(c))
                    && (!filters.Contains(CourseFilter.MyCreated) || c.TeacherId == me.Id)
                    && (!filters.Contains(CourseFilter.Subscribed) || c.Students.Contains(me.Id))
                    && (!filters.Contains(CourseFilter.HasEnded) || c.State == CourseState.HasEnded));
                return Courses(found, byTeacher.PageIndex, byTeacher.PageSize);
            }
            if (SignUpCourseRequest.Convert(m) is SignUpCourseRequest signUp) return SignUp(signUp.CourseId, true);
            if (CancelSignedUpCourseRequest.Convert(m) is CancelSignedUpCourseRequest cancel) return SignUp(cancel.CourseId, false);
            if (ApplyCourseRequest.Convert(m) is ApplyCourseRequest apply) return ApplyCourse(apply.Course);
            if (ChangeCourseInfoRequest.Convert(m) is ChangeCourseInfoRequest change)
            {
                var c = MyCourse(change.Course.Id);
                if (c == null) return new ErrorResult(1, "Course not found.");
                if (c.State != CourseState.NotStarted) return CCR.CourseAlreadyStarted;
                if (Data.Courses.Any(o => o != c && o.Name == change.Course.Name)) return CCR.DuplicatedName;
                c.Name = change.Course.Name;
                c.Information = change.Course.Information;
                c.Price = change.Course.Price;
                c.StartTime = change.Course.StarTime;
                c.Duration = change.Course.Duration;
                c.Deadline = change.Course.Deadline;
                c.Poster = change.Course.Poster;
                Data.SaveCourses();
                return CCR.OK;
            }
            if (ChangeCourseStateRequest.Convert(m) is ChangeCourseStateRequest state)
            {
                var c = MyCourse(state.CourseId);
                if (c == null) return new ErrorResult(1, "Course not found.");
                if (c.State == CourseState.Started) return CCR.CourseAlreadyStarted;
                SetState(c, state.State);
                return CCR.OK;
            }
            if (DeleteAppliedCoursesRequest.Convert(m) is DeleteAppliedCoursesRequest delete)
            {
                var c = MyCourse(delete.CourseId);
                if (c == null) return new ErrorResult(1, "Course not found.");
                if (c.State == CourseState.Started) return CCR.CourseAlreadyStarted;
                Data.Courses.Remove(c);
                Data.SaveCourses();
                return CCR.OK;
            }
            if (StartCourseRequest.Convert(m) is StartCourseRequest start)
            {
                var c = MyCourse(start.CourseId);
                if (c == null) return new ErrorResult(1, "Course not found.");
                var running = Data.Courses.FirstOrDefault(o => o != c && o.TeacherId == me.Id && o.State == CourseState.Started);
                if (running != null) return new StartCourseResult(running.Id);
                if (c.ApplyState != ApplyState.Passed) return CCR.CourseApplyNotPassed;
                c.LiveMode = start.CourseLiveMode;
                SetState(c, CourseState.Started);
                foreach (var student in c.Students)
                {
                    Notify(student, new CourseStartedNotification(c.Id, Channel(c), start.CourseLiveMode));
                }
                return new StartCourseResult(c.Id, c.Id, c.LiveUrl, c.LiveUrl);
            }
            if (ChangeTerminalRequest.Convert(m) is ChangeTerminalRequest terminalChange)
            {
                var c = MyCourse(terminalChange.CourseId);
                if (c == null) return new ErrorResult(1, "Course not found.");
                if (c.State != CourseState.Started) return CCR.CourseNotStart;
                var terminal = Data.Terminals.FirstOrDefault(t => t.Id == terminalChange.TerminalId);
                if (terminal == null || !MayOpen(terminal.Id) || !terminal.Online || string.IsNullOrEmpty(terminal.LiveUrl)) return new ErrorResult(1, "Terminal not found.");
                c.TerminalId = terminal.Id;
                Data.SaveCourses();
                Notify(AccountId, VideoInfo(terminal));
                foreach (var student in c.Students)
                {
                    Notify(student, new CourseTerminalChangeNotification(c.Id, new ChannelMessage(terminal.Id, terminal.LiveUrl, ChannelDescription.TerminalChannel), c.LiveMode));
                }
                return CCR.OK;
            }
            if (LeaveClassRequest.Convert(m) is LeaveClassRequest leave)
            {
                var c = MyCourse(leave.CourseId);
                if (c == null) return new ErrorResult(1, "Course not found.");
                foreach (var student in c.Students) Notify(student, new TeacherHasLeftNotification(c.Id));
                return CCR.OK;
            }
            if (FinishCourseRequest.Convert(m) is FinishCourseRequest finish)
            {
                var c = MyCourse(finish.CourseId);
                if (c == null) return new ErrorResult(1, "Course not found.");
                if (c.State != CourseState.Started) return CCR.CourseNotStart;
                SetState(c, CourseState.HasEnded);
                return CCR.OK;
            }
            if (EnterClassRequest.Convert(m) is EnterClassRequest enter)
            {
                var c = Data.Courses.FirstOrDefault(x => x.Id == enter.CourseId && (x.TeacherId == me.Id || x.Students.Contains(me.Id)));
                if (c == null) return new ErrorResult(1, "Course not found.");
                if (c.ApplyState != ApplyState.Passed) return CCR.CourseApplyNotPassed;
                if (c.State == CourseState.HasEnded) return CCR.CourseHasEnded;
                if (c.State == CourseState.Overdue) return CCR.CourseOverdue;
                if (c.State != CourseState.Started && c.TeacherId != me.Id) return CCR.StartTimeNotArrived;
                return new EnterClassResult(c.ChatTableId, c.Name, c.TeacherId, c.State == CourseState.Started ? TeacherState.OnLine : TeacherState.NotEnter,
                    Students(c), Teacher(c.TeacherId));
            }
            if (FindCourseMembersRequest.Convert(m) is FindCourseMembersRequest members)
            {
                var c = Data.Courses.FirstOrDefault(x => x.Id == members.CourseId);
                return c == null ? new ErrorResult(1, "Course not found.") : new FindCourseMembersResult(c.TeacherId, Students(c));
            }
            if (FindCourseChannelsRequest.Convert(m) is FindCourseChannelsRequest channels)
            {
                var c = Data.Courses.FirstOrDefault(x => x.Id == channels.CourseId);
                if (c == null || c.State != CourseState.Started) return CCR.CourseNotStart;
                // The started mode's channel is the main one (described as DeskChannel, as CourseChannelMessage reads
                // the main one), the other the deputy (as TerminalChannel).
                var terminal = Terminal(c.TerminalId);
                var byTerminal = c.LiveMode == ChannelDescription.TerminalChannel;
                return new FindCourseChannelsResult(c.Id, new ChannelMessage(byTerminal ? terminal.Id : c.Id, byTerminal ? terminal.LiveUrl : c.LiveUrl, ChannelDescription.DeskChannel),
                    new ChannelMessage(byTerminal ? c.Id : terminal.Id, byTerminal ? c.LiveUrl : terminal.LiveUrl, ChannelDescription.TerminalChannel), c.LiveMode);
            }
            if (GetCourseStorageServerRequest.Convert(m) != null) return new GetCourseStorageServerResult(Address);
            if (SetStudentSpeakingStateRequest.Convert(m) is SetStudentSpeakingStateRequest speaking) return SetSpeaking(speaking);
            if (AppointOrCancelAssistantRequest.Convert(m) is AppointOrCancelAssistantRequest appoint)
            {
                var c = MyCourse(appoint.CourseId);
                if (c == null || !c.Students.Contains(appoint.AssistantId)) return new ErrorResult(1, "Course not found.");
                c.Assistants.Remove(appoint.AssistantId);
                if (appoint.IsAppoint) c.Assistants.Add(appoint.AssistantId);
                Data.SaveCourses();
                foreach (var member in Members(c)) Notify(member, new AssistantChangedNotification(c.Id, appoint.AssistantId, appoint.IsAppoint));
                return CCR.OK;
            }
            return null;
        }

        /// <summary>
        /// The course's teacher or one of its assistants mutes or lets speak some of its students; its members are told
        /// each student's state, or the whole class's at once (each student then his own state as well).
        /// </summary>
        private Message SetSpeaking(SetStudentSpeakingStateRequest speaking)
        {
            var c = Data.Courses.FirstOrDefault(x => x.Id == speaking.CourseId && (x.TeacherId == AccountId || x.Assistants.Contains(AccountId)));
            if (c == null) return new ErrorResult(1, "Course not found.");
            var students = speaking.StudentIds.Where(c.Students.Contains).Distinct().ToList();
            c.NoSpeaking.RemoveAll(students.Contains);
            if (speaking.StudentState == StudentState.NoSpeaking) c.NoSpeaking.AddRange(students);
            Data.SaveCourses();
            var all = new AllIsNoSpeakingNotification(c.Id);
            foreach (var id in students) all.AddStudentSpeakingStateMessage(id, speaking.StudentState);
            foreach (var member in Members(c))
            {
                if (speaking.IsAllNoSpeaking) Notify(member, all);
                foreach (var id in students.Where(id => !speaking.IsAllNoSpeaking || id == member))
                {
                    Notify(member, new SpeakingStateChangeNotification(c.Id, id, speaking.StudentState));
                }
            }
            return CCR.OK;
        }

        private static IEnumerable<string> Members(Course c) => new[] { c.TeacherId }.Concat(c.Students);

        private Course MyCourse(string id) => Data.Courses.FirstOrDefault(c => c.Id == id && c.TeacherId == AccountId);

        private static ChannelMessage Channel(Course c) => new ChannelMessage(c.Id, c.LiveUrl, ChannelDescription.DeskChannel);

        private void SetState(Course c, CourseState state)
        {
            c.State = state;
            Data.SaveCourses();
            foreach (var student in c.Students) Notify(student, new CourseStateChangedNotification(c.Id, state));
        }

        private Message Courses(IEnumerable<Course> courses, int pageIndex, int pageSize)
        {
            return new GetCoursesSuccess(Page(courses.OrderByDescending(c => c.StartTime), pageIndex, pageSize).Select(c =>
                new CourseMessage(c.Id, c.Name, c.Information, c.Price, (int)c.State, c.StartTime, c.Duration, c.Deadline, (int)c.ApplyState,
                    Teacher(c.TeacherId), c.ChatTableId, c.Poster, c.Students)).ToList());
        }

        private TeacherMessage Teacher(string id)
        {
            var t = FindAccount(id) ?? new Account { Id = id, Name = id };
            return new TeacherMessage(t.Id, t.Name, t.NickName, t.FirstName, t.LastName);
        }

        private List<StudentMessage> Students(Course c)
        {
            return c.Students.Select(FindAccount).Where(a => a != null).Select(a => new StudentMessage(a.Id, a.Name, c.NoSpeaking.Contains(a.Id), c.Assistants.Contains(a.Id), new byte[0])).ToList();
        }

        /// <summary>
        /// A student signs up until the course starts or its deadline passes, and joins its chat; cancelling is
        /// refused once it has started. The teacher is told.
        /// </summary>
        private Message SignUp(string courseId, bool signUp)
        {
            var c = Data.Courses.FirstOrDefault(x => x.Id == courseId && x.ApplyState == ApplyState.Passed);
            if (c == null) return new ErrorResult(1, "Course not found.");
            if (c.State != CourseState.NotStarted) return CCR.CourseAlreadyStarted;
            if (signUp && DateTime.UtcNow > c.Deadline) return CCR.CourseSignedUpDeadlineHasBeenUp;
            if (signUp == c.Students.Contains(AccountId)) return signUp ? CCR.DuplicatedName : CCR.OK;
            var table = Data.ChatTables.FirstOrDefault(t => t.Id == c.ChatTableId);
            if (signUp)
            {
                c.Students.Add(AccountId);
                table?.Members.Add(AccountId);
            }
            else
            {
                c.Students.Remove(AccountId);
                table?.Members.Remove(AccountId);
            }
            Data.SaveCourses();
            Data.SaveChatTables();
            Notify(c.TeacherId, new SignedUpNotification(c.Id, AccountId, signUp));
            return CCR.OK;
        }

        /// <summary>
        /// An expert's new course gets its id and group chat; it waits for approval as it was sent (ApplyState in
        /// courses.json).
        /// </summary>
        private Message ApplyCourse(CourseMessage course)
        {
            if (Me.UserType != UserTypes.Expert) return new ErrorResult(1, "Not an expert.");
            if (Data.Courses.Any(c => c.Name == course.Name)) return CCR.DuplicatedName;
            var table = new ChatTable { Id = Guid.NewGuid().ToString("N"), Name = course.Name, MasterId = AccountId, IsGroup = true, Members = { AccountId } };
            var c = new Course
            {
                Id = Guid.NewGuid().ToString("N"), Name = course.Name, Information = course.Information, Price = course.Price, TeacherId = AccountId,
                StartTime = course.StarTime, Duration = course.Duration, Deadline = course.Deadline, ApplyState = course.ApplyState,
                ChatTableId = table.Id, Poster = course.Poster ?? string.Empty
            };
            Data.ChatTables.Add(table);
            Data.Courses.Add(c);
            Data.SaveChatTables();
            Data.SaveCourses();
            return new ApplyCourseSuccess(c.Id, table.Id);
        }

        #endregion
    }
}
