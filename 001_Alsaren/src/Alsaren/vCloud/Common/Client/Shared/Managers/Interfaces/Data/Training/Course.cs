/*
 * Enums for training courses: one names each detail field a course carries, the other lists the
 * outcomes of course operations, with Success and Fail first and then specific validation, timing,
 * upload and network reasons.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training
{
    public enum CourseDetailItemType
    {
        Name,
        Information,
        Price,
        State,
        StarTime,
        Duration,
        Deadline,
        ApplyState,
        TeacherId,
        TeacherName,
        NickName,
        FirstName,
        SecondName,
        SmallAvatar,
        Introduction,
        Poster
    }

    public enum CourseResult
    {
        /// <summary>
        /// Success is the first member and so has the value 0, which means a default-initialized
        /// CourseResult reads as Success.
        /// </summary>
        Success,
        Fail,
        CourseAlreadyStarted,
        DuplicatedName,
        EmptyName,
        TooLongInformation,
        DateTimeCannotBePastedTime,
        DeadlineShoudLessThanStartTime,
        DurationShouldRatherThanZero,
        GetServerUrlFail,
        UpLoadPosterFail,
        CourseSignedUpDeadlineHasBeenUp,
        StartTimeNotArrived,
        CourseApplyNotPassed,
        CourseNotStart,
        CourseHasEnded,
        CourseHasApprovedOrInApproval,
        BeforeCourseNotEnd,
        CourseHasOverdue,
        NetworkDisconnection,
        ErrorWhenIsNotNumber
    }
}
