/*
 * Keeps a client-side list of a teacher's applied courses in step with the server and the local
 * database, and forwards teaching requests to VCloudClientManager.Teaching. Server notifications
 * subscribed in the constructor merge loaded courses and state changes into the NotificationList,
 * whose changes are re-raised as AppliedCourseCollectionChanged. Applying a course goes through
 * validation, an optional poster upload and the server call, and only then through StoreCourse and
 * the list. Paging state is shared by RefreshAppliedCoursesAsync, ShowMoreAppliedCourseAsync and
 * the load handler, and the id saved by StartCourseAsync gates terminal changes until
 * FinishCourseAsync clears it. A separate pair of locked dictionaries tracks video viewers and
 * finishing users in memory.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Training
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    using Alsaren.IUS.Common;
    using Alsaren.IUS.Common.Log;
    using Alsaren.IUS.Common.Network.Tcp;
    using Alsaren.vCloud.Common.Client.Shared.Common.Args;
    using Alsaren.vCloud.Common.Client.Shared.Common.Controls;
    using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
    using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
    using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
    using Alsaren.vCloud.Common.Storage;
    using Alsaren.vCloud.Protocol.Infrastructures;

    /// <summary>
    /// Defines the <see cref="TeachingManager" />
    /// </summary>
    public class TeachingManager : CourseManagerBase, ITeachingManager
    {
        /// <summary>
        /// Defines the _appliedCourses
        /// </summary>
        private readonly NotificationList<LocalCourse> _appliedCourses;

        /// <summary>
        /// Defines the _isRefresh
        /// </summary>
        private bool _isRefresh;

        /// <summary>
        /// Defines the _pageIndex
        /// </summary>
        private int _pageIndex;

        /// <summary>
        /// Defines the PageSize
        /// </summary>
        private const int PageSize = 20;

        /// <summary>
        /// Defines the _currentCourseId
        /// </summary>
        private string _currentCourseId;

        /// <summary>
        /// 选择终端临时存储
        /// </summary>
        private string _currentTerminalId;



        /// <summary>
        /// Gets the AppliedCourses
        /// </summary>
        public IList<LocalCourse> AppliedCourses => this._appliedCourses;

        /// <summary>
        /// Defines the AppliedCourseCollectionChanged
        /// </summary>
        public event EventHandler<CollectionChangedArgs<LocalCourse>> AppliedCourseCollectionChanged;


        /// <summary>
        /// Initializes a new instance of the <see cref="TeachingManager"/> class.
        /// </summary>
        public TeachingManager()
        {
            // The NotificationList reports its changes to OnAppliedCollectionChangedCallback,
            // which is how AppliedCourseCollectionChanged reaches subscribers; AppliedCourses
            // returns this same instance rather than a copy.
            this._appliedCourses = new NotificationList<LocalCourse>(this.OnAppliedCollectionChangedCallback, 4);
            // Nine Teaching events are subscribed here and OnDisposeManagedResource removes the
            // same nine, so a handler added here must also be removed there or the event source
            // keeps referencing this manager after disposal.
            VCloudClientManager.Teaching.AppliedCoursesLoaded += this.OnAppliedCoursesLoaded;
            VCloudClientManager.Teaching.CourseStateChanged += this.OnCourseStateChanged;
            VCloudClientManager.Teaching.SpeakingStateChanged += this.OnSpeakingStateChanged;
            VCloudClientManager.Teaching.AllSpeakingStateChanged += this.OnAllSpeakingStateChanged;
            VCloudClientManager.Teaching.AssistantChanged += this.OnAssistantChanged;
            VCloudClientManager.Teaching.CourseChannelDataChanged += this.OnCourseChannelDataChanged;
            VCloudClientManager.Teaching.CourseTerminalChanged += this.OnCourseTerminalChanged;
            VCloudClientManager.Teaching.TeacherHasLeft += this.OnTeacherHasLeft;
            VCloudClientManager.Teaching.SignedUpStateChanged += this.OnSignedUpStateChanged;
        }

        /// <summary>
        /// 收到课程状态改变通知
        /// </summary>
        private void OnCourseStateChanged(object sender, CourseStateChangedArgs course)
        {
            // Only courses already in the cached list are updated; a notification for an unknown
            // course id is dropped without storing anything or raising OnCourseDetailUpdated.
            var localCourse = this._appliedCourses.FirstOrDefault(m => m.Id == course.CourseId);
            if (localCourse != null)
            {
                // The cached instance is changed in place and persisted, then a single State item
                // tells listeners which field moved.
                localCourse.State = course.CourseState;
                StoreCourse(localCourse);

                var items = new List<CourseDetailItem> { new CourseDetailItem(CourseDetailItemType.State, course.CourseState) };
                this.OnCourseDetailUpdated(course.CourseId, items);
            }
        }

        /// <summary>
        /// Handles the change on collection on any Notification List instance
        /// this method is executed when collection changed.
        /// </summary>
        /// <param name="sender">the notification collection</param>
        /// <param name="e">Collection changed event arguments</param>
        private void OnAppliedCollectionChangedCallback(object sender, CollectionChangedArgs<LocalCourse> e)
        {
            // A new args object is raised with this manager as sender instead of the inner list,
            // carrying over the removed and added items from the list's own notification.
            AppliedCourseCollectionChanged?.Invoke(this, new CollectionChangedArgs<LocalCourse>(e.RemovedItems, e.AddedItems));
        }

        /// <summary>
        /// The LoadDataBeforeShowMainPage
        /// </summary>
        public void LoadDataBeforeShowMainPage()
        {
        }

        /// <summary>
        /// on applied courses loaded.
        /// </summary>
        private void OnAppliedCoursesLoaded(object sender, IList<LocalCourse> courses)
        {
            // Courses whose posters are missing are collected here and queued only after the using
            // block, so downloads are requested once the whole batch has been merged.
            var needDownLoadCourses = new List<LocalCourse>();
            using (this._appliedCourses.LockOnCollectionChanged())
            {
                // _isRefresh is set by RefreshAppliedCoursesAsync; when true, every cached course
                // is deleted from the local database and the list is emptied, so the received page
                // replaces old data instead of merging into it. The flag is reset after the loop,
                // so only one load per refresh wipes.
                if (this._isRefresh)
                {
                    LocalDataManager.DeleteMany(this._appliedCourses);
                    this._appliedCourses.Clear();
                }

                foreach (var course in courses)
                {
                    // Matching is by Id; after a refresh wipe nothing matches, so each course is
                    // added, except a duplicate Id within the same batch, whose second copy is
                    // merged into the first.
                    var existingCourse = this._appliedCourses.FirstOrDefault(m => m.Id == course.Id);
                    if (existingCourse != null)
                    {
                        // GetModifedItems yields the changed fields; when none differ the stored
                        // record and listeners are left alone. When some do, the cached instance
                        // and the incoming one go to ChangeCourseInfo, and it is the incoming
                        // object that is stored.
                        var list = GetModifedItems(existingCourse, course).ToList();
                        if (list.Any())
                        {
                            this.ChangeCourseInfo(existingCourse, course);
                            this.StoreCourse(course);
                            //触发课程信息变化事件
                            this.OnCourseDetailUpdated(course.Id, list);
                        }

                        // A poster with no local image according to CheckImageExist queues the
                        // course for download; this check runs whether or not other fields
                        // changed.
                        if (!string.IsNullOrEmpty(course.Poster) && !CheckImageExist(course.Poster))
                        {
                            needDownLoadCourses.Add(course);
                        }
                    }
                    else
                    {
                        // New courses are added to the list and persisted.
                        this._appliedCourses.Add(course);
                        this.StoreCourse(course);

                        if (!string.IsNullOrEmpty(course.Poster) && !CheckImageExist(course.Poster))
                        {
                            needDownLoadCourses.Add(course);
                        }
                    }
                }

                if (this._isRefresh)
                {
                    this._isRefresh = false;
                }
            }

            if (needDownLoadCourses.Any())
            {
                foreach (var course in needDownLoadCourses)
                {
                    // Each course is registered with DownLoadCoursePosters together with the
                    // DownLoadCoursePoster routine.
                    DownLoadCoursePosters.Add(DownLoadCoursePoster, course);
                }
            }
        }

        /// <summary>
        /// Apply course do something.
        /// </summary>
        public async Task<CourseResult> ApplyCourseAsync(LocalCourse localCourse)
        {
            try
            {
                // Validation runs first so an invalid course never triggers an upload or a server
                // request; the first failing rule's result is returned as is.
                var checkResult = this.CheckCourseDatas(localCourse);
                if (checkResult != CourseResult.Success)
                {
                    return checkResult;
                }

                // A non-empty Poster is treated as a local file path: it is uploaded to the
                // storage server and replaced by the returned token.
                if (!string.IsNullOrEmpty(localCourse.Poster))
                {
                    var storageUrl = VCloudClientManager.Teaching.GetStorageUrl();
                    // Without a storage URL the upload cannot start, so GetServerUrlFail is
                    // returned before any network call.
                    if (string.IsNullOrWhiteSpace(storageUrl))
                    {
                        return CourseResult.GetServerUrlFail;
                    }

                    // The upload goes through a TcpCreator for the storage URL; a null or empty
                    // token counts as a failed upload.
                    var token = StorageHelper.UploadFile(new TcpCreator(storageUrl), localCourse.Poster);
                    if (string.IsNullOrEmpty(token))
                    {
                        return CourseResult.UpLoadPosterFail;
                    }

                    // The local bytes are saved before Poster is overwritten, because
                    // SaveCoursePoster reads the file path while the image id comes from the
                    // token. The caller's LocalCourse keeps the token even if the apply request
                    // below then fails.
                    SaveCoursePoster(localCourse.Poster, token);
                    localCourse.Poster = token;
                }

                var application = await VCloudClientManager.Teaching.ApplyCourseAsync(localCourse);
                if (application != null)
                {
                    // A course is accepted only with both a non-empty server Id and a Success
                    // result; the server's Id and ChatTableId and the signed-in account as
                    // TeacherId are written onto the caller's object, and that same object is
                    // persisted and added to the list.
                    if (!string.IsNullOrEmpty(application.Id) && application.Result == CourseResult.Success)
                    {
                        localCourse.Id = application.Id;
                        localCourse.ChatTableId = application.ChatTableId;
                        localCourse.TeacherId = LocalDataManager.AccountId;
                        StoreCourse(localCourse);
                        this._appliedCourses.Add(localCourse);
                        return CourseResult.Success;
                    }

                    // Any other result from the server is returned; a null application falls
                    // through to Fail, as does any exception after it is logged.
                    return application.Result;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Apply course async Failed: {e}");
            }

            return CourseResult.Fail;
        }

        /// <summary>
        /// The CancelAppliedCourseAsync.
        /// </summary>
        /// <param name="courseId">The courseId<see cref="string"/>.</param>
        /// <returns>The <see cref="Task{CourseResult}"/>.</returns>
        public async Task<CourseResult> CancelAppliedCourseAsync(string courseId)
        {
            try
            {
                // Canceling is a state change on the server, not a delete: on success the cached
                // course stays in the list, marked HasCanceled, persisted and announced with a
                // State item. A course not in the cache is only changed on the server.
                var result = await VCloudClientManager.Teaching.UpdateCourseStateAsync(courseId, CourseState.HasCanceled);
                if (result == CourseResult.Success)
                {
                    var courseToDelete = this._appliedCourses.FirstOrDefault(m => m.Id == courseId);
                    if (courseToDelete != null)
                    {
                        courseToDelete.State = CourseState.HasCanceled;
                        StoreCourse(courseToDelete);
                        this.OnCourseDetailUpdated(courseId, new List<CourseDetailItem> { new CourseDetailItem(CourseDetailItemType.State, CourseState.HasCanceled) });
                    }
                }

                // The server result is returned whether or not the course was found in the cache.
                return result;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"cancel applied course async Failed: {e}");
            }

            return CourseResult.Fail;
        }

        /// <summary>
        /// The UpdateCourseAsync.
        /// </summary>
        /// <param name="localCourse">The localCourse<see cref="LocalCourse"/>.</param>
        /// <returns>The <see cref="Task{CourseResult}"/>.</returns>
        public async Task<CourseResult> UpdateCourseAsync(LocalCourse localCourse)
        {
            try
            {
                // Same validation as ApplyCourseAsync, so an update also needs a start time that
                // is still in the future.
                var checkResult = this.CheckCourseDatas(localCourse);
                if (checkResult != CourseResult.Success)
                {
                    return checkResult;
                }

                // Only courses already in the cached list can be updated; an unknown Id skips the
                // server call and ends at Fail.
                var existingCourse = this._appliedCourses.FirstOrDefault(m => m.Id == localCourse.Id);
                if (existingCourse != null)
                {
                    // A poster is uploaded only when the updated course has one.
                    if (!string.IsNullOrEmpty(localCourse.Poster))
                    {
                        var storageUrl = VCloudClientManager.Teaching.GetStorageUrl();
                        if (string.IsNullOrWhiteSpace(storageUrl))
                        {
                            return CourseResult.GetServerUrlFail;
                        }

                        // A Poster that already contains the storage URL is taken as uploaded
                        // before and sent unchanged; any other value is treated as a local file
                        // and uploaded.
                        if (!localCourse.Poster.Contains(storageUrl))
                        {
                            var token = StorageHelper.UploadFile(new TcpCreator(storageUrl), localCourse.Poster);
                            if (string.IsNullOrEmpty(token))
                            {
                                return CourseResult.UpLoadPosterFail;
                            }
                            SaveCoursePoster(localCourse.Poster, token);
                            localCourse.Poster = token;
                        }
                    }


                    // Local state changes only after the server reports Success: the updated
                    // object is stored, then passed with the cached instance to ChangeCourseInfo,
                    // and listeners get Name, StarTime, Duration and Poster items together. Any
                    // other result is returned without local changes, though Poster may already
                    // hold a new token.
                    var resumeResult = await VCloudClientManager.Teaching.UpdateCourseAsync(localCourse);
                    if (resumeResult == CourseResult.Success)
                    {
                        this.StoreCourse(localCourse);

                        this.ChangeCourseInfo(existingCourse, localCourse);
                        this.OnCourseDetailUpdated(localCourse.Id, new List<CourseDetailItem>()
                        {
                            new CourseDetailItem(CourseDetailItemType.Name, localCourse.Name),
                            new CourseDetailItem(CourseDetailItemType.StarTime, localCourse.StarTime),
                            new CourseDetailItem(CourseDetailItemType.Duration, localCourse.Duration),
                            new CourseDetailItem(CourseDetailItemType.Poster, localCourse.Poster)
                        });
                    }

                    return resumeResult;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Apply course async Failed: {e}");
            }

            return CourseResult.Fail;
        }

        /// <summary>
        /// Delete course async.
        /// </summary>
        /// <param name="courseId">The courseId <see cref="string"/>.</param>
        public async Task<CourseResult> DeleteCourseAsync(string courseId)
        {
            try
            {
                // Unlike cancel, a successful delete removes the course from both the local
                // database and the list; the lookup result is passed to both calls as found.
                var result = await VCloudClientManager.Teaching.DeleteCourseAsync(courseId);
                if (result == CourseResult.Success)
                {
                    var courseToDelete = this._appliedCourses.FirstOrDefault(m => m.Id == courseId);
                    LocalDataManager.Delete(courseToDelete);
                    this._appliedCourses.Remove(courseToDelete);
                }

                return result;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Apply course async Failed: {e}");
            }

            return CourseResult.Fail;
        }

        /// <summary>
        /// 刷新已预约课程
        /// </summary>
        /// <returns>The <see cref="bool"/>.</returns>
        public async Task<bool> RefreshAppliedCoursesAsync(string keyWord, IEnumerable<CourseFilter> filters)
        {
            // The flag makes the next OnAppliedCoursesLoaded run wipe the cached and stored
            // courses before adding the received ones.
            this._isRefresh = true;
            // Everything shown so far is fetched again as one page from index 0, covering the
            // pages before _pageIndex plus one page. With _pageIndex 0 or 1 that is 20 courses;
            // with 3 it is (3 - 1) * 20 + 20 = 60.
            int pageSize = (this._pageIndex > 0 ? this._pageIndex - 1 : 0) * PageSize + PageSize;
            var c = await VCloudClientManager.Teaching.GetAppliedCoursesAsync(0, pageSize, keyWord, filters);
            // The count returned by the server call decides success: any value of 0 or more gives
            // true.
            return c >= 0;
        }

        /// <summary>
        /// 加载更多已预约课程
        /// </summary>
        /// <returns>The <see cref="bool"/>.</returns>
        public async Task<bool> ShowMoreAppliedCourseAsync(string keyWord, IEnumerable<CourseFilter> filters)
        {
            // The first call moves _pageIndex from 0 to 1, so this method asks for page 1 or
            // later.
            this._pageIndex = this._pageIndex == 0 ? this._pageIndex + 1 : this._pageIndex;
            var c = await VCloudClientManager.Teaching.GetAppliedCoursesAsync(this._pageIndex, PageSize, keyWord, filters);
            // The index advances only after a full page: with c = 20 the next call asks for the
            // following page, while with c = 7 it stays, so the next call requests the same page
            // again.
            if (c >= PageSize)
            {
                this._pageIndex++;
            }
            return c >= 0;
        }

        /// <summary>
        /// 开始上课
        /// </summary>
        /// <param name="courseId">课程Id</param>
        /// <param name="courseLiveMode">授课终端模式</param>
        /// <returns></returns>
        public async Task<CourseStartedInfo> StartCourseAsync(string courseId, ChannelDescription courseLiveMode)
        {
            // A non-null result counts as started: listeners get a Started State item, but the
            // cached course itself is neither changed nor stored here. The id kept in
            // _currentCourseId is what ChangeTerminalAsync and RetryTerminal act on.
            var result = await VCloudClientManager.Teaching.StartCourseAsync(courseId, courseLiveMode);
            if (result != null)
            {
                this.OnCourseDetailUpdated(courseId, new List<CourseDetailItem>() { new CourseDetailItem(CourseDetailItemType.State, CourseState.Started) });
                this._currentCourseId = courseId;
            }

            return result;
        }

        /// <summary>
        /// 结束课程
        /// </summary>
        /// <param name="courseId">The courseId<see cref="string"/>.</param>
        /// <returns>The <see cref="Task{CourseResult}"/>.</returns>
        public async Task<CourseResult> FinishCourseAsync(string courseId)
        {
            var result = await VCloudClientManager.Teaching.FinishCourseAsync(courseId);
            if (result == CourseResult.Success)
            {
                // Clearing _currentCourseId makes later terminal changes return false until
                // another course is started.
                this.OnCourseDetailUpdated(courseId, new List<CourseDetailItem>() { new CourseDetailItem(CourseDetailItemType.State, CourseState.HasEnded) });
                this._currentCourseId = string.Empty;
            }

            return result;
        }

        /// <summary>
        /// The AppointOrCancelAssistantAsync.
        /// </summary>
        /// <param name="courseId">The courseId<see cref="string"/>.</param>
        /// <param name="assistantId">The assistantId<see cref="string"/>.</param>
        /// <param name="isAppoint">The isAppoint<see cref="bool"/>.</param>
        public async Task<bool> AppointOrCancelAssistantAsync(string courseId, string assistantId, bool isAppoint)
        {
            var result = await VCloudClientManager.Teaching.AppointOrCancelAssistantAsync(courseId, assistantId, isAppoint);
            return result;
        }

        /// <summary>
        /// The ChangeTerminalAsync.
        /// </summary>
        /// <param name="terminalId">The terminalId<see cref="string"/>.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public async Task<bool> ChangeTerminalAsync(string terminalId)
        {
            // Without a started course nothing is sent and false is returned; otherwise the
            // terminal id is remembered before the request, so RetryTerminal can resend it.
            if (!string.IsNullOrEmpty(this._currentCourseId))
            {
                this._currentTerminalId = terminalId;
                return await VCloudClientManager.Teaching.ChangeTerminalAsync(this._currentCourseId, terminalId);
            }
            return false;
        }

        /// <summary>
        /// 重新请求发起设备更换
        /// </summary>
        /// <returns></returns>
        public async Task<bool> RetryTerminal()
        {
            if (!string.IsNullOrEmpty(this._currentCourseId))
            {
                // Resends the last terminal passed to ChangeTerminalAsync for the current course;
                // if none was ever passed, _currentTerminalId is still null.
                return await VCloudClientManager.Teaching.ChangeTerminalAsync(this._currentCourseId, this._currentTerminalId);
            }

            return false;
        }

        /// <summary>
        /// 进入教室
        /// </summary>
        /// <param name="courseId">课程 Id</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public async Task<CourseInfo> EnterClassAsync(string courseId)
        {
            try
            {
                // An exception, including one from reading a null courseInfo, is logged and turned
                // into a CourseInfo with Fail and null members.
                var courseInfo = await VCloudClientManager.Teaching.EnterClassAsync(courseId);

                if (courseInfo.CourseResult == CourseResult.Success)
                {
                    // On success the cached LocalCourse is attached to the result and takes the
                    // chat table's Id, and both chat table and course are persisted; a course not
                    // in the cache is returned without Course being set here.
                    var temp = this._appliedCourses.FirstOrDefault(c => c.Id == courseId);
                    if (temp != null)
                    {
                        courseInfo.Course = temp;

                        temp.ChatTableId = courseInfo.ChatTable.Id;
                        LocalDataManager.Store(courseInfo.ChatTable);

                        StoreCourse(temp);
                    }
                }

                return courseInfo;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Enter class error{e}");
            }

            return new CourseInfo(CourseResult.Fail, null, null, null);
        }

        /// <summary>
        /// 校正课程时间
        /// </summary>
        /// <param name="serverTime">服务器返回时间</param>
        public void CheckCourse(DateTime serverTime)
        {
        }

        /// <summary>
        /// 切换摄像头
        /// </summary>
        /// <returns></returns>
        public async Task SwitchLiveDeviceAsync(Common.Interfaces.PushConfiguration pushConfiguration, string url)
        {
            // Pushing starts with the given configuration and URL; this method does not stop a
            // running pusher first.
            await PlatformManager.PushHelper.StartPusherAsync(pushConfiguration, url);
        }

        /// <summary>
        /// 停止推流
        /// </summary>
        public async void StopPusher()
        {
            // As an async void method, the caller returns at the first await and can neither await
            // completion nor observe a failure through a task.
            await PlatformManager.PushHelper.StopPusherAsync();
        }

        /// <summary>
        /// LeaveClass
        /// </summary>
        /// <param name="courseId"></param>
        public async void LeaveClass(string courseId)
        {
            // Like StopPusher this is async void, so callers cannot wait for leaving to finish.
            await VCloudClientManager.Teaching.LeaveClass(courseId);
        }

        /// <summary>
        /// 报名课程
        /// </summary>
        /// <param name="courseId">课程 Id</param>
        /// <returns></returns>
        public async Task<CourseResult> SubscribeCourseAsync(string courseId)
        {
            try
            {
                // Success removes the course from the cached list only; nothing is deleted from
                // the local database here, unlike DeleteCourseAsync.
                var result = await VCloudClientManager.Teaching.SubscribeCourseAsync(courseId);
                if (result == CourseResult.Success)
                {
                    this.RemoveCourse(courseId);
                }

                return result;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Sign up course async failed: {e}");
            }

            return CourseResult.Fail;
        }

        /// <summary>
        /// 取消报名
        /// </summary>
        /// <param name="courseId">课程 Id</param>
        /// <returns></returns>
        public async Task<CourseResult> UnSubscribeCourseAsync(string courseId)
        {
            try
            {
                // Same local effect as subscribing: on success the course is dropped from the
                // list.
                var result = await VCloudClientManager.Teaching.UnSubscribeCourseAsync(courseId);
                if (result == CourseResult.Success)
                {
                    this.RemoveCourse(courseId);
                }

                return result;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Cancel sign up course async failed: {e}");
            }

            return CourseResult.Fail;
        }

        /// <summary>
        /// 获取课程频道
        /// </summary>
        /// <param name="courseId">课程 Id</param>
        /// <returns></returns>
        public async Task<CourseChannelData> GetCourseChannelDataAsync(string courseId)
        {
            // Teacher and student use separate server calls for channel data; neither reads nor
            // changes local state.
            return await VCloudClientManager.Teaching.GetCourseChannelsAsync(courseId);
        }

        /// <summary>
        /// 如果是学生端获取频道
        /// </summary>
        public async Task<CourseChannelData> GetCourseChannelDataByStudentAsync(string courseId)
        {
            return await VCloudClientManager.Teaching.GetCourseChannelsByStudentAsync(courseId);
        }

        /// <summary>
        /// The SetStudentStateAsync.
        /// </summary>
        /// <param name="courseId">The courseId<see cref="string"/>.</param>
        /// <param name="studentIds">The studentIds.</param>
        /// <param name="state">The state<see cref="StudentState"/>.</param>
        /// <returns>The <see cref="Task{bool}"/>.</returns>
        public async Task<bool> SetStudentStateAsync(string courseId, IEnumerable<string> studentIds, StudentState state, bool isAllNoSpeaking)
        {
            // isAllNoSpeaking is passed through unchanged with the ids and state; the returned
            // bool is the server call's own result.
            var result = await VCloudClientManager.Teaching.SetStudentSpeakingStateAsync(courseId, studentIds, state, isAllNoSpeaking);
            return result;
        }

        /// <summary>
        /// The GetSignedUpStudents.
        /// </summary>
        /// <param name="courseId">The courseId<see cref="string"/>.</param>
        /// <returns>The <see cref="IEnumerable{Student}"/>.</returns>
        public async Task<IEnumerable<Student>> GetSignedUpStudents(string courseId)
        {
            return await VCloudClientManager.Teaching.GetSignedUpStudents(courseId);
        }

        /// <summary>
        /// on dispose managed resource.
        /// </summary>
        protected override void OnDisposeManagedResource()
        {
            // Must mirror the nine subscriptions made in the constructor.
            VCloudClientManager.Teaching.AppliedCoursesLoaded -= this.OnAppliedCoursesLoaded;
            VCloudClientManager.Teaching.CourseStateChanged -= this.OnCourseStateChanged;
            VCloudClientManager.Teaching.SpeakingStateChanged -= this.OnSpeakingStateChanged;
            VCloudClientManager.Teaching.AllSpeakingStateChanged -= this.OnAllSpeakingStateChanged;
            VCloudClientManager.Teaching.AssistantChanged -= this.OnAssistantChanged;
            VCloudClientManager.Teaching.CourseChannelDataChanged -= this.OnCourseChannelDataChanged;
            VCloudClientManager.Teaching.CourseTerminalChanged -= this.OnCourseTerminalChanged;
            VCloudClientManager.Teaching.TeacherHasLeft -= this.OnTeacherHasLeft;
            VCloudClientManager.Teaching.SignedUpStateChanged -= this.OnSignedUpStateChanged;
        }

        /// <summary>
        /// The ClearCache.
        /// </summary>
        public void ClearCache()
        {
            // Only the in-memory list is emptied; stored courses and paging state stay, unlike a
            // refresh, which also deletes from the local database.
            this._appliedCourses.Clear();
        }

        /// <summary>
        /// 加载数据库中的课程
        /// </summary>
        private void LoadLocalCourses()
        {
            // Stored dates are converted with ToLocalTime and each course is linked to its stored
            // TeacherInfo by TeacherId; courses are appended without checking for ones already in
            // the list.
            var allCourseFromLocal = LocalDataManager.GetAll<LocalCourse>();
            using (this._appliedCourses.LockOnCollectionChanged())
            {
                foreach (var c in allCourseFromLocal)
                {
                    var teacher = LocalDataManager.Get<TeacherInfo>(c.TeacherId);
                    c.Teacher = teacher;
                    c.StarTime = c.StarTime.ToLocalTime();
                    c.Deadline = c.Deadline.ToLocalTime();
                    this._appliedCourses.Add(c);
                }
            }
        }

        /// <summary>
        /// The SaveCoursePoster.
        /// </summary>
        /// <param name="posterPath">The posterPath<see cref="string"/>.</param>
        /// <param name="imageToken">The imageToken<see cref="string"/>.</param>
        private void SaveCoursePoster(string posterPath, string imageToken)
        {
            // A missing file and an empty file end the same way: nothing is stored.
            byte[] posterData = new byte[0];
            if (File.Exists(posterPath))
            {
                posterData = File.ReadAllBytes(posterPath);
            }

            if (!posterData.Any())
            {
                return;
            }

            // The image record is keyed by the id derived from the uploaded token rather than by
            // the file path.
            var image = new CourseImageData() { Id = GetImageIdFromToken(imageToken), ImageDatas = posterData };
            LocalDataManager.Store(image);
        }

        /// <summary>
        /// 检测课程数据
        /// </summary>
        /// <param name="course">The course<see cref="LocalCourse"/>.</param>
        /// <returns>The <see cref="CourseResult"/>.</returns>
        private CourseResult CheckCourseDatas(LocalCourse course)
        {
            // Checks run in this order and the first failure wins.
            if (string.IsNullOrEmpty(course.Name))
            {
                return CourseResult.EmptyName;
            }

            // Information of up to 200 characters passes and 201 returns TooLongInformation; null
            // or empty Information passes.
            if (!string.IsNullOrEmpty(course.Information) && course.Information.Length > 200)
            {
                return CourseResult.TooLongInformation;
            }

            // The start must be strictly in the future: with now at 10:00, a start of 09:00 or
            // 10:00 fails and 10:01 passes.
            if (DateTime.Compare(DateTime.Now, course.StarTime) >= 0)
            {
                return CourseResult.DateTimeCannotBePastedTime;
            }

            // The deadline may not come after the start: start 12:00 with deadline 13:00 fails,
            // while a deadline equal to the start or earlier passes.
            if (DateTime.Compare(course.StarTime, course.Deadline) < 0)
            {
                return CourseResult.DeadlineShoudLessThanStartTime;
            }

            // Duration must be positive; 0 and negative values fail.
            if (course.Duration <= 0)
            {
                return CourseResult.DurationShouldRatherThanZero;
            }

            return CourseResult.Success;
        }

        /// <summary>
        /// Remove the course from the course list, which have been applied or have subscribed.
        /// </summary>
        /// <param name="courseId">The Id of the course to remove.</param>
        private void RemoveCourse(string courseId)
        {
            // Whatever the lookup returns, including null for an unknown id, goes straight to
            // Remove.
            var course = this._appliedCourses.FirstOrDefault(c => c.Id == courseId);
            this._appliedCourses.Remove(course);
        }

        /// <summary>
        /// The views of each training video (its id) on this client, and the users who watched it to
        /// its end; no protocol message carries either.
        /// </summary>
        private readonly Dictionary<string, List<string>> _videoViewers = new Dictionary<string, List<string>>();

        private readonly Dictionary<string, HashSet<string>> _videoFinishedUsers = new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// Every call appends, so the list records views rather than distinct users: the same user
        /// opening a video twice is recorded twice. The dictionary itself is the lock object, and
        /// the method finishes synchronously.
        /// </summary>
        public Task BrowsedVideo(string videoId, string userId)
        {
            lock (_videoViewers)
            {
                if (!_videoViewers.TryGetValue(videoId, out var viewers))
                {
                    _videoViewers[videoId] = viewers = new List<string>();
                }
                viewers.Add(userId);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The argument order is user then video, the reverse of BrowsedVideo. The HashSet keeps
        /// each user once per video, and true is returned even when the user was already recorded.
        /// </summary>
        public Task<bool> AddFinishedVideoUserId(string userId, string videoId)
        {
            lock (_videoFinishedUsers)
            {
                if (!_videoFinishedUsers.TryGetValue(videoId, out var users))
                {
                    _videoFinishedUsers[videoId] = users = new HashSet<string>();
                }
                users.Add(userId);
            }
            return Task.FromResult(true);
        }
    }
}
