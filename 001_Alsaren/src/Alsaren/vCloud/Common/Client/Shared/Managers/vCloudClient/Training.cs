using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Client;
using Alsaren.vCloud.Protocol.Messages.Client.Training;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient
{
    /// <summary>
    /// Client-side course service built on one ClientLeaf connection: Initialize must run first,
    /// because every request method reads _accountId and _clientLeaf. Server pushes come in through
    /// OnMessageArrived and are raised as events. Request methods send a message, wait with a 10000
    /// timeout and turn the reply into a result value or a "Loaded" event.
    /// </summary>
    public class Training : ITraining
    {
        /// <summary>
        /// Account id sent as the caller's identity in the enter, sign-up, cancel, course-list and
        /// speaking-state requests; Dispose sets it to an empty string.
        /// </summary>
        private string _accountId;

        /// <summary>
        /// Connection used for every request and for the notification subscription; Dispose sets it
        /// to null.
        /// </summary>
        private ClientLeaf _clientLeaf;

        #region ITraining

        /// <summary>
        /// Raised only by GetNotStartedCoursesAsync, with the converted page of courses, not by any
        /// server push.
        /// </summary>
        public event EventHandler<IList<LocalCourse>> NotStartedCoursesLoaded;
        /// <summary>
        /// Raised only by GetSignedUpCoursesAsync, after the page has been reordered so that
        /// started courses come last.
        /// </summary>
        public event EventHandler<IList<LocalCourse>> SignedUpCoursesLoaded;

        /// <summary>
        /// The events from here down to AssistantChanged are raised only from OnMessageArrived, one
        /// per matching notification type.
        /// </summary>
        public event EventHandler<SignUpStateChangedArgs> SignedUpStateChanged;
        public event EventHandler<SpeakingStateChangedArgs> SpeakingStateChanged;

        /// <summary>
        /// Shares its argument type with CourseChannelDataChanged: this one carries the deputy
        /// channel from a terminal-change notification, and the other carries the channel from a
        /// course-started notification.
        /// </summary>
        public event EventHandler<CourseChannelChangedArgs> CourseTerminalChanged;
        public event EventHandler<CourseStateChangedArgs> CourseStateChanged;
        public event EventHandler<AllSpeakingStateChangedArgs> AllSpeakingStateChanged;
        public event EventHandler<CourseChannelChangedArgs> CourseChannelDataChanged;

        public event EventHandler<string> TeacherHasLeft;
        public event EventHandler<AssistantChangedArgs> AssistantChanged;

        /// <summary>
        /// 初始化教学服务。
        /// </summary>
        public void Initialize(string accountId, ClientLeaf clientLeaf)
        {
            _accountId = accountId;
            _clientLeaf = clientLeaf;
            // This subscription is what turns server pushes into the events above; Dispose removes
            // it.
            _clientLeaf.MessageArrived += OnMessageArrived;
        }

        /// <summary>
        /// 接收消息。
        /// </summary>
        private void OnMessageArrived(object sender, MessageArrivedEventArgs e)
        {
            // The message is run through every notification converter in turn, with no early
            // return; a non-null result is taken as a match. Every converter that matches sends
            // its own OK reply and raises its own event.
            var notification1 = SpeakingStateChangeNotification.Convert(e.Message);
            if (notification1 != null)
            {
                // The acknowledgement is sent before the event is raised, so the server still gets
                // its reply if a handler throws.
                e.Reply(CCR.OK);

                SpeakingStateChanged?.Invoke(this,
                    new SpeakingStateChangedArgs(notification1.CourseId, notification1.StudentId, notification1.StudentState));
            }

            var notification = CourseStateChangedNotification.Convert(e.Message);
            if (notification != null)
            {
                e.Reply(CCR.OK);

                CourseStateChanged?.Invoke(this, new CourseStateChangedArgs(notification.CourseId, notification.State));
            }

            var notification2 = CourseStartedNotification.Convert(e.Message);
            if (notification2 != null)
            {
                e.Reply(CCR.OK);

                // A course-started notification with no channel is still acknowledged, but no
                // event is raised.
                var channel = notification2.Channel;
                if (channel != null)
                {
                    var channelData = new ChannelData(channel.Id, channel.Url);
                    CourseChannelDataChanged?.Invoke(this,
                        new CourseChannelChangedArgs(notification2.CourseId, channelData, notification2.CourseLiveMode));
                }
            }

            var notification3 = CourseTerminalChangeNotification.Convert(e.Message);
            if (notification3 != null)
            {
                e.Reply(CCR.OK);

                // Only the deputy channel is passed on; if it is null the notification is
                // acknowledged but CourseTerminalChanged is not raised.
                var channel = notification3.DeputyChannel;
                if (channel != null)
                {
                    var channelData = new ChannelData(channel.Id, channel.Url);
                    CourseTerminalChanged?.Invoke(this,
                        new CourseChannelChangedArgs(notification3.CourseId, channelData, notification3.CourseLiveMode));
                }
            }

            var notification4 = AssistantChangedNotification.Convert(e.Message);
            if (notification4 != null)
            {
                e.Reply(CCR.OK);

                AssistantChanged?.Invoke(this,
                    new AssistantChangedArgs(notification4.CourseId, notification4.StudentId, notification4.IsAssistant));
            }

            var notification5 = AllIsNoSpeakingNotification.Convert(e.Message);
            if (notification5 != null)
            {
                e.Reply(CCR.OK);

                // Each entry is copied into a new StudentSpeakingState, so handlers receive one
                // args object with the course id and the whole list of per-student states.
                var states = notification5.SundentSpeakingStates;
                var args = new AllSpeakingStateChangedArgs(notification5.CourseId);
                foreach (var state in states)
                {
                    args.StudentSpeakingStates.Add(new StudentSpeakingState(state.StudentId, state.StudentState));
                }

                AllSpeakingStateChanged?.Invoke(this, args);
            }

            var notification6 = TeacherHasLeftNotification.Convert(e.Message);
            if (notification6 != null)
            {
                e.Reply(CCR.OK);

                var courseId = notification6.CourseId;
                // The payload is just the course id string the teacher left.
                TeacherHasLeft?.Invoke(this, courseId);
            }

            var notification7 = SignedUpNotification.Convert(e.Message);
            if (notification7 != null)
            {
                e.Reply(CCR.OK);

                var courseId = notification7.CourseId;
                var studentId = notification7.StudentId;
                var isSignedUp = notification7.IsSignedUp;

                SignedUpStateChanged?.Invoke(this, new SignUpStateChangedArgs(courseId, studentId, isSignedUp));
            }
        }

        public string GetStorageUrl()
        {
            // The URL is worked out by the helper from the current connection; nothing is cached
            // here.
            return StorageUrlHelper.GetCourseStorageServerUrl(_clientLeaf);
        }

        /// <summary>
        /// 进入课程。
        /// </summary>
        /// <param name="courseId">课程ID。</param>
        /// <returns>成功时返回课程信息。</returns>
        public async Task<CourseInfo> EnterClassAsync(string courseId)
        {
            try
            {
                var request = new EnterClassRequest(courseId, _accountId);
                var response = await _clientLeaf.SendAsync(request, 10000);
                // Four error codes map straight to their own CourseResult; note that CourseOverdue
                // becomes CourseHasOverdue. Any other code falls through to the EnterClassResult
                // parse below, and if that also fails the method ends with Fail.
                var error = ResultMessage.Convert(response);
                if (error != null)
                {
                    if (error == CCR.CourseApplyNotPassed)
                    {
                        return new CourseInfo(CourseResult.CourseApplyNotPassed, null, null, null);
                    }
                    if (error == CCR.StartTimeNotArrived)
                    {
                        return new CourseInfo(CourseResult.StartTimeNotArrived, null, null, null);
                    }
                    if (error == CCR.CourseHasEnded)
                    {
                        return new CourseInfo(CourseResult.CourseHasEnded, null, null, null);
                    }
                    if (error == CCR.CourseOverdue)
                    {
                        return new CourseInfo(CourseResult.CourseHasOverdue, null, null, null);
                    }
                }

                var result = EnterClassResult.Convert(response);
                if (result != null)
                {
                    // The chat table holds every student plus the teacher and uses the
                    // conversation id as its table id.
                    var tableData = CreateLocalChatTable(result.ConversationId, result.ConversationName, result.MasterId, result.Students.ToList(),
                        result.Teacher);

                    // Select is not materialized here, so the Student objects are built again each
                    // time the caller enumerates CourseInfo's student list.
                    var students = result.Students.Select(s => new Student
                    {
                        StudentId = s.StudentId,
                        Name = s.Name,
                        IsAssistant = s.IsAssistant,
                        IsNoSpeaking = s.IsNoSpeaking,
                        SmallAvatar = s.SmallAvatar
                    });

                    // On success the chat table and students are filled, the third argument stays
                    // null, and the teacher's state is copied from the reply.
                    return new CourseInfo(CourseResult.Success, tableData, null, students)
                    {
                        TeacherState = result.TeacherState
                    };
                }
            }
            catch (InvalidOperationException inEx)
            {
                // An InvalidOperationException from the send is reported as NetworkDisconnection.
                // Any other exception is logged and falls through to Fail.
                Logger.WriteLineError($"Enter Courses error：{inEx}");
                return new CourseInfo(CourseResult.NetworkDisconnection, null, null, null);

            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Enter Courses error：{ex}");
            }

            return new CourseInfo(CourseResult.Fail, null, null, null);
        }

        /// <summary>
        /// 报名课程。
        /// </summary>
        /// <param name="courseId">课程ID。</param>
        /// <returns>报名结果。</returns>
        public async Task<CourseResult> SignUpCourseAsync(string courseId)
        {
            try
            {
                // Success needs a ResultMessage with CCR.OK. A null response, a reply that is not
                // a ResultMessage, or an unmapped code returns Fail; for example DuplicatedName
                // returns CourseResult.DuplicatedName.
                var request = new SignUpCourseRequest(courseId, _accountId);
                var response = await _clientLeaf.SendAsync(request, 10000);
                if (response != null)
                {
                    var error = ResultMessage.Convert(response);
                    if (error != null)
                    {
                        if (error == CCR.CourseAlreadyStarted)
                        {
                            return CourseResult.CourseAlreadyStarted;
                        }
                        if (error == CCR.CourseSignedUpDeadlineHasBeenUp)
                        {
                            return CourseResult.CourseSignedUpDeadlineHasBeenUp;
                        }
                        if (error == CCR.DuplicatedName)
                        {
                            return CourseResult.DuplicatedName;
                        }
                        if (error == CCR.OK)
                        {
                            return CourseResult.Success;
                        }
                    }
                }
            }
            catch (InvalidOperationException inEx)
            {
                Logger.WriteLineError($"Sign UP error：{inEx}");
                return CourseResult.NetworkDisconnection;

            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Sign UP Course error：{ex}");
            }

            return CourseResult.Fail;
        }

        /// <summary>
        /// 取消报名课程。
        /// </summary>
        /// <param name="courseId">课程ID。</param>
        /// <returns>取消报名结果。</returns>
        public async Task<CourseResult> CancelSignUpCourseAsync(string courseId)
        {
            try
            {
                // Follows the same mapping as SignUpCourseAsync, but only CourseAlreadyStarted and
                // OK are recognised; every other outcome returns Fail.
                var request = new CancelSignedUpCourseRequest(courseId, _accountId);
                var response = await _clientLeaf.SendAsync(request, 10000);
                if (response != null)
                {
                    var error = ResultMessage.Convert(response);
                    if (error != null)
                    {
                        if (error == CCR.CourseAlreadyStarted)
                        {
                            return CourseResult.CourseAlreadyStarted;
                        }
                        if (error == CCR.OK)
                        {
                            return CourseResult.Success;
                        }
                    }
                }
            }
            catch (InvalidOperationException inEx)
            {
                Logger.WriteLineError($"cancel Sign Up error：{inEx}");
                return CourseResult.NetworkDisconnection;

            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"cancel Sign Up error：{ex}");
            }

            return CourseResult.Fail;
        }

        /// <summary>
        /// 取已报名课程列表。
        /// </summary>
        /// <param name="pageIndex">页索引。</param>
        /// <param name="pageSize">页尺寸。</param>
        public async Task<int> GetSignedUpCoursesAsync(int pageIndex, int pageSize)
        {
            try
            {
                var request = new FindSignedUpCoursesRequest(_accountId, pageIndex, pageSize);
                var response = await _clientLeaf.SendAsync(request, 10000);
                var result = GetCoursesSuccess.Convert(response);
                if (result != null)
                {
                    var courses = new List<LocalCourse>();
                    // Sorted by State descending, then by start time newest first. Started courses
                    // are then moved to the end: [S1 started, A, B] becomes A, B, S1. Except and
                    // Union are set operations, so items that are equal under the type's default
                    // equality are output only once.
                    var all = result.Courses.OrderByDescending(c => c.State).ThenByDescending(c => c.StarTime).ToList();
                    var started = all.Where(c => c.State == CourseState.Started).ToList();
                    foreach (var course in all.Except(started).ToList().Union(started))
                    {
                        courses.Add(ConvertCourseMessageToEntity(course));
                    }

                    SignedUpCoursesLoaded?.Invoke(this, courses);

                    // Returns the number of converted courses. -1 means the request failed or the
                    // reply was not a course list, so an empty page (0) can be told apart from a
                    // failure.
                    return courses.Count;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and the method returns -1; no NetworkDisconnection case is
                // made here.
                Logger.WriteLineError($"Get Signed Up Courses error：{ex}");
            }

            return -1;
        }

        /// <summary>
        /// 取开课通知列表。
        /// </summary>
        /// <param name="pageIndex">页索引。</param>
        /// <param name="pageSize">页尺寸。</param>
        public async Task<int> GetNotStartedCoursesAsync(int pageIndex, int pageSize)
        {
            try
            {
                var request = new FindNotStartedCoursesRequest(_accountId, pageIndex, pageSize);
                var response = await _clientLeaf.SendAsync(request, 10000);
                var result = GetCoursesSuccess.Convert(response);
                if (result != null)
                {
                    var courses = new List<LocalCourse>();
                    // Not-started courses are only sorted by start time, newest first, with no
                    // reordering by state.
                    var all = result.Courses.OrderByDescending(c => c.StarTime).ToList();
                    foreach (var course in all)
                    {
                        courses.Add(ConvertCourseMessageToEntity(course));
                    }

                    NotStartedCoursesLoaded?.Invoke(this, courses);

                    // Like GetSignedUpCoursesAsync, returns the count on success and -1 on any
                    // failure, after raising NotStartedCoursesLoaded.
                    return courses.Count;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Get Applied Courses error：{ex}");
            }

            return -1;
        }

        /// <summary>
        /// Start time and deadline are turned into local time with ToLocalTime. The teacher id is
        /// copied into both TeacherId and Teacher.Id, and ConversationId becomes ChatTableId.
        /// </summary>
        private LocalCourse ConvertCourseMessageToEntity(CourseMessage courseMessage)
        {
            return new LocalCourse
            {
                Id = courseMessage.Id,
                Name = courseMessage.Name,
                Information = courseMessage.Information,
                Price = courseMessage.Price,
                State = courseMessage.State,
                StarTime = courseMessage.StarTime.ToLocalTime(),
                Duration = courseMessage.Duration,
                Deadline = courseMessage.Deadline.ToLocalTime(),
                ApplyState = courseMessage.ApplyState,
                TeacherId = courseMessage.TeacherMessage.TeacherId,
                ChatTableId = courseMessage.ConversationId,
                Poster = courseMessage.Poster,
                Teacher = new TeacherInfo
                {
                    Id = courseMessage.TeacherMessage.TeacherId,
                    Name = courseMessage.TeacherMessage.TeacherName,
                    NickName = courseMessage.TeacherMessage.NickName,
                    FirstName = courseMessage.TeacherMessage.FirstName,
                    LastName = courseMessage.TeacherMessage.LastName,
                    SmallAvatar = courseMessage.TeacherMessage.SmallAvatar,
                    Introduction = courseMessage.TeacherMessage.Introduction
                }
            };
        }

        /// <summary>
        /// 设置学生的发言状态。
        /// </summary>
        /// <returns>成功的操作，返回true。</returns>
        public async Task<bool> SetStudentSpeakingStateAsync(string courseId, IEnumerable<string> studentIds, StudentState state, bool isAllNoSpeaking)
        {
            try
            {
                // isAllNoSpeaking is sent alongside the explicit student ids and state; the server
                // decides how they combine.
                var request = new SetStudentSpeakingStateRequest(courseId, _accountId, studentIds, state, isAllNoSpeaking);
                var response = await _clientLeaf.SendAsync(request, 10000);
                var result = ResultMessage.Convert(response);

                // Only a ResultMessage equal to CCR.OK counts as success; any other reply, a null
                // conversion or an exception gives false.
                if (result != null && result == CCR.OK)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Set Assistant error：{ex}");
            }

            return false;
        }

        /// <summary>
        /// 取课程互动通道。
        /// </summary>
        /// <param name="courseId">课程ID。</param>
        public async Task<CourseChannelData> GetCourseChannelsAsync(string courseId)
        {
            try
            {
                // Both MainChannel and DeputyChannel are dereferenced below, so if either is
                // missing an exception is thrown, caught and logged, and the method returns null.
                var request = new FindCourseChannelsRequest(courseId, false);
                var response = await _clientLeaf.SendAsync(request, 10000);
                var result = FindCourseChannelsResult.Convert(response);
                if (result != null)
                {
                    var mainChannel = result.MainChannel;
                    var deputyChannel = result.DeputyChannel;
                    return new CourseChannelData(courseId, new ChannelData(mainChannel.Id, mainChannel.Url),
                        new ChannelData(deputyChannel.Id, deputyChannel.Url), result.CourseLiveMode);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"GetCourseChannelsAsync error：{ex}");
            }

            // null is the only failure signal here, whether the reply did not parse or an
            // exception was thrown.
            return null;
        }

        /// <summary>
        /// 取已报名学生列表。
        /// </summary>
        /// <param name="courseId">课程ID。</param>
        public async Task<IEnumerable<Student>> GetSignedUpStudents(string courseId)
        {
            try
            {
                var request = new FindCourseMembersRequest(courseId);
                var response = await _clientLeaf.SendAsync(request, 10000);
                var result = FindCourseMembersResult.Convert(response);
                if (result != null)
                {
                    // Unlike the student list from EnterClassAsync, SmallAvatar is not copied
                    // here. The list is materialized before it is returned.
                    return result.Students.Select(s => new Student { StudentId = s.StudentId, Name = s.Name, IsAssistant = s.IsAssistant, IsNoSpeaking = s.IsNoSpeaking }).ToList();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"GetCourseChannelsAsync error：{ex}");
            }

            // Failure and a course with no signed-up students both produce an empty list.
            return new List<Student>();
        }

        #endregion

        public void Dispose()
        {
            // The account id is reset so later requests no longer carry the old identity.
            _accountId = string.Empty;

            // The null check lets Dispose run before Initialize, or a second time, without
            // throwing.
            if (_clientLeaf != null)
            {
                _clientLeaf.MessageArrived -= OnMessageArrived;
            }

            _clientLeaf = null;
        }

        /// <summary>
        /// Builds the course's group chat table from the enter-class reply.
        /// </summary>
        private LocalChatTable CreateLocalChatTable(string tableId, string tableName, string masterId, List<StudentMessage> students, TeacherMessage teacher)
        {
            // Each student becomes a member row tied to tableId.
            var tableMembers =
                students.Select(m => new LocalTableMember
                {
                    MemberId = m.StudentId,
                    MemberName = m.Name,
                    TableId = tableId,
                    SmallAvatar = m.SmallAvatar
                }).ToList();

            // The teacher is added last, so three students give four members with the teacher at
            // the end.
            tableMembers.Add(new LocalTableMember
            {
                MemberId = teacher.TeacherId,
                MemberName = teacher.TeacherName,
                TableId = tableId,
                SmallAvatar = teacher.SmallAvatar
            });

            // Marked as both a group and a course table; LastUpdateTime is the local time when the
            // table is created.
            return new LocalChatTable(tableMembers) { Id = tableId, Name = tableName, IsGroup = true, MasterId = masterId, LastUpdateTime = DateTime.Now, IsCourse = true };
        }
    }
}
