/*
 * Internal tag ids for training messages, each set explicitly, running from 290001 to 290101 with
 * no gaps or repeats. The names mix data fields such as Name, Price and Deadline with request,
 * result and notification tags. Since every value is written out, reordering the members leaves
 * their numbers unchanged, but editing a number changes the tag.
 */
namespace Alsaren.vCloud.Protocol
{
    internal enum TrainingTagId
    {
        /// <summary>
        /// Ids, course details and teacher fields fill 290001 to 290034; request tags start at
        /// ApplyCourseRequest 290035.
        /// </summary>
        Id = 290001,
        CourseId = 290002,
        StudentId = 290003,
        CourseInfo = 290004,
        Name = 290005,
        Information = 290006,
        Price = 290007,
        State = 290008,
        StarTime = 290009,
        Duration = 290010,
        Deadline = 290011,
        ApplyState = 290012,
        TeacherId = 290013,
        TeacherName = 290014,
        NickName = 290015,
        FirstName = 290016,
        LastName = 290017,
        Introduction = 290018,
        SmallAvatar = 290019,
        StudentName = 290020,
        Courses = 290021,
        CourseIds = 290022,
        StudentIds = 290023,
        StudentState = 290024,
        AssistantId = 290025,
        UpLoadUrl = 290026,
        DownLoadUrl = 290027,
        OperatorId = 290028,
        GroupId = 290029,
        ConversationId = 290030,
        ChannelMessage = 290031,
        CourseMessage = 290032,
        TeacherMessage = 290033,
        CourseMessages = 290034,
        /// <summary>
        /// Requests, results and notifications run from 290035 to 290059, and channel and poster
        /// tags follow from 290060.
        /// </summary>
        ApplyCourseRequest = 290035,
        SignUpCourseRequest = 290036,
        CancelSignedUpCourseRequest = 290037,
        GetCoursesSuccess = 290038,
        ApplyCourseSuccess = 290039,
        FindSignedUpCoursesRequest = 290040,
        FindAllCoursesRequest = 290041,
        FindAppliedCoursesRequest = 290042,
        FindNotStartedCoursesRequest = 290043,
        ChangeCourseStateRequest = 290044,
        ChangeCourseInfoRequest = 290045,
        DeleteAppliedCoursesRequest = 290046,
        ChangeCourseApplyStateRequest = 290047,
        StartCourseRequest = 290048,
        FinishCourseRequest = 290049,
        SetStudentSpeakingStateRequest = 290050,
        SetAssistantRequest = 290051,
        StartCourseResult = 290052,
        StudentEnterNotification = 290053,
        StudentLeaveNotification = 290054,
        EnterClassRequest = 290055,
        LeaveClassRequest = 290056,
        SpeakingStateChangeNotification = 290057,
        CourseStateChangedNotification = 290058,
        CourseStartedNotification = 290059,
        Channels = 290060,
        ChannelDescription = 290061,
        Poster = 290062,
        Url = 290063,
        CourseStartPushNotification = 290064,
        CourseStartPullNotification = 290065,
        AppointOrCancelAssistantRequest = 290066,
        IsAppoint = 290067,

        /// <summary>
        /// Blank lines only group members: GetCourseStorageServerRequest continues the run at
        /// 290068, after IsAppoint at 290067.
        /// </summary>
        GetCourseStorageServerRequest = 290068,
        GetCourseStorageServerResult = 290069,
        StorageServerUrl = 290070,

        FindCourseChannelsRequest = 290071,
        FindCourseChannelsResult = 290072,
        IsTeacher = 290073,
        IsNoSpeaking = 290074,
        IsAssistant = 290075,

        StudentMessage = 290076,

        FindCourseMembersRequest = 290077,
        FindCourseMembersResult = 290078,
        Students = 290079,
        TerminalId = 290080,
        ChangeTerminalRequest = 290081,
        CourseTerminalChangeNotification = 290082,
        /// <summary>
        /// EnterClassResult, at 290083, sits far from its request, EnterClassRequest at 290055.
        /// </summary>
        EnterClassResult = 290083,
        AccountId = 290084,

        AssistantChangedNotification = 290085,
        AllIsNoSpeakingNotification = 290086,
        IsAllNoSpeaking = 290087,
        StudnetSpeakingStateMessage = 290088,
        StudnetSpeakingStateMessageList = 290089,
        TeacherHasLeftNotification = 290090,
        /// <summary>
        /// PageIndex 290091 and PageSize 290092 sit among the notification tags rather than at the
        /// end.
        /// </summary>
        PageIndex = 290091,
        PageSize = 290092,
        TeacherState = 290093,

        FindCoursesByTeacherRequest = 290094,
        KeyWord = 290095,
        SignedUpNotification = 290096,
        IsSignedUp = 290097,
        CourseFilters = 290098,
        CourseFilter = 290099,
        ConversationName = 290100,
        /// <summary>
        /// MasterId, at 290101, is the highest value in the unbroken run from 290001.
        /// </summary>
        MasterId = 290101,
    }
}
