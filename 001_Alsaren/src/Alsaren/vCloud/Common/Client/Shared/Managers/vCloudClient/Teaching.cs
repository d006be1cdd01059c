/*
 * Wraps a ClientLeaf connection to provide course operations for both teachers and students. Each
 * async request method builds one protocol request, awaits SendAsync, and maps the reply through
 * the Convert methods into a CourseResult, bool, count or data object. Server-pushed notifications
 * arrive through the MessageArrived handler subscribed in Initialize, which answers each
 * recognised one with CCR.OK and re-raises it as one of the public events. Both paths share
 * _accountId and _clientLeaf, so Initialize must run before any request, and Dispose detaches the
 * handler and clears both fields. Every request method catches all exceptions, logs them and
 * returns a failure value; those whose result carries a CourseResult report
 * InvalidOperationException as NetworkDisconnection.
 */
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Client;
using Alsaren.vCloud.Protocol.Messages.Client.Training;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient
{
    /// <summary>
    /// Implements ITeaching, ICourse and IFeature over a single ClientLeaf, so the teacher-side
    /// operations and the student sign-up operations use the same account id and the same
    /// notification handler.
    /// </summary>
    public class Teaching : ITeaching, ICourse, IFeature, IDisposable
    {
        #region Fields
        /// <summary>
        /// Account id of the current user, set by Initialize and sent as the teacher or student id
        /// in the requests that need one; Dispose resets it to an empty string.
        /// </summary>
        private string _accountId;
        /// <summary>
        /// Connection that every request goes through and whose MessageArrived event feeds
        /// OnMessageArrived. It is null before Initialize and after Dispose, and in that state the
        /// SendAsync calls throw inside each method's try block, so the method ends in its generic
        /// failure result.
        /// </summary>
        private ClientLeaf _clientLeaf;
        #endregion Fields

        #region Explicit Implementations

        #region ITeaching

        /// <summary>
        /// 课程状态更改event
        /// </summary>
        public event EventHandler<CourseStateChangedArgs> CourseStateChanged;
        /// <summary>
        /// 学生发言状态改变event
        /// </summary>
        public event EventHandler<SpeakingStateChangedArgs> SpeakingStateChanged;
        /// <summary>
        /// 所有学生发言状态变化event
        /// </summary>
        public event EventHandler<AllSpeakingStateChangedArgs> AllSpeakingStateChanged;
        /// <summary>
        /// 学生助理更改event     
        /// </summary>
        public event EventHandler<AssistantChangedArgs> AssistantChanged;
        /// <summary>
        /// 已报课的课程已加载event
        /// </summary>
        public event EventHandler<IList<LocalCourse>> AppliedCoursesLoaded;
        /// <summary>
        /// 课程数据变化event
        /// </summary>
        public event EventHandler<CourseChannelChangedArgs> CourseChannelDataChanged;
        /// <summary>
        /// 课程报名状态变更event
        /// </summary>
        public event EventHandler<SignUpStateChangedArgs> SignedUpStateChanged;
        /// <summary>
        /// 课程终端变化event
        /// </summary>
        public event EventHandler<CourseChannelChangedArgs> CourseTerminalChanged;
        /// <summary>
        /// 老师离开课堂event
        /// </summary>
        public event EventHandler<string> TeacherHasLeft;

        /// <summary>
        /// 初始化Teaching
        /// </summary>
        /// <param name="accountId">当前账户Id</param>
        /// <param name="clientLeaf"></param>
        public void Initialize(string accountId, ClientLeaf clientLeaf)
        {
            // Initialize must run before any other member, because every request and GetStorageUrl
            // read these two fields.
            _accountId = accountId;
            _clientLeaf = clientLeaf;
            // This subscription is what makes the notification events fire. Calling Initialize
            // again without Dispose adds another subscription, and each notification is then
            // answered and raised once per subscription. Dispose only detaches from the leaf
            // stored last.
            _clientLeaf.MessageArrived += OnMessageArrived;
        }

        public string GetStorageUrl()
        {
            // The URL comes from StorageUrlHelper using the current leaf; there is no try block,
            // so any exception from the helper reaches the caller.
            return StorageUrlHelper.GetCourseStorageServerUrl(_clientLeaf);
        }

        /// <summary>
        /// 指定课程申请
        /// </summary>
        /// <param name="course">课程</param>
        /// <returns>课程申请结果</returns>
        public async Task<ApplyCourseResult> ApplyCourseAsync(LocalCourse course)
        {
            try
            {
                // Only the account id is filled in; the other teacher fields are empty strings and
                // the last argument is null, so the teacher is identified by id alone.
                var teacher = new TeacherMessage(_accountId, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null);
                // The course id is sent as an empty string and both state integers as 0; the id of
                // the new course is read back from the success reply. Start time and deadline go
                // out in UTC, and ConvertCourseMessageToEntity turns them back to local time when
                // courses are loaded.
                ApplyCourseRequest request = new ApplyCourseRequest(new CourseMessage(string.Empty, course.Name, course.Information, course.Price, 0, course.StarTime.ToUniversalTime(), course.Duration,
                    course.Deadline.ToUniversalTime(), 0, teacher, string.Empty, course.Poster, course.StudentIds));
                // A null response skips both conversions below and ends in Fail.
                Message response = await _clientLeaf.SendAsync(request);
                if (response != null)
                {
                    // The reply is first tried as ApplyCourseSuccess; it is read as a
                    // ResultMessage only when that conversion gives null.
                    ApplyCourseSuccess success = ApplyCourseSuccess.Convert(response);
                    if (success != null)
                    {
                        return new ApplyCourseResult(success.CourseId, success.ConversationId, CourseResult.Success);
                    }
                    ResultMessage result = ResultMessage.Convert(response);
                    // DuplicatedName is the only result code mapped here; any other code falls
                    // through to Fail with empty ids.
                    if (result != null && result == CCR.DuplicatedName)
                    {
                        return new ApplyCourseResult(string.Empty, string.Empty, CourseResult.DuplicatedName);
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                // An InvalidOperationException is reported as NetworkDisconnection, separately
                // from Fail; every other exception is logged and falls through to the Fail result
                // below.
                Logger.WriteLineError($"Apply Course error：{ex}");
                return new ApplyCourseResult(string.Empty, string.Empty, CourseResult.NetworkDisconnection);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Apply Course error：{ex}");
            }
            // Reached on a null response, an unmatched reply or any other exception; the ids are
            // empty strings, not null.
            return new ApplyCourseResult(string.Empty, string.Empty, CourseResult.Fail);
        }

        /// <summary>
        /// 更新课程
        /// </summary>
        /// <param name="course">课程</param>
        /// <returns>课程操作结果</returns>
        public async Task<CourseResult> UpdateCourseAsync(LocalCourse course)
        {
            try
            {
                // As in ApplyCourseAsync, the teacher is sent with the account id only.
                var teacher = new TeacherMessage(_accountId, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null);

                // Unlike the apply request, this carries the existing course id and the current
                // State and ApplyState cast to int, so the whole edited course is sent; times
                // again go out in UTC.
                ChangeCourseInfoRequest request = new ChangeCourseInfoRequest(new CourseMessage(course.Id, course.Name, course.Information, course.Price,
                    (int)course.State, course.StarTime.ToUniversalTime(), course.Duration, course.Deadline.ToUniversalTime(), (int)course.ApplyState, teacher, string.Empty, course.Poster, course.StudentIds));
                // A null response skips the code checks and returns Fail.
                Message response = await _clientLeaf.SendAsync(request);
                if (response != null)
                {
                    ResultMessage result = ResultMessage.Convert(response);
                    if (result != null)
                    {
                        // The codes are compared in a fixed order and the first match wins. For
                        // example, a reply equal to CCR.CourseAlreadyStarted returns
                        // CourseAlreadyStarted without reaching the OK check, and a code not
                        // listed leaves the chain and ends in Fail.
                        if (result == CCR.DuplicatedName)
                        {
                            return CourseResult.DuplicatedName;
                        }
                        if (result == CCR.CourseAlreadyStarted)
                        {
                            return CourseResult.CourseAlreadyStarted;
                        }
                        if (result == CCR.CourseHasApprovedOrInApproval)
                        {
                            return CourseResult.CourseHasApprovedOrInApproval;
                        }
                        if (result == CCR.OK)
                        {
                            return CourseResult.Success;
                        }
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                Logger.WriteLineError($"Update Course error：{ex}");
                return CourseResult.NetworkDisconnection;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Update Course error：{ex}");
            }
            return CourseResult.Fail;
        }

        /// <summary>
        /// 更新课程状态
        /// </summary>
        /// <param name="courseId">课程Id</param>
        /// <param name="state">课程状态</param>
        /// <returns>课程操作结果</returns>
        public async Task<CourseResult> UpdateCourseStateAsync(string courseId, CourseState state)
        {
            try
            {
                // Only the course id and the target state are sent; no account id is included,
                // unlike the apply and update requests.
                ChangeCourseStateRequest request = new ChangeCourseStateRequest(courseId, state);
                Message response = await _clientLeaf.SendAsync(request);
                if (response != null)
                {
                    ResultMessage result = ResultMessage.Convert(response);
                    if (result != null)
                    {
                        // Only CourseAlreadyStarted and OK are mapped; every other code becomes
                        // Fail.
                        if (result == CCR.CourseAlreadyStarted)
                        {
                            return CourseResult.CourseAlreadyStarted;
                        }
                        if (result == CCR.OK)
                        {
                            return CourseResult.Success;
                        }
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                Logger.WriteLineError($"Update state error：{ex}");
                return CourseResult.NetworkDisconnection;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Update state error：{ex}");
            }
            return CourseResult.Fail;
        }

        /// <summary>
        /// 更新课程申请状态
        /// </summary>
        /// <param name="courseId">课程Id</param>
        /// <param name="applyState">课程申请状态</param>
        /// <returns>更新是否成功</returns>
        public async Task<bool> UpdateCourseApplyStateAsync(string courseId, ApplyState applyState)
        {
            try
            {
                // This method returns a bool and has no InvalidOperationException branch, so a
                // connection failure and a rejected change both yield false.
                ChangeCourseApplyStateRequest request = new ChangeCourseApplyStateRequest(courseId, applyState);
                Message response = await _clientLeaf.SendAsync(request);
                if (response != null)
                {
                    ResultMessage result = ResultMessage.Convert(response);
                    if (result != null)
                    {
                        // Only CCR.OK counts as success; a null response or any other code returns
                        // false.
                        if (result == CCR.OK)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Update applystate error：{ex}");
            }
            return false;
        }

        /// <summary>
        /// 删除课程
        /// </summary>
        /// <param name="courseId">课程Id</param>
        /// <returns>课程操作结果</returns>
        public async Task<CourseResult> DeleteCourseAsync(string courseId)
        {
            try
            {
                // The single course id is wrapped in this request; success needs the reply to
                // equal CCR.OK.
                DeleteAppliedCoursesRequest request = new DeleteAppliedCoursesRequest(courseId);
                Message response = await _clientLeaf.SendAsync(request);
                if (response != null)
                {
                    ResultMessage result = ResultMessage.Convert(response);
                    if (result != null)
                    {
                        // CourseAlreadyStarted is reported separately from other rejections, which
                        // become Fail.
                        if (result == CCR.CourseAlreadyStarted)
                        {
                            return CourseResult.CourseAlreadyStarted;
                        }
                        if (result == CCR.OK)
                        {
                            return CourseResult.Success;
                        }
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                Logger.WriteLineError($"Delete Course error：{ex}");
                return CourseResult.NetworkDisconnection;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Delete Course error：{ex}");
            }
            return CourseResult.Fail;
        }

        /// <summary>
        /// 获取已报课程
        /// </summary>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">单页最大值</param>
        /// <param name="keyWord">关键字</param>
        /// <param name="filters">过滤器</param>
        /// <returns>成功返回查询到的课程数量，失败返回-1</returns>
        public async Task<int> GetAppliedCoursesAsync(int pageIndex, int pageSize, string keyWord, IEnumerable<CourseFilter> filters)
        {
            try
            {
                // Courses are looked up with the current account as teacher; paging, keyword and
                // filters are passed through unchanged.
                FindCoursesByTeacherRequest request = new FindCoursesByTeacherRequest(_accountId, pageIndex, pageSize, keyWord, filters);
                // If the reply does not convert to GetCoursesSuccess, the method returns -1
                // without raising AppliedCoursesLoaded.
                GetCoursesSuccess result = GetCoursesSuccess.Convert(await _clientLeaf.SendAsync(request));
                if (result != null)
                {
                    List<LocalCourse> courses = new List<LocalCourse>();
                    // Courses are ordered by start time, latest first, before conversion. For
                    // example, start times 08:00, 14:00 and 10:00 on the same day come out as
                    // 14:00, 10:00, 08:00.
                    foreach (CourseMessage c in result.Courses.OrderByDescending(c => c.StarTime))
                    {
                        courses.Add(ConvertCourseMessageToEntity(c));
                    }
                    // The loaded list is delivered only through AppliedCoursesLoaded, and the
                    // return value carries just its count. An empty page still raises the event
                    // with an empty list and returns 0, so 0 means success with no courses while
                    // -1 means failure.
                    AppliedCoursesLoaded?.Invoke(this, courses);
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
        /// 进入课堂
        /// </summary>
        /// <param name="courseId">课程Id</param>
        /// <returns>进入课堂结果</returns>
        public async Task<CourseInfo> EnterClassAsync(string courseId)
        {
            try
            {
                // The same response is read twice: first as a ResultMessage to catch the known
                // refusal codes, then as an EnterClassResult.
                Message response = await _clientLeaf.SendAsync(new EnterClassRequest(courseId, _accountId));
                ResultMessage result = ResultMessage.Convert(response);
                if (result != null)
                {
                    // Each refusal code maps to a CourseInfo with the matching CourseResult and no
                    // table or students; CourseOverdue maps to CourseHasOverdue. A ResultMessage
                    // with any other code is not handled here and goes on to the EnterClassResult
                    // check.
                    if (result == CCR.CourseApplyNotPassed)
                    {
                        return new CourseInfo(CourseResult.CourseApplyNotPassed, null, null, null);
                    }
                    if (result == CCR.StartTimeNotArrived)
                    {
                        return new CourseInfo(CourseResult.StartTimeNotArrived, null, null, null);
                    }
                    if (result == CCR.CourseHasEnded)
                    {
                        return new CourseInfo(CourseResult.CourseHasEnded, null, null, null);
                    }
                    if (result == CCR.CourseOverdue)
                    {
                        return new CourseInfo(CourseResult.CourseHasOverdue, null, null, null);
                    }
                }

                EnterClassResult enterResult = EnterClassResult.Convert(response);
                if (enterResult != null)
                {
                    // The chat table uses the conversation id, name and master id, with every
                    // student plus the teacher as members; see CreateLocalChatTable.
                    LocalChatTable table = CreateLocalChatTable(enterResult.ConversationId, enterResult.ConversationName, enterResult.MasterId, enterResult.Students.ToList(), enterResult.Teacher);
                    // Select is not materialized, so each enumeration by the caller creates new
                    // Student objects. The avatar value is copied as given; unlike
                    // GetSignedUpStudents, no default avatar replaces an empty one.
                    IEnumerable<Student> students = enterResult.Students.Select(s => new Student { StudentId = s.StudentId, Name = s.Name, IsAssistant = s.IsAssistant, IsNoSpeaking = s.IsNoSpeaking, SmallAvatar = s.SmallAvatar });
                    // TeacherState is set through the initializer, and the third constructor
                    // argument is null on this path.
                    return new CourseInfo(CourseResult.Success, table, null, students) { TeacherState = enterResult.TeacherState };
                }
            }
            catch (InvalidOperationException ex)
            {
                Logger.WriteLineError($"Enter Course error：{ex}");
                return new CourseInfo(CourseResult.NetworkDisconnection, null, null, null);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Enter Courses error：{ex}");
            }
            // Returned when neither a refusal code nor an EnterClassResult was recognised, or
            // after any exception other than InvalidOperationException.
            return new CourseInfo(CourseResult.Fail, null, null, null);
        }

        /// <summary>
        /// 激活课程
        /// </summary>
        /// <param name="courseId">课程Id</param>
        /// <returns>课程激活结果</returns>
        public async Task<CourseStartedInfo> StartCourseAsync(string courseId, ChannelDescription courseLiveMode)
        {
            try
            {
                // The live mode chosen by the caller is sent together with the course id and the
                // account id.
                StartCourseRequest request = new StartCourseRequest(courseId, _accountId, courseLiveMode);
                StartCourseResult result = StartCourseResult.Convert(await _clientLeaf.SendAsync(request));
                if (result != null)
                {
                    // A reply with a null or empty channel id is read as BeforeCourseNotEnd, not
                    // as a failure; only a non-empty id yields Success with channel data.
                    if (string.IsNullOrEmpty(result.Id))
                    {
                        return new CourseStartedInfo(CourseResult.BeforeCourseNotEnd, null, result.CourseId);
                    }
                    // The download URL goes through the constructor and the upload URL through the
                    // initializer. The reply's CourseId is returned here, while the error paths
                    // below echo the courseId argument.
                    ChannelData channelData = new ChannelData(result.Id, result.DownLoadUrl) { UpLoadUrl = result.UpLoadUrl };
                    return new CourseStartedInfo(CourseResult.Success, channelData, result.CourseId);
                }
            }
            catch (InvalidOperationException ex)
            {
                Logger.WriteLineError($"Start Course error：{ex}");
                return new CourseStartedInfo(CourseResult.NetworkDisconnection, null, courseId);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Start Courses error：{ex}");
            }
            return new CourseStartedInfo(CourseResult.Fail, null, courseId);
        }

        /// <summary>
        /// 结束课程
        /// </summary>
        /// <param name="courseId">课程Id</param>
        /// <returns>课程操作结果</returns>
        public async Task<CourseResult> FinishCourseAsync(string courseId)
        {
            try
            {
                // Only the course id is sent.
                FinishCourseRequest request = new FinishCourseRequest(courseId);
                ResultMessage result = ResultMessage.Convert(await _clientLeaf.SendAsync(request));
                if (result != null)
                {
                    // CourseNotStart and OK are the only mapped codes; others become Fail.
                    if (result == CCR.CourseNotStart)
                    {
                        return CourseResult.CourseNotStart;
                    }
                    if (result == CCR.OK)
                    {
                        return CourseResult.Success;
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                Logger.WriteLineError($"Finish Course error：{ex}");
                return CourseResult.NetworkDisconnection;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Finish Courses error：{ex}");
            }
            return CourseResult.Fail;
        }

        /// <summary>
        /// 指定/取消助理
        /// </summary>
        /// <param name="courseId">课程Id</param>
        /// <param name="assistantId">学生Id</param>
        /// <param name="isAppoint">是否指定，false为取消</param>
        /// <returns>操作是否成功</returns>
        public async Task<bool> AppointOrCancelAssistantAsync(string courseId, string assistantId, bool isAppoint)
        {
            try
            {
                // One request serves both directions: isAppoint true appoints assistantId and
                // false cancels. Only CCR.OK counts as success; any other code, a null reply or an
                // exception returns false.
                AppointOrCancelAssistantRequest request = new AppointOrCancelAssistantRequest(courseId, assistantId, isAppoint);
                ResultMessage result = ResultMessage.Convert(await _clientLeaf.SendAsync(request));
                if (result != null)
                {
                    if (result == CCR.OK)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Set Assistant error：{ex}");
            }
            return false;
        }

        /// <summary>
        /// 设置学生发言状态
        /// </summary>
        /// <param name="courseId">课程Id</param>
        /// <param name="studentIds">学生Ids</param>
        /// <param name="state">发言状态</param>
        /// <param name="isAllNoSpeaking">全体不发言</param>
        /// <returns>操作是否成功</returns>
        public async Task<bool> SetStudentSpeakingStateAsync(string courseId, IEnumerable<string> studentIds, StudentState state, bool isAllNoSpeaking)
        {
            try
            {
                // The request bundles the course, the sending account, the target student ids, the
                // new state and the all-students flag; the method reports only whether the reply
                // equals CCR.OK.
                SetStudentSpeakingStateRequest request = new SetStudentSpeakingStateRequest(courseId, _accountId, studentIds, state, isAllNoSpeaking);
                ResultMessage result = ResultMessage.Convert(await _clientLeaf.SendAsync(request));
                if (result != null)
                {
                    if (result == CCR.OK)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Set StudentSpeaking error：{ex}");
            }
            return false;
        }

        /// <summary>
        /// 获取课程频道
        /// </summary>
        /// <param name="courseId">课程Id</param>
        /// <returns>课程频道</returns>
        public async Task<CourseChannelData> GetCourseChannelsAsync(string courseId)
        {
            try
            {
                // The second request argument is true here and false in
                // GetCourseChannelsByStudentAsync; the two methods are otherwise the same.
                FindCourseChannelsResult channels = FindCourseChannelsResult.Convert(await _clientLeaf.SendAsync(new FindCourseChannelsRequest(courseId, true)));
                if (channels != null)
                {
                    ChannelMessage mainChannel = channels.MainChannel;
                    ChannelMessage deputyChannel = channels.DeputyChannel;
                    // The main and deputy channel ids and URLs are read from the reply together
                    // with the live mode. Any failure returns null, not an empty
                    // CourseChannelData.
                    return new CourseChannelData(courseId, new ChannelData(mainChannel.Id, mainChannel.Url), new ChannelData(deputyChannel.Id, deputyChannel.Url), channels.CourseLiveMode);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"GetCourseChannelsAsync error：{ex}");
            }
            return null;
        }

        /// <summary>
        /// 获取学生课程频道
        /// </summary>
        /// <param name="courseId">课程Id</param>
        /// <returns>课程频道</returns>
        public async Task<CourseChannelData> GetCourseChannelsByStudentAsync(string courseId)
        {
            try
            {
                // Same as GetCourseChannelsAsync except that the request flag is false.
                FindCourseChannelsResult channels = FindCourseChannelsResult.Convert(await _clientLeaf.SendAsync(new FindCourseChannelsRequest(courseId, false)));
                if (channels != null)
                {
                    ChannelMessage mainChannel = channels.MainChannel;
                    ChannelMessage deputyChannel = channels.DeputyChannel;
                    return new CourseChannelData(courseId, new ChannelData(mainChannel.Id, mainChannel.Url), new ChannelData(deputyChannel.Id, deputyChannel.Url), channels.CourseLiveMode);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"GetCourseChannelsByStudentAsync error：{ex}");
            }
            return null;
        }

        /// <summary>
        /// GetSignedUpStudents
        /// </summary>
        /// <param name="courseId">课程Id</param>
        /// <returns>获取报名的学生</returns>
        public async Task<IEnumerable<Student>> GetSignedUpStudents(string courseId)
        {
            try
            {
                FindCourseMembersResult studentResult = FindCourseMembersResult.Convert(await _clientLeaf.SendAsync(new FindCourseMembersRequest(courseId)));
                if (studentResult != null)
                {
                    // ToList materializes the projection inside the try block, so the
                    // default-avatar substitution runs once here. An empty SmallAvatar is replaced
                    // by LoadImageHelper.LoadDefaultUserAvatar, and Any() is called on SmallAvatar
                    // directly, so it has to be a non-null sequence.
                    return studentResult.Students.Select(s => new Student
                    {
                        StudentId = s.StudentId,
                        Name = s.Name,
                        IsAssistant = s.IsAssistant,
                        IsNoSpeaking = s.IsNoSpeaking,
                        SmallAvatar = s.SmallAvatar.Any() ? s.SmallAvatar : LoadImageHelper.LoadDefaultUserAvatar(),
                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"GetCourseChannelsAsync error：{ex}");
            }
            // On any failure an empty list is returned, so callers cannot tell a failed lookup
            // from a course with no students.
            return new List<Student>();
        }

        /// <summary>
        /// 请求更换终端
        /// </summary>
        /// <param name="courseId">课程Id</param>
        /// <param name="terminalId">终端Id</param>
        /// <returns>结果</returns>
        public async Task<bool> ChangeTerminalAsync(string courseId, string terminalId)
        {
            try
            {
                ChangeTerminalRequest request = new ChangeTerminalRequest(courseId, terminalId);
                // Only CCR.OK counts as success. This method returns only a bool; channel data
                // after a terminal change is raised separately by OnMessageArrived through
                // CourseTerminalChanged when that notification arrives.
                ResultMessage result = ResultMessage.Convert(await _clientLeaf.SendAsync(request));
                if (result != null)
                {
                    if (result == CCR.OK)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"ChangeTerminalAsync error：{ex}");
            }
            return false;
        }

        /// <summary>
        /// 请求主动离开课堂
        /// </summary>
        /// <param name="courseId">课程Id</param>
        /// <returns>结果</returns>
        public async Task<bool> LeaveClass(string courseId)
        {
            try
            {
                // Only the course id is sent; the account id is not included.
                LeaveClassRequest request = new LeaveClassRequest(courseId);
                ResultMessage result = ResultMessage.Convert(await _clientLeaf.SendAsync(request));
                if (result != null)
                {
                    if (result == CCR.OK)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"LeaveClass error：{ex}");
            }
            return false;
        }

        #endregion ITeaching

        #region ICourse

        /// <summary>
        /// 报名课程
        /// </summary>
        /// <param name="courseId">课程Id</param>
        /// <returns>课程操作结果</returns>
        public async Task<CourseResult> SubscribeCourseAsync(string courseId)
        {
            try
            {
                // Signs the current account up for the course.
                SignUpCourseRequest request = new SignUpCourseRequest(courseId, _accountId);
                Message response = await _clientLeaf.SendAsync(request);
                if (response != null)
                {
                    ResultMessage result = ResultMessage.Convert(response);
                    if (result != null)
                    {
                        // Four codes are mapped in order: CourseAlreadyStarted,
                        // CourseSignedUpDeadlineHasBeenUp, DuplicatedName and OK. Any other code
                        // becomes Fail.
                        if (result == CCR.CourseAlreadyStarted)
                        {
                            return CourseResult.CourseAlreadyStarted;
                        }
                        if (result == CCR.CourseSignedUpDeadlineHasBeenUp)
                        {
                            return CourseResult.CourseSignedUpDeadlineHasBeenUp;
                        }
                        if (result == CCR.DuplicatedName)
                        {
                            return CourseResult.DuplicatedName;
                        }
                        if (result == CCR.OK)
                        {
                            return CourseResult.Success;
                        }
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                Logger.WriteLineError($"Sign up course error：{ex}");
                return CourseResult.NetworkDisconnection;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Sign up course error：{ex}");
            }
            return CourseResult.Fail;
        }

        /// <summary>
        /// Cancels the current account's sign-up. Only a started course is reported apart from
        /// Fail, and InvalidOperationException becomes NetworkDisconnection as in the other
        /// CourseResult methods.
        /// </summary>
        public async Task<CourseResult> UnSubscribeCourseAsync(string courseId)
        {
            try
            {
                CancelSignedUpCourseRequest request = new CancelSignedUpCourseRequest(courseId, _accountId);
                Message response = await _clientLeaf.SendAsync(request);
                if (response != null)
                {
                    ResultMessage result = ResultMessage.Convert(response);
                    if (result != null)
                    {
                        if (result == CCR.CourseAlreadyStarted)
                        {
                            return CourseResult.CourseAlreadyStarted;
                        }
                        if (result == CCR.OK)
                        {
                            return CourseResult.Success;
                        }
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                Logger.WriteLineError($"cancel Sign up course error：{ex}");
                return CourseResult.NetworkDisconnection;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Cancel sign up course error：{ex}");
            }
            return CourseResult.Fail;
        }

        #endregion ICourse
        #endregion Explicit Implementations

        /// <summary>
        /// Builds a LocalCourse from a server message, converting start time and deadline from UTC
        /// to local time to mirror the ToUniversalTime calls made before sending. TeacherMessage is
        /// read for both TeacherId and the nested TeacherInfo, so the message must carry a non-null
        /// TeacherMessage.
        /// </summary>
        private LocalCourse ConvertCourseMessageToEntity(CourseMessage courseMessage) =>
            new LocalCourse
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
                },
                StudentIds = courseMessage.StudentIds
            };

        /// <summary>
        /// Members are every student followed by the teacher as the last entry, all tagged with
        /// tableId; for example, 3 students give 4 members with the teacher at index 3. The table
        /// is marked as a group course table, with LastUpdateTime set to the local current time.
        /// </summary>
        private LocalChatTable CreateLocalChatTable(string tableId, string tableName, string masterId, List<StudentMessage> students, TeacherMessage teacher)
        {
            List<LocalTableMember> members = students.Select(m => new LocalTableMember { MemberId = m.StudentId, MemberName = m.Name, TableId = tableId, SmallAvatar = m.SmallAvatar }).ToList();
            members.Add(new LocalTableMember { MemberId = teacher.TeacherId, MemberName = teacher.TeacherName, TableId = tableId, SmallAvatar = teacher.SmallAvatar });
            return new LocalChatTable(members)
            {
                Id = tableId,
                Name = tableName,
                IsGroup = true,
                MasterId = masterId,
                LastUpdateTime = DateTime.Now,
                IsCourse = true
            };
        }

        /// <summary>
        /// Every converter is tried on every message: the blocks are independent ifs, so each one
        /// runs whether or not an earlier one matched. Each match is answered with CCR.OK before
        /// its event is raised, and a message that matches none gets no reply from this handler.
        /// </summary>
        private void OnMessageArrived(object sender, MessageArrivedEventArgs e)
        {
            CourseStateChangedNotification stateNotification = CourseStateChangedNotification.Convert(e.Message);
            if (stateNotification != null)
            {
                // The reply is sent before the event is raised, so it does not wait on
                // subscribers, and it is sent even when no handler is attached.
                e.Reply(CCR.OK);
                CourseStateChanged?.Invoke(this, new CourseStateChangedArgs(stateNotification.CourseId, stateNotification.State));
            }

            SpeakingStateChangeNotification speakNotification = SpeakingStateChangeNotification.Convert(e.Message);
            if (speakNotification != null)
            {
                e.Reply(CCR.OK);
                SpeakingStateChanged?.Invoke(this, new SpeakingStateChangedArgs(speakNotification.CourseId, speakNotification.StudentId, speakNotification.StudentState));
            }

            AllIsNoSpeakingNotification allNoSpeaking = AllIsNoSpeakingNotification.Convert(e.Message);
            if (allNoSpeaking != null)
            {
                e.Reply(CCR.OK);
                IEnumerable<StudnetSpeakingStateMessage> students = allNoSpeaking.SundentSpeakingStates;
                AllSpeakingStateChangedArgs args = new AllSpeakingStateChangedArgs(allNoSpeaking.CourseId);
                // One StudentSpeakingState is added per entry before AllSpeakingStateChanged is
                // raised, so subscribers see the complete set.
                foreach (StudnetSpeakingStateMessage m in students) { args.StudentSpeakingStates.Add(new StudentSpeakingState(m.StudentId, m.StudentState)); }
                AllSpeakingStateChanged?.Invoke(this, args);
            }

            AssistantChangedNotification assistantNotification = AssistantChangedNotification.Convert(e.Message);
            if (assistantNotification != null)
            {
                e.Reply(CCR.OK);
                AssistantChanged?.Invoke(this, new AssistantChangedArgs(assistantNotification.CourseId, assistantNotification.StudentId, assistantNotification.IsAssistant));
            }

            CourseStartedNotification start = CourseStartedNotification.Convert(e.Message);
            if (start != null)
            {
                // The notification is answered even when it carries no channel. The event is
                // raised only when Channel is non-null, and only the channel id and URL are passed
                // on.
                e.Reply(CCR.OK);
                ChannelMessage channel = start.Channel;
                if (channel != null)
                {
                    ChannelData data = new ChannelData(channel.Id, channel.Url);
                    CourseChannelDataChanged?.Invoke(this, new CourseChannelChangedArgs(start.CourseId, data, start.CourseLiveMode));
                }
            }

            CourseTerminalChangeNotification ct = CourseTerminalChangeNotification.Convert(e.Message);
            if (ct != null)
            {
                e.Reply(CCR.OK);
                // For a terminal change only the deputy channel is forwarded, under the same null
                // rule as the course-started case above.
                ChannelMessage channel = ct.DeputyChannel;
                if (channel != null)
                {
                    ChannelData data = new ChannelData(channel.Id, channel.Url);
                    CourseTerminalChanged?.Invoke(this, new CourseChannelChangedArgs(ct.CourseId, data, ct.CourseLiveMode));
                }
            }

            TeacherHasLeftNotification teacherHasLeft = TeacherHasLeftNotification.Convert(e.Message);
            if (teacherHasLeft != null)
            {
                // This is the only notification logged on arrival.
                Logger.WriteLineInfo("Receive TeacherHasLeftNotification");
                e.Reply(CCR.OK);
                var tmpCourseId = teacherHasLeft.CourseId;
                TeacherHasLeft?.Invoke(this, tmpCourseId);
            }

            SignedUpNotification signedUp = SignedUpNotification.Convert(e.Message);
            if (signedUp != null)
            {
                e.Reply(CCR.OK);
                // The course id, student id and sign-up flag are copied out and passed on through
                // SignedUpStateChanged.
                string course = signedUp.CourseId, student = signedUp.StudentId;
                bool isSignedUp = signedUp.IsSignedUp;
                SignedUpStateChanged?.Invoke(this, new SignUpStateChangedArgs(course, student, isSignedUp));
            }
        }

        public void Dispose()
        {
            // Clears the account and detaches the handler from the leaf stored by Initialize, so
            // later notifications raise no events. A second call finds _clientLeaf null and skips
            // the unsubscribe. After this, request methods fail inside their try blocks and return
            // their failure values.
            _accountId = string.Empty;
            if (_clientLeaf != null)
            {
                _clientLeaf.MessageArrived -= OnMessageArrived;
            }
            _clientLeaf = null;
        }
    }
}
