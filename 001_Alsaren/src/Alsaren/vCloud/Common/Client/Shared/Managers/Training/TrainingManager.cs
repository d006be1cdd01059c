/*
 * Keeps the client's in-memory lists of signed-up courses, not-started courses and up to five
 * poster courses in step with the training service. Refresh and ShowMore methods ask
 * VCloudClientManager.Training for a page of courses, and the service answers through its loaded
 * events. The handlers for those events merge each batch into the lists and persist courses
 * through StoreCourse; they prune entries only while a refresh flag is set. Each NotificationList
 * reports its changes through a callback that re-raises them as this manager's public collection
 * events. Sign-up, enter-class and leave calls update the lists, the stored sign-up id list and
 * the id of the course being taught.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Controls;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Training
{
    public class TrainingManager : CourseManagerBase, ITrainingManager
    {
        /// <summary>
        /// Upper bound on _showPosterCourses, enforced by AddShowPosterCourse; once five entries
        /// are held, further new courses are not added.
        /// </summary>
        private const int MaxPosterCount = 5;
        /// <summary>
        /// Page size for both the ShowMore calls and the refresh count, which is computed in
        /// multiples of this value.
        /// </summary>
        public const int PageSize = 20;
        private readonly NotificationList<LocalCourse> _signedUpCourses;
        private readonly NotificationList<LocalCourse> _notStartedCourses;
        /// <summary>
        /// Subset of not-started courses that have a non-empty Poster, filled only from newly
        /// loaded not-started courses.
        /// </summary>
        private readonly NotificationList<LocalCourse> _showPosterCourses;
        /// <summary>
        /// Set by RefreshNotStartedCoursesAsync so that OnNotStartedCoursesLoaded drops local
        /// entries missing from the reply. The handler clears it after one use, and the refresh
        /// method's finally block clears it again.
        /// </summary>
        private bool _isRefreshNotStartedCourses;
        private bool _isRefreshSignedUpCourses;
        /// <summary>
        /// Number of full pages fetched by ShowMoreSignedUpCoursesAsync. A refresh sizes its
        /// request from this value and then resets it to 0.
        /// </summary>
        private int _signedUpCoursesPageIndex;
        private int _notStartCoursesPageIndex;
        /// <summary>
        /// Id of the course this account teaches, set in EnterClassAsync when the course's
        /// TeacherId matches the account. TeacherLeaveCourseAsync reads it and clears it.
        /// </summary>
        private string _teachingCourseId;
        public bool CourseUpdateNotNotify { get; set; }

        public TeacherLiveSetting TeacherLive { get; } = new TeacherLiveSetting();

        public TrainingManager()
        {
            // Each list's callback re-raises its changes as the matching public event below, so
            // subscribers see this manager as the sender.
            _signedUpCourses = new NotificationList<LocalCourse>(
                OnSignedUpCollectionChangedCallback, 4);
            _notStartedCourses = new NotificationList<LocalCourse>(OnNotStartedCollectionChangedCallback,
                4);
            _showPosterCourses = new NotificationList<LocalCourse>(OnShowPosterCoursesCollectionChangedCallback,
                4);
            // The constructor subscribes these ten service events, and OnDisposeManagedResource
            // removes the same ten.
            VCloudClientManager.Training.NotStartedCoursesLoaded += OnNotStartedCoursesLoaded;
            VCloudClientManager.Training.SignedUpCoursesLoaded += OnSignedUpCoursesLoaded;
            VCloudClientManager.Training.CourseStateChanged += OnCourseStateChanged;
            VCloudClientManager.Training.CourseChannelDataChanged += OnCourseChannelDataChanged;
            VCloudClientManager.Training.SpeakingStateChanged += OnSpeakingStateChanged;
            VCloudClientManager.Training.CourseTerminalChanged += OnCourseTerminalChanged;
            VCloudClientManager.Training.AssistantChanged += OnAssistantChanged;
            VCloudClientManager.Training.AllSpeakingStateChanged += OnAllSpeakingStateChanged;
            VCloudClientManager.Training.TeacherHasLeft += OnTeacherHasLeft;
            VCloudClientManager.Training.SignedUpStateChanged += OnSignedUpStateChanged;
        }

        public void LoadDataBeforeShowMainPage()
        {
        }

        public event EventHandler<CollectionChangedArgs<LocalCourse>> SignedUpCourseCollectionChanged;
        public event EventHandler<CollectionChangedArgs<LocalCourse>> NotStartedCourseCollectionChanged;
        public event EventHandler<CollectionChangedArgs<LocalCourse>> ShowPosterCourseCollectionChanged;
        public IEnumerable<LocalCourse> SignedUpCourses => _signedUpCourses;
        public IEnumerable<LocalCourse> NotStartedCourses => _notStartedCourses;

        /// <summary>
        /// Merges a loaded batch into _signedUpCourses. A known id is updated, stored and announced
        /// only when GetModifedItems reports differences. An unknown id is inserted at the front,
        /// so a batch [A, B] ends up ordered B, A ahead of the older entries.
        /// </summary>
        private void OnSignedUpCoursesLoaded(object sender, IList<LocalCourse> courses)
        {
            using (_signedUpCourses.LockOnCollectionChanged())
            {
                foreach (var course in courses)
                {
                    var myCourse = _signedUpCourses.FirstOrDefault(m => m.Id == course.Id);
                    if (myCourse != null)
                    {
                        var items = GetModifedItems(myCourse, course).ToList();
                        if (items.Any())
                        {
                            ChangeCourseInfo(myCourse, course);
                            StoreCourse(course);
                            OnCourseDetailUpdated(course.Id, items);
                        }
                    }
                    else
                    {
                        _signedUpCourses.Insert(0, course);
                        StoreCourse(course);
                    }
                }
                // The stored sign-up id list is rewritten from this batch's ids alone, not from
                // the whole in-memory list.
                var courseIds = courses.Select(n => n.Id).ToList();
                StoreSignedUpCoursesToFile(courseIds);
                // Pruning happens only on a refresh reply. For example, if A, B and C are held and
                // the refresh returns A and C, then B is passed to DeleteCourses and removed from
                // the list.
                if (_isRefreshSignedUpCourses)
                {
                    _isRefreshSignedUpCourses = false;
                    var removeCourses =
                        _signedUpCourses.Where(m => !courseIds.Contains(m.Id)).ToList();
                    if (removeCourses.Any())
                    {
                        DeleteCourses(removeCourses.Select(m => m.Id).ToList());
                        removeCourses.ForEach(m => _signedUpCourses.Remove(m));
                    }
                }
            }
        }

        /// <summary>
        /// Does the same merge as the signed-up handler for not-started courses, and also keeps the
        /// poster list and poster downloads up to date. Both lists stay locked for the whole merge.
        /// Poster downloads are gathered into a local list and queued only after both lock scopes
        /// have ended.
        /// </summary>
        private void OnNotStartedCoursesLoaded(object sender, IList<LocalCourse> courses)
        {
            var needDownLoadPosterCourses = new List<LocalCourse>();
            using (_notStartedCourses.LockOnCollectionChanged())
            {
                using (_showPosterCourses.LockOnCollectionChanged())
                {
                    foreach (var course in courses)
                    {
                        var myCourse = _notStartedCourses.FirstOrDefault(m => m.Id == course.Id);
                        if (myCourse != null)
                        {
                            var items = GetModifedItems(myCourse, course).ToList();
                            if (items.Any())
                            {
                                ChangeCourseInfo(myCourse, course);
                                StoreCourse(course);
                                OnCourseDetailUpdated(course.Id, items);
                            }
                            // 对于之前下载Poster失败的情况，需要判断Poster是否下载成功
                            if (!CheckImageExist(course.Poster))
                            {
                                needDownLoadPosterCourses.Add(course);
                            }
                        }
                        else
                        {
                            // Only courses seen for the first time are offered to the poster list.
                            // Known courses are never added there, even if they gain a poster
                            // later.
                            _notStartedCourses.Insert(0, course);
                            StoreCourse(course);
                            needDownLoadPosterCourses.Add(course);
                            AddShowPosterCourse(course);
                        }
                    }
                    var courseIds = courses.Select(n => n.Id).ToList();
                    if (_isRefreshNotStartedCourses)
                    {
                        _isRefreshNotStartedCourses = false;
                        var removeCourses =
                            _notStartedCourses.Where(m => !courseIds.Contains(m.Id)).ToList();
                        if (removeCourses.Any())
                        {
                            DeleteCourses(removeCourses.Select(m => m.Id).ToList());
                            removeCourses.ForEach(m => _notStartedCourses.Remove(m));
                        }
                        // On a refresh, the poster list is pruned against the same reply ids, so
                        // it never keeps a course that has left the not-started list this way.
                        var showPosterRemoveCourses =
                            _showPosterCourses.Where(m => !courseIds.Contains(m.Id)).ToList();
                        if (showPosterRemoveCourses.Any())
                        {
                            showPosterRemoveCourses.ForEach(m => _showPosterCourses.Remove(m));
                        }
                    }
                }
            }
            if (needDownLoadPosterCourses.Any())
            {
                foreach (var course in needDownLoadPosterCourses)
                {
                    // Each course is queued once per load. A known course whose poster file is
                    // still missing is queued again on every later load until CheckImageExist
                    // finds it.
                    DownLoadCoursePosters.Add(DownLoadCoursePoster, course);
                }
            }
        }

        /// <summary>
        /// Updates only courses found in _signedUpCourses. A state change for a course that appears
        /// only in the not-started list is ignored here.
        /// </summary>
        private void OnCourseStateChanged(object sender, CourseStateChangedArgs course)
        {
            var myCourse = _signedUpCourses.FirstOrDefault(m => m.Id == course.CourseId);
            if (myCourse != null)
            {
                myCourse.State = course.CourseState;
                StoreCourse(myCourse);
                var changedItems = new List<CourseDetailItem>
                {
                    new CourseDetailItem(CourseDetailItemType.State, course.CourseState)
                };
                OnCourseDetailUpdated(myCourse.Id, changedItems);
            }
        }

        /// <summary>
        /// Any exception from the service call is logged and turned into CourseResult.Fail. Local
        /// sign-up state changes only on CourseResult.Success.
        /// </summary>
        public async Task<CourseResult> SignUpCourseAsync(string courseId)
        {
            try
            {
                var result = await VCloudClientManager.Training.SignUpCourseAsync(courseId);
                if (result == CourseResult.Success)
                {
                    ChangeSignUpState(courseId, true);
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($@"sign up course async Failed: {ex}");
                return CourseResult.Fail;
            }
        }

        /// <summary>
        /// Mirrors SignUpCourseAsync, but on success it removes the course from the signed-up list
        /// instead of adding it.
        /// </summary>
        public async Task<CourseResult> CancelSignedUpCourseAsync(string courseId)
        {
            try
            {
                var result = await VCloudClientManager.Training.CancelSignUpCourseAsync(courseId);
                if (result == CourseResult.Success)
                {
                    ChangeSignUpState(courseId, false);
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($@"sign up course async Failed: {ex}");
                return CourseResult.Fail;
            }
        }

        /// <summary>
        /// Reloads from offset 0 all the signed-up pages shown so far in one request. The count is
        /// (pageIndex - 1) * PageSize + PageSize, floored at one page. For example, index 3
        /// requests 60 courses, while index 0 or 1 requests 20.
        /// </summary>
        public async Task<bool> RefreshSignedUpCoursesAsync()
        {
            try
            {
                _isRefreshSignedUpCourses = true;
                var count = (_signedUpCoursesPageIndex > 0 ? _signedUpCoursesPageIndex - 1 : 0)
                            * PageSize + PageSize;
                var result = await VCloudClientManager.Training.GetSignedUpCoursesAsync(0, count);
                // Reset only after the request returns. If it throws, the index keeps its value.
                _signedUpCoursesPageIndex = 0;
                // A negative result means the request failed. Zero or more is the number of
                // courses returned.
                return result >= 0;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($@"Load Signed up Courses async failed : {ex}");
            }
            finally
            {
                // A failed request (-1) or a throw raises no loaded event, so the flag is cleared
                // here and a later paging load does not prune.
                _isRefreshSignedUpCourses = false;
            }

            return false;
        }

        /// <summary>
        /// Same scheme as RefreshSignedUpCoursesAsync for the not-started list. The flag makes the
        /// loaded handler prune both the not-started list and the poster list.
        /// </summary>
        public async Task<bool> RefreshNotStartedCoursesAsync()
        {
            try
            {
                _isRefreshNotStartedCourses = true;
                var count = (_notStartCoursesPageIndex > 0 ? _notStartCoursesPageIndex - 1 : 0)
                            * PageSize + PageSize;
                var result = await VCloudClientManager.Training.GetNotStartedCoursesAsync(0, count);
                _notStartCoursesPageIndex = 0;
                return result >= 0;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($@"Load Not started Courses async failed : {ex}");
            }
            finally
            {
                _isRefreshNotStartedCourses = false;
            }
            return false;
        }

        /// <summary>
        /// Requests page _notStartCoursesPageIndex. The index advances only when a full page comes
        /// back. For example, 20 results move it from 0 to 1, while 12 results leave it at 0, so
        /// the next call asks for the same page again.
        /// </summary>
        public async Task<bool> ShowMoreNotStartedCoursesAsync()
        {
            try
            {
                var result = await VCloudClientManager.Training.GetNotStartedCoursesAsync(_notStartCoursesPageIndex,
                    PageSize);
                if (result >= PageSize)
                {
                    _notStartCoursesPageIndex++;
                }
                return result >= 0;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($@"Show More Not Started Courses Async failed : {ex}");
            }
            return false;
        }

        public async Task<bool> ShowMoreSignedUpCoursesAsync()
        {
            try
            {
                var result = await VCloudClientManager.Training.GetSignedUpCoursesAsync(_signedUpCoursesPageIndex,
                    PageSize);
                if (result >= PageSize)
                {
                    _signedUpCoursesPageIndex++;
                }
                return result >= 0;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($@"Load Signed up Courses async failed : {ex}");
            }
            return false;
        }

        /// <summary>
        /// Plain pass-through to the service. These methods catch nothing, so exceptions reach the
        /// caller.
        /// </summary>
        public async Task<IEnumerable<Student>> GetSignedUpStudents(string courseId)
        {
            return await VCloudClientManager.Training.GetSignedUpStudents(courseId);
        }

        public async Task<bool> SetStudentStateAsync(string courseId, IEnumerable<string> studentIds,
            StudentState state, bool isAllNoSpeaking)
        {
            return await
                VCloudClientManager.Training.SetStudentSpeakingStateAsync(courseId, studentIds, state,
                    isAllNoSpeaking);
        }

        /// <summary>
        /// Exceptions are not caught here. On success, the matching signed-up course replaces
        /// result.Course, and the chat table id is copied onto the course. The chat table and the
        /// course are then both stored locally.
        /// </summary>
        public async Task<CourseInfo> EnterClassAsync(string courseId)
        {
            var result = await VCloudClientManager.Training.EnterClassAsync(courseId);
            if (result.CourseResult == CourseResult.Success)
            {
                var course = _signedUpCourses.FirstOrDefault(c => c.Id == courseId);
                if (course != null)
                {
                    result.Course = course;
                    course.ChatTableId = result.ChatTable.Id;
                    LocalDataManager.Store(result.ChatTable);
                    StoreCourse(course);
                    // Remembering the id only for the teacher's own course is what lets
                    // TeacherLeaveCourseAsync act later. For a student the field stays unchanged.
                    if (course.TeacherId == LocalDataManager.AccountId)
                    {
                        _teachingCourseId = courseId;
                    }
                }
            }
            return result;
        }

        public async Task TeacherLeaveCourseAsync()
        {
            // The field is cleared before the await. A second call made while the first is still
            // pending sees null and sends nothing.
            var courseId = _teachingCourseId;
            if (courseId != null)
            {
                _teachingCourseId = null;
                await VCloudClientManager.Teaching.LeaveClass(courseId);
            }
        }

        public void CheckCourse(DateTime serverTime)
        {
        }

        public async Task<CourseChannelData> GetCourseChannelDataAsync(string courseId)
        {
            return await VCloudClientManager.Training.GetCourseChannelsAsync(courseId);
        }

        /// <summary>
        /// Unsubscribes exactly the handlers added in the constructor, so the service no longer
        /// calls into a disposed manager.
        /// </summary>
        protected override void OnDisposeManagedResource()
        {
            VCloudClientManager.Training.NotStartedCoursesLoaded -= OnNotStartedCoursesLoaded;
            VCloudClientManager.Training.SignedUpCoursesLoaded -= OnSignedUpCoursesLoaded;
            VCloudClientManager.Training.CourseStateChanged -= OnCourseStateChanged;
            VCloudClientManager.Training.CourseChannelDataChanged -= OnCourseChannelDataChanged;
            VCloudClientManager.Training.SpeakingStateChanged -= OnSpeakingStateChanged;
            VCloudClientManager.Training.CourseTerminalChanged -= OnCourseTerminalChanged;
            VCloudClientManager.Training.AssistantChanged -= OnAssistantChanged;
            VCloudClientManager.Training.AllSpeakingStateChanged -= OnAllSpeakingStateChanged;
            VCloudClientManager.Training.TeacherHasLeft -= OnTeacherHasLeft;
            VCloudClientManager.Training.SignedUpStateChanged -= OnSignedUpStateChanged;
        }

        /// <summary>
        /// Empties only the signed-up and not-started lists and leaves _showPosterCourses and the
        /// stored sign-up ids as they are.
        /// </summary>
        public void ClearCache()
        {
            _signedUpCourses.Clear();
            _notStartedCourses.Clear();
        }

        private void OnSignedUpCollectionChangedCallback(object sender, CollectionChangedArgs<LocalCourse> e)
        {
            SignedUpCourseCollectionChanged?.Invoke(this,
                new CollectionChangedArgs<LocalCourse>(e.RemovedItems, e.AddedItems));
        }

        private void OnNotStartedCollectionChangedCallback(object sender, CollectionChangedArgs<LocalCourse> e)
        {
            NotStartedCourseCollectionChanged?.Invoke(this,
                new CollectionChangedArgs<LocalCourse>(e.RemovedItems, e.AddedItems));
        }

        private void OnShowPosterCoursesCollectionChangedCallback(object sender, CollectionChangedArgs<LocalCourse> e)
        {
            ShowPosterCourseCollectionChanged?.Invoke(this,
                new CollectionChangedArgs<LocalCourse>(e.RemovedItems, e.AddedItems));
        }

        /// <summary>
        /// Fills the not-started list from local storage. It takes NotStarted courses, newest
        /// StarTime first, and skips pageIndex * pageSize of them. For example, page 2 of 20 skips
        /// 40 and takes 20. Ids already in the list are not added twice.
        /// </summary>
        private void LoadLocalNotStartedCourses(int pageIndex, int pageSize)
        {
            using (_notStartedCourses.LockOnCollectionChanged())
            {
                var localCourses = this
                    .LocalDataManager.GetAll<LocalCourse>()
                    .Where(c => c.State == CourseState.NotStarted)
                    .OrderByDescending(c => c.StarTime).Skip(pageIndex * pageSize).Take(pageSize);
                foreach (var course in localCourses.ToList())
                {
                    var info = LocalDataManager.Get<TeacherInfo>(course.TeacherId);
                    course.Teacher = info;
                    // Start and deadline times are converted with DateTime.ToLocalTime before the
                    // course is shown.
                    course.StarTime = course.StarTime.ToLocalTime();
                    course.Deadline = course.Deadline.ToLocalTime();

                    if (_notStartedCourses.FirstOrDefault(m => m.Id == course.Id) == null)
                    {
                        _notStartedCourses.Add(course);
                    }
                }
            }
        }

        /// <summary>
        /// Selects stored courses whose ids appear in the saved sign-up list and pages them by
        /// StarTime, newest first. Only within that page are they reordered by State descending, so
        /// the ordering by State never crosses page boundaries.
        /// </summary>
        private void LoadLocalMyCourrses(int pageIndex, int pageSize)
        {
            using (_signedUpCourses.LockOnCollectionChanged())
            {
                var signedUpCourseIds = GetSignedUpCoursesFromFile().ToList();
                var localCourses = this
                    .LocalDataManager.GetAll<LocalCourse>()
                    .Where(c => signedUpCourseIds.Contains(c.Id))
                    .OrderByDescending(c => c.StarTime).Skip(pageIndex * pageSize).Take(pageSize).ToList()
                    .OrderByDescending(c => c.State);
                foreach (var course in localCourses.ToList())
                {
                    var info = LocalDataManager.Get<TeacherInfo>(course.TeacherId);
                    course.Teacher = info;
                    course.StarTime = course.StarTime.ToLocalTime();
                    course.Deadline = course.Deadline.ToLocalTime();

                    if (signedUpCourseIds.FirstOrDefault(s => s == course.Id) != null
                        && _signedUpCourses.FirstOrDefault(m => m.Id == course.Id) == null)
                    {
                        _signedUpCourses.Add(course);
                    }
                }
            }
        }

        /// <summary>
        /// Looks the course up in both lists, so signing up for a course that is only in the
        /// not-started list adds that same object to the signed-up list. If neither list holds the
        /// id, nothing changes and the stored ids are not rewritten.
        /// </summary>
        private void ChangeSignUpState(string courseId, bool isSignUp)
        {
            var currentCourse =
                _signedUpCourses.Union(_notStartedCourses).FirstOrDefault(c => c.Id == courseId);
            if (currentCourse != null)
            {
                if (isSignUp)
                {
                    if (!_signedUpCourses.Contains(currentCourse))
                    {
                        _signedUpCourses.Add(currentCourse);
                    }
                }
                else
                {
                    if (_signedUpCourses.Contains(currentCourse))
                    {
                        _signedUpCourses.Remove(currentCourse);
                    }
                }
                StoreSignedUpCoursesToFile(_signedUpCourses.Select(c => c.Id).ToList());
            }
        }

        /// <summary>
        /// Adds the course only if all of the following hold: fewer than five courses are held, the
        /// id is new to the list, Poster is non-empty, and the state is NotStarted.
        /// </summary>
        private void AddShowPosterCourse(LocalCourse course)
        {
            if (_showPosterCourses.Count < MaxPosterCount
                && _showPosterCourses.FirstOrDefault(s => s.Id == course.Id) == null)
            {
                if (!string.IsNullOrEmpty(course.Poster) && course.State == CourseState.NotStarted)
                {
                    _showPosterCourses.Add(course);
                }
            }
        }

        /// <summary>
        /// Updates the stored CourseExtensions record against courseIds. It appends the ids that
        /// are not stored yet, then removes the stored ids that are absent from courseIds. If no
        /// record exists, it creates one from courseIds.
        /// </summary>
        private void StoreSignedUpCoursesToFile(IList<string> courseIds)
        {
            var courseId = LocalDataManager.Get<CourseExtensions>(string.Empty);
            if (courseId != null)
            {
                var storedIds = courseId.Values;
                var addIds = courseIds.Where(c => !storedIds.Contains(c));
                courseId.Values.AddRange(addIds);
                var removeIds = storedIds.Where(c => !courseIds.Contains(c)).ToList();
                removeIds.ForEach(r => courseId.Values.Remove(r));
            }
            else
            {
                courseId = new CourseExtensions(courseIds.ToList()) { Id = "HasSignedUp" };
            }
            LocalDataManager.Store(courseId);
        }

        /// <summary>
        /// Returns an empty list when no record is stored, so callers can filter against it without
        /// a null check.
        /// </summary>
        private IEnumerable<string> GetSignedUpCoursesFromFile()
        {
            var courseId = LocalDataManager.Get<CourseExtensions>(string.Empty);
            return courseId != null ? courseId.Values : new List<string>();
        }
    }
}
