/*
 * Creates, once, the tags for terminal data, records, patient fields and storage addresses.
 * InitializeTags builds one TerminalTag per property from a TerminalTagId member and a
 * TransferType. Messages and their success or result answers use Dictionary, ids and names use
 * String, DataType, GenderType and StoragerPort use Integer, and CreateTime and Birthday use
 * DateTime. Several names match tags in ReportTags, but these are built from a different id enum
 * and are separate objects.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    /// <summary>
    /// Holds one shared MessageTag per terminal field and message; the id comes from TerminalTagId.
    /// Every property stays null until InitializeTags runs.
    /// </summary>
    internal class TerminalTags
    {
        /// <summary>
        /// Set only at the end of InitializeTags, so a throw partway through leaves it false and
        /// the next call rebuilds every tag.
        /// </summary>
        private static bool _initialized = false;

        public static MessageTag TerminalDataId { get; private set; }
        public static MessageTag DataType { get; private set; }
        public static MessageTag AddTerminalData { get; private set; }
        public static MessageTag AddTerminalDataSuccess { get; private set; }
        public static MessageTag TerminalRecordId { get; private set; }
        public static MessageTag GetTerminalRecord { get; private set; }
        public static MessageTag GetTerminalRecordSuccess { get; private set; }
        /// <summary>
        /// StoragerInfo is a Dictionary grouping StoragerAddress, a String, and StoragerPort, an
        /// Integer.
        /// </summary>
        public static MessageTag StoragerInfo { get; private set; }
        public static MessageTag StoragerAddress { get; private set; }
        public static MessageTag StoragerPort { get; private set; }
        public static MessageTag TerminalId { get; private set; }
        public static MessageTag RecordInfo { get; private set; }
        /// <summary>
        /// ExamId, CreateTime, FirstName, LastName, PatientId and Birthday share names with
        /// ReportTags members. These come from TerminalTagId, so they are different objects.
        /// </summary>
        public static MessageTag ExamId { get; private set; }
        public static MessageTag CreateTime { get; private set; }
        /// <summary>
        /// Gender is an Integer here, whereas ReportTags carries it as the Bool IsMale.
        /// </summary>
        public static MessageTag GenderType { get; private set; }
        public static MessageTag FirstName { get; private set; }
        public static MessageTag LastName { get; private set; }
        public static MessageTag AddRecord { get; private set; }
        public static MessageTag AddRecordSuccess { get; private set; }
        public static MessageTag PatientId { get; private set; }
        public static MessageTag Birthday { get; private set; }
        /// <summary>
        /// GetTerminalDataTargetUrl and its result are a Dictionary pair, and the result carries
        /// the String TerminalDataTargetUrl.
        /// </summary>
        public static MessageTag GetTerminalDataTargetUrl { get; private set; }
        public static MessageTag GetTerminalDataTargetUrlResult { get; private set; }
        public static MessageTag TerminalDataTargetUrl { get; private set; }
        public static MessageTag ImageFileToken { get; private set; }
        public static MessageTag Application { get; private set; }

        internal static void InitializeTags()
        {
            // Repeat calls skip the block, so earlier references stay the same objects.
            if (!_initialized)
            {
                TerminalDataId = new TerminalTag(TerminalTagId.TerminalDataId, TransferType.String);
                DataType = new TerminalTag(TerminalTagId.DataType, TransferType.Integer);
                AddTerminalData = new TerminalTag(TerminalTagId.AddTerminalData, TransferType.Dictionary);
                AddTerminalDataSuccess = new TerminalTag(TerminalTagId.AddTerminalDataSuccess, TransferType.Dictionary);
                TerminalRecordId = new TerminalTag(TerminalTagId.TerminalRecordId, TransferType.String);
                GetTerminalRecord = new TerminalTag(TerminalTagId.GetTerminalRecord, TransferType.Dictionary);
                GetTerminalRecordSuccess = new TerminalTag(TerminalTagId.GetTerminalRecordSuccess, TransferType.Dictionary);
                StoragerInfo = new TerminalTag(TerminalTagId.StoragerInfo, TransferType.Dictionary);
                StoragerAddress = new TerminalTag(TerminalTagId.StoragerAddress, TransferType.String);
                // The port travels as an Integer, separate from the String address.
                StoragerPort = new TerminalTag(TerminalTagId.StoragerPort, TransferType.Integer);
                TerminalId = new TerminalTag(TerminalTagId.TerminalId, TransferType.String);
                RecordInfo = new TerminalTag(TerminalTagId.RecordInfo, TransferType.Dictionary);
                ExamId = new TerminalTag(TerminalTagId.ExamId, TransferType.String);
                CreateTime = new TerminalTag(TerminalTagId.CreateTime, TransferType.DateTime);
                GenderType = new TerminalTag(TerminalTagId.GenderType, TransferType.Integer);
                FirstName = new TerminalTag(TerminalTagId.FirstName, TransferType.String);
                LastName = new TerminalTag(TerminalTagId.LastName, TransferType.String);
                AddRecord = new TerminalTag(TerminalTagId.AddRecord, TransferType.Dictionary);
                AddRecordSuccess = new TerminalTag(TerminalTagId.AddRecordSuccess, TransferType.Dictionary);
                PatientId = new TerminalTag(TerminalTagId.PatientId, TransferType.String);
                Birthday = new TerminalTag(TerminalTagId.Birthday, TransferType.DateTime);
                GetTerminalDataTargetUrl = new TerminalTag(TerminalTagId.GetTerminalDataTargetUrl, TransferType.Dictionary);
                GetTerminalDataTargetUrlResult = new TerminalTag(TerminalTagId.GetTerminalDataTargetUrlResult, TransferType.Dictionary);
                TerminalDataTargetUrl = new TerminalTag(TerminalTagId.TerminalDataTargetUrl, TransferType.String);
                // ImageFileToken and Application are plain Strings.
                ImageFileToken = new TerminalTag(TerminalTagId.ImageFileToken, TransferType.String);
                Application = new TerminalTag(TerminalTagId.Application, TransferType.String);

                // Marked only after all tags exist.
                _initialized = true;
            }
        }
    }

    internal class TerminalTag : MessageTag
    {
        /// <summary>
        /// Uses the member's int value as the id and its name as the name, so
        /// TerminalTagId.DataType is named "DataType".
        /// </summary>
        public TerminalTag(TerminalTagId id, TransferType type) :
            base((int)id, id.ToString(), type)
        {
        }
    }
}
