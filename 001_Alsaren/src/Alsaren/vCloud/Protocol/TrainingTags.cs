/*
 * Creates the course and training message tags once and shares them through static properties.
 * InitializeTags builds a TrainingTag for each property. Each one pairs a TrainingTagId member
 * with the TransferType its value is sent as. It then sets a flag so that later calls keep the
 * first instances. TrainingTag turns the enum member into the integer id and the name that
 * MessageTag holds. Requests, results, notifications and the ...Message and ...Success tags use
 * Dictionary, the plural tags use List, and single fields use String, Integer, Float, DateTime,
 * Bool or Binary.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    /// <summary>
    /// Holds one shared MessageTag per course and training field and message; the id comes from TrainingTagId.
    /// Every property stays null until InitializeTags runs.
    /// </summary>
    internal class TrainingTags
    {
        /// <summary>
        /// Becomes true only after the last assignment in InitializeTags. While it is false,
        /// InitializeTags builds the whole set from the start.
        /// </summary>
        private static bool _initialized = false;

        /// <summary>
        /// The private setters make InitializeTags the only writer. The properties are declared as
        /// MessageTag, but the objects stored in them are TrainingTag instances, so readers see
        /// only the base members.
        /// </summary>
        public static MessageTag Id { get; private set; }
        public static MessageTag CourseId { get; private set; }
        public static MessageTag StudentId { get; private set; }
        public static MessageTag Name { get; private set; }
        public static MessageTag Information { get; private set; }
        public static MessageTag Price { get; private set; }
        public static MessageTag State { get; private set; }
        public static MessageTag StarTime { get; private set; }
        public static MessageTag Duration { get; private set; }
        public static MessageTag Deadline { get; private set; }
        public static MessageTag ApplyState { get; private set; }
        public static MessageTag TeacherId { get; private set; }
        public static MessageTag TeacherName { get; private set; }
        public static MessageTag NickName { get; private set; }
        public static MessageTag FirstName { get; private set; }
        public static MessageTag LastName { get; private set; }
        public static MessageTag Introduction { get; private set; }
        public static MessageTag SmallAvatar { get; private set; }
        public static MessageTag StudentName { get; private set; }
        public static MessageTag Courses { get; private set; }
        public static MessageTag StudentIds { get; private set; }
        public static MessageTag StudentState { get; private set; }
        public static MessageTag AssistantId { get; private set; }
        public static MessageTag UpLoadUrl { get; private set; }
        public static MessageTag DownLoadUrl { get; private set; }
        public static MessageTag OperatorId { get; private set; }
        public static MessageTag ConversationId { get; private set; }
        public static MessageTag ChannelMessage { get; private set; }
        public static MessageTag CourseMessage { get; private set; }
        public static MessageTag TeacherMessage { get; private set; }
        public static MessageTag ApplyCourseRequest { get; private set; }
        public static MessageTag SignUpCourseRequest { get; private set; }
        public static MessageTag CancelSignedUpCourseRequest { get; private set; }
        public static MessageTag GetCoursesSuccess { get; private set; }
        public static MessageTag ApplyCourseSuccess { get; private set; }
        public static MessageTag FindSignedUpCoursesRequest { get; private set; }
        public static MessageTag FindAllCoursesRequest { get; private set; }
        public static MessageTag FindAppliedCoursesRequest { get; private set; }
        public static MessageTag FindNotStartedCoursesRequest { get; private set; }
        public static MessageTag ChangeCourseStateRequest { get; private set; }
        public static MessageTag ChangeCourseInfoRequest { get; private set; }
        public static MessageTag DeleteAppliedCoursesRequest { get; private set; }
        public static MessageTag ChangeCourseApplyStateRequest { get; private set; }
        public static MessageTag StartCourseRequest { get; private set; }
        public static MessageTag FinishCourseRequest { get; private set; }
        public static MessageTag SetStudentSpeakingStateRequest { get; private set; }
        public static MessageTag StartCourseResult { get; private set; }
        public static MessageTag StudentEnterNotification { get; private set; }
        public static MessageTag StudentLeaveNotification { get; private set; }
        public static MessageTag EnterClassRequest { get; private set; }
        public static MessageTag LeaveClassRequest { get; private set; }
        public static MessageTag SpeakingStateChangeNotification { get; private set; }
        public static MessageTag CourseStateChangedNotification { get; private set; }
        public static MessageTag CourseStartedNotification { get; private set; }
        public static MessageTag Channels { get; private set; }
        public static MessageTag ChannelDescription { get; private set; }
        public static MessageTag Poster { get; private set; }
        public static MessageTag Url { get; private set; }
        public static MessageTag CourseStartPushNotification { get; private set; }
        public static MessageTag CourseStartPullNotification { get; private set; }
        public static MessageTag AppointOrCancelAssistantRequest { get; private set; }
        public static MessageTag IsAppoint { get; private set; }
        public static MessageTag GetCourseStorageServerRequest { get; private set; }
        public static MessageTag GetCourseStorageServerResult { get; private set; }
        public static MessageTag StorageServerUrl { get; private set; }
        public static MessageTag FindCourseChannelsRequest { get; private set; }
        public static MessageTag FindCourseChannelsResult { get; private set; }
        public static MessageTag IsTeacher { get; private set; }
        public static MessageTag IsNoSpeaking { get; private set; }
        public static MessageTag IsAssistant { get; private set; }
        public static MessageTag StudentMessage { get; private set; }
        public static MessageTag FindCourseMembersRequest { get; private set; }
        public static MessageTag FindCourseMembersResult { get; private set; }
        public static MessageTag Students { get; private set; }
        public static MessageTag TerminalId { get; private set; }
        public static MessageTag ChangeTerminalRequest { get; private set; }
        public static MessageTag CourseTerminalChangeNotification { get; private set; }
        public static MessageTag EnterClassResult { get; private set; }
        public static MessageTag AccountId { get; private set; }
        public static MessageTag AssistantChangedNotification { get; private set; }
        public static MessageTag AllIsNoSpeakingNotification { get; private set; }
        public static MessageTag IsAllNoSpeaking { get; private set; }
        /// <summary>
        /// Both names keep their spelling from TrainingTagId. The enum member name becomes the tag
        /// name, so renaming the property does not change the tag name, but renaming the enum
        /// member does.
        /// </summary>
        public static MessageTag StudnetSpeakingStateMessage { get; private set; }
        public static MessageTag StudnetSpeakingStateMessageList { get; private set; }
        public static MessageTag TeacherHasLeftNotification { get; private set; }
        public static MessageTag PageIndex { get; private set; }
        public static MessageTag PageSize { get; private set; }
        public static MessageTag TeacherState { get; private set; }
        public static MessageTag FindCoursesByTeacherRequest { get; private set; }
        public static MessageTag KeyWord { get; private set; }
        public static MessageTag SignedUpNotification { get; private set; }
        public static MessageTag IsSignedUp { get; private set; }
        public static MessageTag CourseFilters { get; private set; }
        public static MessageTag CourseFilter { get; private set; }
        public static MessageTag ConversationName { get; private set; }
        public static MessageTag MasterId { get; private set; }

        /// <summary>
        /// Builds every tag on the first call and returns at once on later calls. A reference read
        /// after the first call stays the same object for as long as the process runs.
        /// </summary>
        internal static void InitializeTags()
        {
            // This guard makes repeated calls harmless. A second call leaves the existing
            // TrainingTag instances in place instead of creating new ones, so tags fetched earlier
            // are identical to those read later.
            if (!_initialized)
            {
                // Id, CourseId, StudentId and every other ...Id tag in this set use String, as do
                // the name and text fields. A TransferType set here applies wherever the shared
                // tag is used.
                Id = new TrainingTag(TrainingTagId.Id, TransferType.String);
                CourseId = new TrainingTag(TrainingTagId.CourseId, TransferType.String);
                StudentId = new TrainingTag(TrainingTagId.StudentId, TransferType.String);
                Name = new TrainingTag(TrainingTagId.Name, TransferType.String);
                Information = new TrainingTag(TrainingTagId.Information, TransferType.String);
                // Price is the only Float tag in this set.
                Price = new TrainingTag(TrainingTagId.Price, TransferType.Float);
                // State, Duration, ApplyState, StudentState and TeacherState are all sent as
                // Integer values.
                State = new TrainingTag(TrainingTagId.State, TransferType.Integer);
                // StarTime and Deadline are the DateTime tags. StarTime keeps its spelling from
                // TrainingTagId, and that spelling becomes the tag name.
                StarTime = new TrainingTag(TrainingTagId.StarTime, TransferType.DateTime);
                Duration = new TrainingTag(TrainingTagId.Duration, TransferType.Integer);
                Deadline = new TrainingTag(TrainingTagId.Deadline, TransferType.DateTime);
                ApplyState = new TrainingTag(TrainingTagId.ApplyState, TransferType.Integer);
                TeacherId = new TrainingTag(TrainingTagId.TeacherId, TransferType.String);
                TeacherName = new TrainingTag(TrainingTagId.TeacherName, TransferType.String);
                NickName = new TrainingTag(TrainingTagId.NickName, TransferType.String);
                FirstName = new TrainingTag(TrainingTagId.FirstName, TransferType.String);
                LastName = new TrainingTag(TrainingTagId.LastName, TransferType.String);
                Introduction = new TrainingTag(TrainingTagId.Introduction, TransferType.String);
                // SmallAvatar is the only Binary tag in this set, so it carries raw bytes rather
                // than text.
                SmallAvatar = new TrainingTag(TrainingTagId.SmallAvatar, TransferType.Binary);
                StudentName = new TrainingTag(TrainingTagId.StudentName, TransferType.String);
                // Courses and StudentIds are List tags. The constructor takes only a TransferType,
                // so the tag itself does not fix what kind of item the list holds.
                Courses = new TrainingTag(TrainingTagId.Courses, TransferType.List);
                StudentIds = new TrainingTag(TrainingTagId.StudentIds, TransferType.List);
                StudentState = new TrainingTag(TrainingTagId.StudentState, TransferType.Integer);
                AssistantId = new TrainingTag(TrainingTagId.AssistantId, TransferType.String);
                UpLoadUrl = new TrainingTag(TrainingTagId.UpLoadUrl, TransferType.String);
                DownLoadUrl = new TrainingTag(TrainingTagId.DownLoadUrl, TransferType.String);
                OperatorId = new TrainingTag(TrainingTagId.OperatorId, TransferType.String);
                ConversationId = new TrainingTag(TrainingTagId.ConversationId, TransferType.String);
                // From ChannelMessage on, the composite tags (messages, requests, results,
                // successes and notifications) are built with TransferType.Dictionary.
                ChannelMessage = new TrainingTag(TrainingTagId.ChannelMessage, TransferType.Dictionary);
                CourseMessage = new TrainingTag(TrainingTagId.CourseMessage, TransferType.Dictionary);
                TeacherMessage = new TrainingTag(TrainingTagId.TeacherMessage, TransferType.Dictionary);
                ApplyCourseRequest = new TrainingTag(TrainingTagId.ApplyCourseRequest, TransferType.Dictionary);
                SignUpCourseRequest = new TrainingTag(TrainingTagId.SignUpCourseRequest, TransferType.Dictionary);
                CancelSignedUpCourseRequest = new TrainingTag(TrainingTagId.CancelSignedUpCourseRequest, TransferType.Dictionary);
                GetCoursesSuccess = new TrainingTag(TrainingTagId.GetCoursesSuccess, TransferType.Dictionary);
                ApplyCourseSuccess = new TrainingTag(TrainingTagId.ApplyCourseSuccess, TransferType.Dictionary);
                FindSignedUpCoursesRequest = new TrainingTag(TrainingTagId.FindSignedUpCoursesRequest, TransferType.Dictionary);
                FindAllCoursesRequest = new TrainingTag(TrainingTagId.FindAllCoursesRequest, TransferType.Dictionary);
                FindAppliedCoursesRequest = new TrainingTag(TrainingTagId.FindAppliedCoursesRequest, TransferType.Dictionary);
                FindNotStartedCoursesRequest = new TrainingTag(TrainingTagId.FindNotStartedCoursesRequest, TransferType.Dictionary);
                ChangeCourseStateRequest = new TrainingTag(TrainingTagId.ChangeCourseStateRequest, TransferType.Dictionary);
                ChangeCourseInfoRequest = new TrainingTag(TrainingTagId.ChangeCourseInfoRequest, TransferType.Dictionary);
                DeleteAppliedCoursesRequest = new TrainingTag(TrainingTagId.DeleteAppliedCoursesRequest, TransferType.Dictionary);
                ChangeCourseApplyStateRequest = new TrainingTag(TrainingTagId.ChangeCourseApplyStateRequest, TransferType.Dictionary);
                StartCourseRequest = new TrainingTag(TrainingTagId.StartCourseRequest, TransferType.Dictionary);
                FinishCourseRequest = new TrainingTag(TrainingTagId.FinishCourseRequest, TransferType.Dictionary);
                SetStudentSpeakingStateRequest = new TrainingTag(TrainingTagId.SetStudentSpeakingStateRequest, TransferType.Dictionary);
                StartCourseResult = new TrainingTag(TrainingTagId.StartCourseResult, TransferType.Dictionary);
                StudentEnterNotification = new TrainingTag(TrainingTagId.StudentEnterNotification, TransferType.Dictionary);
                StudentLeaveNotification = new TrainingTag(TrainingTagId.StudentLeaveNotification, TransferType.Dictionary);
                EnterClassRequest = new TrainingTag(TrainingTagId.EnterClassRequest, TransferType.Dictionary);
                LeaveClassRequest = new TrainingTag(TrainingTagId.LeaveClassRequest, TransferType.Dictionary);
                SpeakingStateChangeNotification = new TrainingTag(TrainingTagId.SpeakingStateChangeNotification, TransferType.Dictionary);
                CourseStateChangedNotification = new TrainingTag(TrainingTagId.CourseStateChangedNotification, TransferType.Dictionary);
                CourseStartedNotification = new TrainingTag(TrainingTagId.CourseStartedNotification, TransferType.Dictionary);
                // Channels is a List and ChannelDescription is an Integer, even though they sit
                // among Dictionary tags. The type comes only from the second argument, never from
                // a tag's position in this sequence.
                Channels = new TrainingTag(TrainingTagId.Channels, TransferType.List);
                ChannelDescription = new TrainingTag(TrainingTagId.ChannelDescription, TransferType.Integer);
                Poster = new TrainingTag(TrainingTagId.Poster, TransferType.String);
                Url = new TrainingTag(TrainingTagId.Url, TransferType.String);
                CourseStartPushNotification = new TrainingTag(TrainingTagId.CourseStartPushNotification, TransferType.Dictionary);
                CourseStartPullNotification = new TrainingTag(TrainingTagId.CourseStartPullNotification, TransferType.Dictionary);
                AppointOrCancelAssistantRequest = new TrainingTag(TrainingTagId.AppointOrCancelAssistantRequest, TransferType.Dictionary);
                // IsAppoint is the first Bool tag. IsTeacher, IsNoSpeaking, IsAssistant,
                // IsAllNoSpeaking and IsSignedUp are Bool as well.
                IsAppoint = new TrainingTag(TrainingTagId.IsAppoint, TransferType.Bool);
                GetCourseStorageServerRequest = new TrainingTag(TrainingTagId.GetCourseStorageServerRequest, TransferType.Dictionary);
                GetCourseStorageServerResult = new TrainingTag(TrainingTagId.GetCourseStorageServerResult, TransferType.Dictionary);
                StorageServerUrl = new TrainingTag(TrainingTagId.StorageServerUrl, TransferType.String);
                FindCourseChannelsRequest = new TrainingTag(TrainingTagId.FindCourseChannelsRequest, TransferType.Dictionary);
                FindCourseChannelsResult = new TrainingTag(TrainingTagId.FindCourseChannelsResult, TransferType.Dictionary);
                IsTeacher = new TrainingTag(TrainingTagId.IsTeacher, TransferType.Bool);
                IsNoSpeaking = new TrainingTag(TrainingTagId.IsNoSpeaking, TransferType.Bool);
                IsAssistant = new TrainingTag(TrainingTagId.IsAssistant, TransferType.Bool);
                StudentMessage = new TrainingTag(TrainingTagId.StudentMessage, TransferType.Dictionary);
                FindCourseMembersRequest = new TrainingTag(TrainingTagId.FindCourseMembersRequest, TransferType.Dictionary);
                FindCourseMembersResult = new TrainingTag(TrainingTagId.FindCourseMembersResult, TransferType.Dictionary);
                Students = new TrainingTag(TrainingTagId.Students, TransferType.List);
                TerminalId = new TrainingTag(TrainingTagId.TerminalId, TransferType.String);
                ChangeTerminalRequest = new TrainingTag(TrainingTagId.ChangeTerminalRequest, TransferType.Dictionary);
                CourseTerminalChangeNotification = new TrainingTag(TrainingTagId.CourseTerminalChangeNotification, TransferType.Dictionary);
                EnterClassResult = new TrainingTag(TrainingTagId.EnterClassResult, TransferType.Dictionary);
                AccountId = new TrainingTag(TrainingTagId.AccountId, TransferType.String);
                AssistantChangedNotification = new TrainingTag(TrainingTagId.AssistantChangedNotification, TransferType.Dictionary);
                AllIsNoSpeakingNotification = new TrainingTag(TrainingTagId.AllIsNoSpeakingNotification, TransferType.Dictionary);
                IsAllNoSpeaking = new TrainingTag(TrainingTagId.IsAllNoSpeaking, TransferType.Bool);
                // StudnetSpeakingStateMessage is a single Dictionary entry, and the next tag,
                // StudnetSpeakingStateMessageList, is a List of the same name.
                StudnetSpeakingStateMessage = new TrainingTag(TrainingTagId.StudnetSpeakingStateMessage, TransferType.Dictionary);
                StudnetSpeakingStateMessageList = new TrainingTag(TrainingTagId.StudnetSpeakingStateMessageList, TransferType.List);
                TeacherHasLeftNotification = new TrainingTag(TrainingTagId.TeacherHasLeftNotification, TransferType.Dictionary);
                PageIndex = new TrainingTag(TrainingTagId.PageIndex, TransferType.Integer);
                PageSize = new TrainingTag(TrainingTagId.PageSize, TransferType.Integer);
                TeacherState = new TrainingTag(TrainingTagId.TeacherState, TransferType.Integer);
                FindCoursesByTeacherRequest = new TrainingTag(TrainingTagId.FindCoursesByTeacherRequest, TransferType.Dictionary);
                KeyWord = new TrainingTag(TrainingTagId.KeyWord, TransferType.String);
                SignedUpNotification = new TrainingTag(TrainingTagId.SignedUpNotification, TransferType.Dictionary);
                IsSignedUp = new TrainingTag(TrainingTagId.IsSignedUp, TransferType.Bool);
                // CourseFilters is sent as a List, while CourseFilter on the next line is a single
                // Integer.
                CourseFilters = new TrainingTag(TrainingTagId.CourseFilters, TransferType.List);
                CourseFilter = new TrainingTag(TrainingTagId.CourseFilter, TransferType.Integer);
                ConversationName = new TrainingTag(TrainingTagId.ConversationName, TransferType.String);
                MasterId = new TrainingTag(TrainingTagId.MasterId, TransferType.String);

                // This is set only after every assignment above has run. If any constructor throws
                // partway, the flag stays false, and the next call starts over from Id and
                // replaces the tags already assigned.
                _initialized = true;
            }
        }
    }

    /// <summary>
    /// Adapts TrainingTagId to MessageTag, so tags in this set are built from enum members instead
    /// of separate numbers and strings.
    /// </summary>
    internal class TrainingTag : MessageTag
    {
        /// <summary>
        /// Passes the enum's underlying integer as the id and the member name from ToString as the
        /// name. For example, a member named Price with value 7 would give id 7 and name "Price". A
        /// value with no named member gets its digits as its name, so (TrainingTagId)999 gives
        /// "999".
        /// </summary>
        public TrainingTag(TrainingTagId id, TransferType type) :
            base((int)id, id.ToString(), type)
        {
        }
    }
}
