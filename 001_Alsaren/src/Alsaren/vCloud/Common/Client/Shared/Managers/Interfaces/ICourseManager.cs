/*
 * Declares the client-side course manager, which also loads data before the main page shows. It
 * repeats ICourse's speaking, assistant, terminal, channel-data, teacher-left and sign-up events,
 * and adds course-detail updates and a notice of courses about to start. It fetches course posters
 * by image token asynchronously, synchronously or from local storage, and can cancel poster
 * downloads.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    interface ICourseManager : IClientManager, ILoadDataBeforeShowMainPageManager
    {
        event EventHandler<CourseDetailUpdateArgs> CourseDetailUpdated;
        /// <summary>
        /// Carries a collection of LocalCourse, so a single raise can name several courses.
        /// </summary>
        event EventHandler<IEnumerable<LocalCourse>> CourseWillStarted;

        event EventHandler<SpeakingStateChangedArgs> SpeakingStateChanged;

        event EventHandler<AllSpeakingStateChangedArgs> AllSpeakingStateChanged;

        event EventHandler<AssistantChangedArgs> AssistantChanged;

        event EventHandler<CourseChannelChangedArgs> CourseTerminalChanged;

        event EventHandler<CourseChannelChangedArgs> CourseChannelDataChanged;

        event EventHandler<string> TeacherHasLeft;

        event EventHandler<SignUpStateChangedArgs> SignedUpStateChanged;

        Task<byte[]> GetCoursePosterAsync(string imageToken);

        Task<IEnumerable<Student>> GetSignedUpStudents(string courseId);

        Task<bool> SetStudentStateAsync(string courseId, IEnumerable<string> studentIds, StudentState state, bool isAllNoSpeaking);

        Task<CourseInfo> EnterClassAsync(string courseId);
        byte[] GetLocalPoster(string imageToken);
        byte[] GetCoursePoster(string imageToken);
        /// <summary>
        /// Takes a DateTime named serverTime instead of reading a clock itself, so the caller
        /// supplies the time the check runs against.
        /// </summary>
        void CheckCourse(DateTime serverTime);

        Task CancelDownloadPosterAsync();
    }
}
