/*
 * Builds the shared MessageTag objects for the API messages and their fields. Each property gets
 * one APITag. The tag's numeric id and name come from an APITagId member, and its TransferType
 * gives the kind of value the field carries. InitializeTags has to run before any property is
 * read, because every property is null until then. Only InitializeTags assigns the properties. The
 * guard flag makes every call after the first complete one a no-op, so all readers share one
 * instance per tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    /// <summary>
    /// Holds one shared MessageTag per API field and message; the id comes from APITagId.
    /// Every property stays null until InitializeTags runs.
    /// </summary>
    internal class APITags
    {
        /// <summary>
        /// Becomes true only after the last tag is assigned. A call that throws partway therefore
        /// leaves it false, and the next call rebuilds every tag. Once it is true, later calls
        /// return at once and the existing instances stay in place.
        /// </summary>
        private static bool _initialized = false;

        /// <summary>
        /// FindReportByIdRequest, ExamData and the other message and record tags in this class are
        /// Dictionary kind. PatientIds, ExamDatas and ExamDataImages are List. The ids and names
        /// are String, ExamDate is DateTime, and VidType and ImageType are Integer.
        /// </summary>
        public static MessageTag FindReportByIdRequest { get; private set; }
        public static MessageTag FindReportByIdResult { get; private set; }
        public static MessageTag ReportId { get; private set; }
        public static MessageTag FindApiStorageServerRequest { get; private set; }
        public static MessageTag FindApiStorageServerResult { get; private set; }
        public static MessageTag FindExamDatasRequest { get; private set; }
        public static MessageTag FindExamDatasResult { get; private set; }
        public static MessageTag PatientNotExistResult { get; private set; }
        public static MessageTag ExamNotExistResult { get; private set; }
        public static MessageTag PatientIds { get; private set; }
        public static MessageTag PatientId { get; private set; }
        public static MessageTag ExamDatas { get; private set; }
        public static MessageTag ExamData { get; private set; }
        public static MessageTag ExamId { get; private set; }
        public static MessageTag ExamDate { get; private set; }
        public static MessageTag FindExamDataImagesByRecordIdRequest { get; private set; }
        public static MessageTag ExamDatasNotExistResult { get; private set; }
        public static MessageTag FindExamDataImagesResult { get; private set; }
        public static MessageTag TerminalRecordId { get; private set; }
        public static MessageTag ExamDataImages { get; private set; }
        public static MessageTag ExamDataImage { get; private set; }
        /// <summary>
        /// This Application is a String tag built from APITagId. AdminTags declares its own
        /// Application, built from AdminTagId as a Dictionary tag. The two are distinct instances
        /// of different kinds, so the class has to match the message being read or written.
        /// </summary>
        public static MessageTag Application { get; private set; }
        public static MessageTag FileName { get; private set; }
        public static MessageTag VidType { get; private set; }
        public static MessageTag FindExamDataImagesByRecordIdWithImageTypeRequest { get; private set; }
        public static MessageTag ImageType { get; private set; }

        /// <summary>
        /// A new field needs three matching pieces: a member in APITagId, a property above and an
        /// assignment here. Without the assignment, the property is still null after this call.
        /// </summary>
        internal static void InitializeTags()
        {
            if (!_initialized)
            {
                FindReportByIdRequest = new APITag(APITagId.FindReportByIdRequest, TransferType.Dictionary);
                FindReportByIdResult = new APITag(APITagId.FindReportByIdResult, TransferType.Dictionary);
                ReportId = new APITag(APITagId.ReportId, TransferType.String);
                FindApiStorageServerRequest = new APITag(APITagId.FindApiStorageServerRequest, TransferType.Dictionary);
                FindApiStorageServerResult = new APITag(APITagId.FindApiStorageServerResult, TransferType.Dictionary);
                FindExamDatasRequest = new APITag(APITagId.FindExamDatasRequest, TransferType.Dictionary);
                FindExamDatasResult = new APITag(APITagId.FindExamDatasResult, TransferType.Dictionary);
                PatientNotExistResult = new APITag(APITagId.PatientNotExistResult, TransferType.Dictionary);
                ExamNotExistResult = new APITag(APITagId.ExamNotExistResult, TransferType.Dictionary);
                PatientIds = new APITag(APITagId.PatientIds, TransferType.List);
                PatientId = new APITag(APITagId.PatientId, TransferType.String);
                ExamDatas = new APITag(APITagId.ExamDatas, TransferType.List);
                ExamData = new APITag(APITagId.ExamData, TransferType.Dictionary);
                ExamId = new APITag(APITagId.ExamId, TransferType.String);
                ExamDate = new APITag(APITagId.ExamDate, TransferType.DateTime);
                FindExamDataImagesByRecordIdRequest = new APITag(APITagId.FindExamDataImagesByRecordIdRequest, TransferType.Dictionary);
                ExamDatasNotExistResult = new APITag(APITagId.ExamDatasNotExistResult, TransferType.Dictionary);
                FindExamDataImagesResult = new APITag(APITagId.FindExamDataImagesResult, TransferType.Dictionary);
                TerminalRecordId = new APITag(APITagId.TerminalRecordId, TransferType.String);
                ExamDataImages = new APITag(APITagId.ExamDataImages, TransferType.List);
                ExamDataImage = new APITag(APITagId.ExamDataImage, TransferType.Dictionary);
                Application = new APITag(APITagId.Application, TransferType.String);
                FileName = new APITag(APITagId.FileName, TransferType.String);
                VidType = new APITag(APITagId.VidType, TransferType.Integer);
                FindExamDataImagesByRecordIdWithImageTypeRequest = new APITag(APITagId.FindExamDataImagesByRecordIdWithImageTypeRequest, TransferType.Dictionary);
                ImageType = new APITag(APITagId.ImageType, TransferType.Integer);

                _initialized = true;
            }
        }
    }

    internal class APITag : MessageTag
    {
        /// <summary>
        /// The enum member supplies the whole identity. Its integer value becomes the id and its
        /// name becomes the tag name, so APITagId.ReportId yields a tag named "ReportId". Renaming
        /// an enum member therefore changes the name the tag carries.
        /// </summary>
        public APITag(APITagId id, TransferType type) :
            base((int)id, id.ToString(), type)
        {
        }
    }
}
