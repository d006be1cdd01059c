/*
 * Gathers the client's request outcomes into shared result objects: one OKResult and one
 * ErrorResult per CCRFailCode, each built during type initialization and returned as the same
 * instance on every read. Each ErrorResult pairs its code, cast from the private enum to int, with
 * a fixed English message. The codes count upward from Int32.MinValue, so every failure code is
 * negative and no two are equal.
 */
using System;
using Alsaren.vCloud.Protocol.Messages.Common;

namespace Alsaren.vCloud.Protocol.Messages.Client
{
    /// <summary>
    /// The client's common results, like TCR for the terminal: one shared OK and one ErrorResult per
    /// failure the client tells apart. A reply is matched by its result code.
    /// </summary>
    class CCR
    {
        #region fail

        /// <summary>
        /// Nested without a modifier, so the enum is private to CCR; outside code sees only the int
        /// codes carried by the ErrorResult properties.
        /// </summary>
        enum CCRFailCode
        {
            /// <summary>
            /// Worked numbers: TableNotExits is -2147483648 and each next member adds one, ending
            /// at TerminalAlreadyDeleted = -2147483631; a new failure takes Int32.MinValue + 18 to
            /// keep the codes unique and in order.
            /// </summary>
            TableNotExits = Int32.MinValue,
            ApplyExist = Int32.MinValue + 1,
            GroupNotExist = Int32.MinValue + 2,
            DuplicatedName = Int32.MinValue + 3,
            CourseApplyNotPassed = Int32.MinValue + 4,
            StartTimeNotArrived = Int32.MinValue + 5,
            CourseHasEnded = Int32.MinValue + 6,
            CourseOverdue = Int32.MinValue + 7,
            CourseAlreadyStarted = Int32.MinValue + 8,
            CourseSignedUpDeadlineHasBeenUp = Int32.MinValue + 9,
            CourseHasApprovedOrInApproval = Int32.MinValue + 10,
            CourseNotStart = Int32.MinValue + 11,
            TerminalExist = Int32.MinValue + 12,
            ExccedMaxRegisterTerminalNumber = Int32.MinValue + 13,
            TerminalPassordWrong = Int32.MinValue + 14,
            WorkOrderIsNotInReadyState = Int32.MinValue + 15,
            OutOfWorkOrderNumber = Int32.MinValue + 16,
            TerminalAlreadyDeleted = Int32.MinValue + 17,
        }

        #endregion

        #region ok

        /// <summary>
        /// Getter-only with an initializer, so the single OKResult is made once and every read
        /// returns that same object.
        /// </summary>
        public static OKResult OK { get; } = new OKResult();

        #endregion

        #region errors

        /// <summary>
        /// Code and text are fixed here; these properties have no setter, so a caller needing
        /// another text must build its own ErrorResult.
        /// </summary>
        public static ErrorResult TableNotExits { get; } = new ErrorResult((int)CCRFailCode.TableNotExits, "Chat table not exists.");

        public static ErrorResult ApplyExist { get; } = new ErrorResult((int)CCRFailCode.ApplyExist, "Apply exists.");

        public static ErrorResult GroupNotExist { get; } = new ErrorResult((int)CCRFailCode.GroupNotExist, "Group not exists.");

        public static ErrorResult DuplicatedName { get; } = new ErrorResult((int)CCRFailCode.DuplicatedName, "Duplicated name.");

        public static ErrorResult CourseApplyNotPassed { get; } = new ErrorResult((int)CCRFailCode.CourseApplyNotPassed, "Course apply not passed.");

        public static ErrorResult StartTimeNotArrived { get; } = new ErrorResult((int)CCRFailCode.StartTimeNotArrived, "Start time not arrived.");

        public static ErrorResult CourseHasEnded { get; } = new ErrorResult((int)CCRFailCode.CourseHasEnded, "Course has ended.");

        public static ErrorResult CourseOverdue { get; } = new ErrorResult((int)CCRFailCode.CourseOverdue, "Course overdue.");

        public static ErrorResult CourseAlreadyStarted { get; } = new ErrorResult((int)CCRFailCode.CourseAlreadyStarted, "Course already started.");

        public static ErrorResult CourseSignedUpDeadlineHasBeenUp { get; } = new ErrorResult((int)CCRFailCode.CourseSignedUpDeadlineHasBeenUp, "Course sign-up deadline has been up.");

        public static ErrorResult CourseHasApprovedOrInApproval { get; } = new ErrorResult((int)CCRFailCode.CourseHasApprovedOrInApproval, "Course has been approved or is in approval.");

        public static ErrorResult CourseNotStart { get; } = new ErrorResult((int)CCRFailCode.CourseNotStart, "Course not started.");

        /// <summary>
        /// Each property keeps the name of its CCRFailCode member, which keeps code and property
        /// easy to pair when one is added.
        /// </summary>
        public static ErrorResult TerminalExist { get; } = new ErrorResult((int)CCRFailCode.TerminalExist, "Terminal exists.");

        public static ErrorResult ExccedMaxRegisterTerminalNumber { get; } = new ErrorResult((int)CCRFailCode.ExccedMaxRegisterTerminalNumber, "Exceed max register terminal number.");

        public static ErrorResult TerminalPassordWrong { get; } = new ErrorResult((int)CCRFailCode.TerminalPassordWrong, "Terminal password wrong.");

        public static ErrorResult WorkOrderIsNotInReadyState { get; } = new ErrorResult((int)CCRFailCode.WorkOrderIsNotInReadyState, "Work order is not in ready state.");

        public static ErrorResult OutOfWorkOrderNumber { get; } = new ErrorResult((int)CCRFailCode.OutOfWorkOrderNumber, "Out of work order number.");

        /// <summary>
        /// The last code, Int32.MinValue + 17; a new error needs both a CCRFailCode member and a
        /// property here.
        /// </summary>
        public static ErrorResult TerminalAlreadyDeleted { get; } = new ErrorResult((int)CCRFailCode.TerminalAlreadyDeleted, "Terminal already deleted.");

        #endregion
    }
}
