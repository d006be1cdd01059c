/*
 * Base for course managers. The constructor fetches the cloud client, local data and platform
 * managers from AppManager, and the protected On... methods raise the public events with this
 * manager as sender. Poster bytes are cached in local data as CourseImageData, keyed by the id
 * half of a "server/id" token. GetCoursePoster reads that cache and otherwise downloads from the
 * token's server and stores the result. DownLoadCoursePoster uses it as a per-course job and
 * reports success through CourseDetailUpdated. When a newer copy of a course arrives,
 * GetModifedItems must run before ChangeCourseInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Utilities.Executors;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Storage;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Training
{
    /// <summary>
    /// What the training and teaching managers share: the course events passed on from the cloud
    /// client, storing courses with their teachers, and course posters, cached by the id of their
    /// storage token ("server/id") and downloaded one at a time.
    /// </summary>
    public abstract class CourseManagerBase : ClientManager
    {
        protected CourseManagerBase()
        {
            // The managers are looked up once here, so AppManager must have them registered before
            // any subclass is built.
            VCloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            LocalDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            PlatformManager = AppManager.Instance.GetManager<IPlatformManager>();
            // The executor's name includes the concrete type's name, so each subclass gets its own
            // named executor. CancelDownloadPosterAsync cancels this one.
            DownLoadCoursePosters = new SequenceExecutor<LocalCourse>($"{GetType().Name}.Posters");
        }

        protected IvCloudClientManager VCloudClientManager { get; }

        protected ILocalDataManager LocalDataManager { get; }

        protected IPlatformManager PlatformManager { get; }

        protected SequenceExecutor<LocalCourse> DownLoadCoursePosters { get; }

        public event EventHandler<CourseDetailUpdateArgs> CourseDetailUpdated;

        public event EventHandler<IEnumerable<LocalCourse>> CourseWillStarted;

        public event EventHandler<SpeakingStateChangedArgs> SpeakingStateChanged;

        public event EventHandler<AllSpeakingStateChangedArgs> AllSpeakingStateChanged;

        public event EventHandler<AssistantChangedArgs> AssistantChanged;

        public event EventHandler<CourseChannelChangedArgs> CourseTerminalChanged;

        public event EventHandler<CourseChannelChangedArgs> CourseChannelDataChanged;

        public event EventHandler<string> TeacherHasLeft;

        public event EventHandler<SignUpStateChangedArgs> SignedUpStateChanged;

        public async Task<byte[]> GetCoursePosterAsync(string imageToken)
        {
            // Runs the blocking cache lookup and download on the thread pool. An exception thrown
            // there, such as one for a malformed token, surfaces at the await.
            return await Task.Run(() => GetCoursePoster(imageToken));
        }

        /// <summary>
        /// The cached poster, null when there is none.
        /// </summary>
        public byte[] GetLocalPoster(string imageToken)
        {
            if (string.IsNullOrEmpty(imageToken))
            {
                return null;
            }
            // Looks up by the id part of the token, so a token without exactly one '/' throws
            // here. The result is null when nothing is stored under that id.
            return LocalDataManager.Get<CourseImageData>(GetImageIdFromToken(imageToken))?.ImageDatas;
        }

        /// <summary>
        /// The cached poster, else the one downloaded (and cached); null when it can't be had.
        /// </summary>
        public byte[] GetCoursePoster(string imageToken)
        {
            var poster = GetLocalPoster(imageToken);
            // An empty token returns the null from GetLocalPoster. A cached poster is returned
            // without any network access.
            if (poster != null || string.IsNullOrEmpty(imageToken))
            {
                return poster;
            }

            try
            {
                // Example: "server/abc" gives "server" for the connection and "abc" as both the
                // file id and the cache key, the same key GetLocalPoster uses, so the next call is
                // served from the cache.
                var url = imageToken.Split('/');
                var data = StorageHelper.GetFile(new TcpCreator(url[0]), url[1]);
                // An empty answer is neither cached nor returned; it falls through to null, as
                // failures caught below also do.
                if (data.Any())
                {
                    LocalDataManager.Store(new CourseImageData { Id = url[1], ImageDatas = data });
                    return data;
                }
            }
            catch (Exception e)
            {
                // Download errors are logged and swallowed, so the caller only sees null.
                Logger.WriteLineError($"Download course poster {imageToken} failed:{e}");
            }
            return null;
        }

        public async Task CancelDownloadPosterAsync()
        {
            // Cancel is called off the calling thread.
            await Task.Run(() => DownLoadCoursePosters.Cancel());
        }

        protected void OnCourseDetailUpdated(string courseId, IEnumerable<CourseDetailItem> items)
        {
            CourseDetailUpdated?.Invoke(this, new CourseDetailUpdateArgs(courseId, items));
        }

        protected void OnSpeakingStateChanged(object sender, SpeakingStateChangedArgs e)
        {
            // These handlers take (sender, args), so they can be attached straight to source
            // events. Each one re-raises the event with this manager as sender.
            SpeakingStateChanged?.Invoke(this, e);
        }

        protected void OnAllSpeakingStateChanged(object sender, AllSpeakingStateChangedArgs e)
        {
            AllSpeakingStateChanged?.Invoke(this, e);
        }

        protected void OnAssistantChanged(object sender, AssistantChangedArgs e)
        {
            AssistantChanged?.Invoke(this, e);
        }

        protected void OnCourseTerminalChanged(object sender, CourseChannelChangedArgs e)
        {
            CourseTerminalChanged?.Invoke(this, e);
        }

        protected void OnCourseChannelDataChanged(object sender, CourseChannelChangedArgs e)
        {
            CourseChannelDataChanged?.Invoke(this, e);
        }

        protected void OnTeacherHasLeft(object sender, string courseId)
        {
            TeacherHasLeft?.Invoke(this, courseId);
        }

        protected void OnSignedUpStateChanged(object sender, SignUpStateChangedArgs e)
        {
            SignedUpStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// The course row and, when known, its teacher's row.
        /// </summary>
        protected void StoreCourse(LocalCourse course)
        {
            LocalDataManager.Store(course);
            // The teacher is its own row and is stored only when the course carries one. A null
            // teacher leaves any stored teacher row as it is.
            if (course.Teacher != null)
            {
                LocalDataManager.Store(course.Teacher);
            }
        }

        protected void DeleteCourses(IList<string> courseIds)
        {
            // Deletes course rows only; teacher rows written by StoreCourse stay.
            LocalDataManager.DeleteMany<LocalCourse>(courseIds);
        }

        protected bool CheckImageExist(string imageToken)
        {
            // Checks the cache only and never downloads. The same token-form rule as
            // GetLocalPoster applies.
            return GetLocalPoster(imageToken) != null;
        }

        /// <summary>
        /// A poster job: a poster got is announced as a change of the course's poster.
        /// </summary>
        protected bool DownLoadCoursePoster(LocalCourse course)
        {
            // Downloads the poster when it is not cached. The event carries the poster token, not
            // the bytes, which GetLocalPoster then finds in the cache. A course with no poster
            // token raises no event.
            if (GetCoursePoster(course.Poster) != null)
            {
                OnCourseDetailUpdated(course.Id, new List<CourseDetailItem> { new CourseDetailItem(CourseDetailItemType.Poster, course.Poster) });
            }
            // Returns true whether or not a poster was obtained.
            return true;
        }

        /// <summary>
        /// "host:port/id" gives "id"; a token of another form throws.
        /// </summary>
        protected static string GetImageIdFromToken(string imageToken)
        {
            var url = imageToken.Split('/');
            // Exactly two parts are required, so "a/b/c" and "abc" both throw.
            if (url.Length == 2)
            {
                return url[1];
            }
            throw new InvalidDataException("No file token in token.");
        }

        /// <summary>
        /// The course values the new copy changes, each with its new value.
        /// </summary>
        protected IEnumerable<CourseDetailItem> GetModifedItems(LocalCourse oldCourse, LocalCourse newCourse)
        {
            var items = new List<CourseDetailItem>();
            // Items are added in a fixed field order. For example, a course whose name and price
            // changed yields a Name item and then a Price item, each holding the new value.
            // ChatTableId, StudentIds and Teacher are not compared. Call this before
            // ChangeCourseInfo, because afterwards the two copies match and the list comes back
            // empty.
            if (oldCourse.Name != newCourse.Name) items.Add(new CourseDetailItem(CourseDetailItemType.Name, newCourse.Name));
            if (oldCourse.Information != newCourse.Information) items.Add(new CourseDetailItem(CourseDetailItemType.Information, newCourse.Information));
            if (oldCourse.Price != newCourse.Price) items.Add(new CourseDetailItem(CourseDetailItemType.Price, newCourse.Price));
            if (oldCourse.State != newCourse.State) items.Add(new CourseDetailItem(CourseDetailItemType.State, newCourse.State));
            if (oldCourse.StarTime != newCourse.StarTime) items.Add(new CourseDetailItem(CourseDetailItemType.StarTime, newCourse.StarTime));
            if (oldCourse.Duration != newCourse.Duration) items.Add(new CourseDetailItem(CourseDetailItemType.Duration, newCourse.Duration));
            if (oldCourse.Deadline != newCourse.Deadline) items.Add(new CourseDetailItem(CourseDetailItemType.Deadline, newCourse.Deadline));
            if (oldCourse.ApplyState != newCourse.ApplyState) items.Add(new CourseDetailItem(CourseDetailItemType.ApplyState, newCourse.ApplyState));
            if (oldCourse.TeacherId != newCourse.TeacherId) items.Add(new CourseDetailItem(CourseDetailItemType.TeacherId, newCourse.TeacherId));
            if (oldCourse.Poster != newCourse.Poster) items.Add(new CourseDetailItem(CourseDetailItemType.Poster, newCourse.Poster));
            return items;
        }

        /// <summary>
        /// Copies the new copy's values into the course held, so views bound to it keep it.
        /// </summary>
        protected void ChangeCourseInfo(LocalCourse oldCourse, LocalCourse newCourse)
        {
            oldCourse.Name = newCourse.Name;
            oldCourse.Information = newCourse.Information;
            oldCourse.Price = newCourse.Price;
            oldCourse.State = newCourse.State;
            oldCourse.StarTime = newCourse.StarTime;
            oldCourse.Duration = newCourse.Duration;
            oldCourse.Deadline = newCourse.Deadline;
            oldCourse.ApplyState = newCourse.ApplyState;
            oldCourse.TeacherId = newCourse.TeacherId;
            oldCourse.Poster = newCourse.Poster;
            // A null chat table id or teacher in the new copy keeps the old value. StudentIds is
            // taken as is, even when it is null.
            oldCourse.ChatTableId = newCourse.ChatTableId ?? oldCourse.ChatTableId;
            oldCourse.StudentIds = newCourse.StudentIds;
            oldCourse.Teacher = newCourse.Teacher ?? oldCourse.Teacher;
        }
    }
}
