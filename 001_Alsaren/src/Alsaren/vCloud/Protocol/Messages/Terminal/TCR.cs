/*
 * Shared protocol results for terminal operations: one OK result and a set of error results. Each
 * error pairs a fixed text with a code from the private TCRFailCode enum. All instances are
 * created once, when TCR is first used, and are exposed as static read-only properties, so every
 * caller receives the same object.
 */
using System;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Common;

namespace Alsaren.vCloud.Protocol.Messages.Terminal {
    class TCR {

        #region fail

        /// <summary>
        /// Codes start at Int32.MinValue and rise by one, so every code is negative.
        /// SessionUnauthenticated is -2147483648, and FindPatientNameByIdentityCardIdFailed, at
        /// offset 17, is -2147483631. A new code takes the next offset, 18, so the existing values
        /// stay unchanged.
        /// </summary>
        enum  TCRFailCode {
            SessionUnauthenticated = Int32.MinValue,
            AccountUnauthenticated = Int32.MinValue+1,
            LeafUnauthenticated = Int32.MinValue+2,
            GetWorkOrdersFail = Int32.MinValue+3,
            OutOfWorkOrderNumber = Int32.MinValue+4,
            UpdateWorkOrderStateFailed = Int32.MinValue + 5,
            TerminalChanged = Int32.MinValue + 6,
            GetDiagnosisPackagesFailed = Int32.MinValue + 7,
            GetDiagnosisDoctorsFailed = Int32.MinValue + 8,
            CreateWorkOrderFailed = Int32.MinValue + 9,
            LoadWorkOrdersFailed = Int32.MinValue + 10,
            RefreshWorkOrderStateFailed = Int32.MinValue + 11,
            LoadWorkOrderDetailsFailed = Int32.MinValue + 12,
            GetOrCreateWorkOrderIdFailed = Int32.MinValue + 13,
            GetMedicalRecordsFailed = Int32.MinValue + 14,
            GetTerminalRecordFailed = Int32.MinValue + 15,
            DeleteWorkOrderFailed = Int32.MinValue + 16,
            FindPatientNameByIdentityCardIdFailed = Int32.MinValue + 17,
        }

        #endregion

        #region ok

        /// <summary>
        /// A single shared instance, returned to every caller rather than created for each reply.
        /// </summary>
        public static OKResult OK { get; } = new OKResult();

        #endregion

        #region errors

        /// <summary>
        /// The enum is private, so callers get the numeric code only through these ErrorResult
        /// instances.
        /// </summary>
        public static ErrorResult SessionUnauthenticated { get; } = new ErrorResult((int) TCRFailCode.SessionUnauthenticated,
            "Session unauthenticated.");

        public static ErrorResult AccountUnauthenticated { get; } =new ErrorResult((int) TCRFailCode.AccountUnauthenticated,
            "Account unauthenticated.");

        public static ErrorResult LeafUnauthenticated { get; } =new ErrorResult((int) TCRFailCode.LeafUnauthenticated,
            "Leaf unauthenticated.");

        /// <summary>
        /// The $ prefix has no effect here because the string contains no placeholders.
        /// </summary>
        public static ErrorResult GetWorkOrdersFailed { get; } = new ErrorResult((int) TCRFailCode.GetWorkOrdersFail,
            $"get workorders failed.");

        public static ErrorResult OutOfWorkOrderNumber { get; } =new ErrorResult((int) TCRFailCode.OutOfWorkOrderNumber,
            $"out of workorder number.");

        public static ErrorResult UpdateWorkOrderStateFailed { get; } = new ErrorResult((int) TCRFailCode.UpdateWorkOrderStateFailed,
            "update workorder state failed");

        public static ErrorResult TerminalChanged { get; } =
            new ErrorResult((int) TCRFailCode.TerminalChanged,
                "terminal changed");

        public static ErrorResult GetDiagnosisPackagesFailed { get; } = new ErrorResult((int) TCRFailCode.GetDiagnosisPackagesFailed,
            "get diagnosis packages failed");

        public static ErrorResult GetDiagnosisDoctorsFailed { get; } = new ErrorResult((int) TCRFailCode.GetDiagnosisDoctorsFailed,
            "get diagnosis doctors failed");

        public static ErrorResult CreateWorkOrderFailed { get; } = new ErrorResult((int) TCRFailCode.CreateWorkOrderFailed,
            "create workorder failed");

        /// <summary>
        /// From here on the properties are typed as Message, although each holds an ErrorResult.
        /// Code that needs ErrorResult members has to cast.
        /// </summary>
        public static Message LoadWorkOrdersFailed { get; } =
            new ErrorResult((int) TCRFailCode.LoadWorkOrdersFailed,
                "load workorder failed");

        public static Message RefreshWorkOrderStateFailed
        { get; } =
            new ErrorResult((int) TCRFailCode.RefreshWorkOrderStateFailed,
                "refresh workorder state failed");

        public static Message LoadWorkOrderDetailsFailed
        { get; } =
            new ErrorResult((int) TCRFailCode.LoadWorkOrderDetailsFailed,
                "load workorder details failed");

        public static Message GetOrCreateWorkOrderIdFailed
        { get; } =
            new ErrorResult((int) TCRFailCode.GetOrCreateWorkOrderIdFailed,
                "get or create workorder id failed");

        public static Message GetMedicalRecordsFailed
        { get; } =
            new ErrorResult((int) TCRFailCode.GetMedicalRecordsFailed,
                "get medical records failed");

        public static Message GetTerminalRecordFailed
        { get; } =
            new ErrorResult((int) TCRFailCode.GetTerminalRecordFailed,
                "get terminal record failed");

        /// <summary>
        /// The text speaks of removing a work order by id, while the property and the enum code are
        /// named DeleteWorkOrderFailed.
        /// </summary>
        public static Message DeleteWorkOrderFailed
        { get; } =
            new ErrorResult((int) TCRFailCode.DeleteWorkOrderFailed,
                "remove work order by id failed");

        public static Message FindPatientNameByIdentityCardIdFailed
        { get; } =
            new ErrorResult((int) TCRFailCode.FindPatientNameByIdentityCardIdFailed,
                "Find patient name by identity card id failed");

        #endregion
    }
}
