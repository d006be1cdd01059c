/*
 * Builds, once, every MessageTag used by the exam record, terminal data, preview image, comment,
 * report and diagnosis result messages, and exposes each through a static property that only
 * InitializeTags sets. Each is a LorvizoTag whose number and name come from one LorvizoTagId
 * member and whose TransferType declares what the tagged element holds. The Get, Success and
 * Result tags and single records such as TerminalRecord or Patient take Dictionary, plural
 * collections such as TerminalRecords or TerminalIds take List, and scalar fields take String,
 * Integer, Bool, DateTime or, for Score alone, Double. Calls after the first successful
 * InitializeTags change nothing.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    /// <summary>
    /// Holds one shared MessageTag per exam record, data, comment and report field and message; the id comes from LorvizoTagId.
    /// Every property stays null until InitializeTags runs.
    /// </summary>
    internal class LorvizoTags
    {
        /// <summary>
        /// Set to true only after the last assignment; if a LorvizoTag constructor throws partway,
        /// the flag stays false and the next call starts again from RdAccountId, reassigning every
        /// property.
        /// </summary>
        private static bool _initialized = false;

        /// <summary>
        /// Each property is typed MessageTag though it holds a LorvizoTag, and the private setter
        /// leaves InitializeTags as the only writer, so a property's object can change only in
        /// calls made before the flag is set.
        /// </summary>
        public static MessageTag RdAccountId { get; private set; }
        public static MessageTag TerminalDataFile { get; private set; }
        public static MessageTag TerminalData { get; private set; }
        /// <summary>
        /// The plural TerminalDatas and TerminalDataFiles are declared List in InitializeTags,
        /// while the singular TerminalData and TerminalDataFile are declared Dictionary.
        /// </summary>
        public static MessageTag TerminalDatas { get; private set; }
        public static MessageTag TerminalDataFiles { get; private set; }
        public static MessageTag DataType { get; private set; }
        /// <summary>
        /// GetTerminalRecordsSuccess, declared further down, shares this name stem; both are
        /// Dictionary tags, as are the other Get tags and their Success or Result partners.
        /// </summary>
        public static MessageTag GetTerminalRecords { get; private set; }
        public static MessageTag RecordFilter { get; private set; }
        /// <summary>
        /// StartDateTime and EndDateTime are DateTime tags, while RecordFilter is a Dictionary tag
        /// and TerminalRecordFilterType an Integer tag.
        /// </summary>
        public static MessageTag StartDateTime { get; private set; }
        public static MessageTag EndDateTime { get; private set; }
        public static MessageTag TerminalRecord { get; private set; }
        public static MessageTag TerminalRecords { get; private set; }
        public static MessageTag TerminalRecordFilterType { get; private set; }
        /// <summary>
        /// ObtainTerminalRecord, FinishTerminalRecord, DeleteFinishedTerminalRecord and
        /// CheckToDoTerminalRecord are all Dictionary tags, as is CheckFinishedTerminalRecord near
        /// the end of this list.
        /// </summary>
        public static MessageTag ObtainTerminalRecord { get; private set; }
        public static MessageTag FinishTerminalRecord { get; private set; }
        public static MessageTag DeleteFinishedTerminalRecord { get; private set; }
        public static MessageTag CheckToDoTerminalRecord { get; private set; }
        public static MessageTag TerminalRecordId { get; private set; }
        /// <summary>
        /// PageIndex, PageSize and TotalCount are Integer tags, Keyword is a String tag and LoadAll
        /// a Bool tag.
        /// </summary>
        public static MessageTag PageIndex { get; private set; }
        public static MessageTag PageSize { get; private set; }
        public static MessageTag Keyword { get; private set; }
        public static MessageTag TotalCount { get; private set; }
        public static MessageTag LoadAll { get; private set; }
        public static MessageTag GetTerminalRecordsSuccess { get; private set; }
        public static MessageTag LastUpdateDateTime { get; private set; }
        /// <summary>
        /// OrganizationIds and TerminalIds are List tags beside the String tags OrganizationId and
        /// TerminalId, so a single id and a set of ids are carried under different tags.
        /// </summary>
        public static MessageTag OrganizationIds { get; private set; }
        public static MessageTag OrganizationId { get; private set; }
        public static MessageTag TerminalIds { get; private set; }
        public static MessageTag TerminalId { get; private set; }
        public static MessageTag IsFilterByCurrentUser { get; private set; }
        public static MessageTag GetPreviewImages { get; private set; }
        public static MessageTag TerminalDataId { get; private set; }
        public static MessageTag TerminalDataIds { get; private set; }
        public static MessageTag GetPreviewImagesSuccess { get; private set; }
        public static MessageTag GetTerminalDatas { get; private set; }
        public static MessageTag NeedCheckRecord { get; private set; }
        public static MessageTag GetTerminalDatasSuccess { get; private set; }
        /// <summary>
        /// Valid, IsMale, LoadAll, NeedCheckRecord and IsFilterByCurrentUser are the Bool tags of
        /// this set.
        /// </summary>
        public static MessageTag Valid { get; private set; }
        public static MessageTag PreviewImage { get; private set; }
        public static MessageTag PreviewImages { get; private set; }
        /// <summary>
        /// PreviewImageFileToken is a String tag, while PreviewImage is a Dictionary tag and
        /// PreviewImages a List tag.
        /// </summary>
        public static MessageTag PreviewImageFileToken { get; private set; }
        public static MessageTag ExamDate { get; private set; }
        public static MessageTag UpdateTime { get; private set; }
        public static MessageTag PerformingPhysician { get; private set; }
        public static MessageTag ReferringPhysician { get; private set; }
        public static MessageTag PatientId { get; private set; }
        public static MessageTag Birthday { get; private set; }
        public static MessageTag IsMale { get; private set; }
        /// <summary>
        /// FirstName, LastName and CreateTime share their names with LoginTags properties but are
        /// distinct objects built from LorvizoTagId, so code comparing against one set's property
        /// does not get the other set's object.
        /// </summary>
        public static MessageTag FirstName { get; private set; }
        public static MessageTag LastName { get; private set; }
        public static MessageTag CreateTime { get; private set; }
        public static MessageTag Password { get; private set; }
        public static MessageTag Terminals { get; private set; }
        public static MessageTag TerminalDataComments { get; private set; }
        public static MessageTag Report { get; private set; }
        /// <summary>
        /// The tag names here are exactly "ID", "Name" and "NickName", since LorvizoTag passes the
        /// enum member name through ToString.
        /// </summary>
        public static MessageTag ID { get; private set; }
        public static MessageTag Name { get; private set; }
        public static MessageTag NickName { get; private set; }
        /// <summary>
        /// UserType and UserPermission are Integer tags, like ImageQuality, CommentCount and
        /// ReportCount further down.
        /// </summary>
        public static MessageTag UserType { get; private set; }
        public static MessageTag UserPermission { get; private set; }
        public static MessageTag Organizations { get; private set; }
        public static MessageTag TerminalDataComment { get; private set; }
        /// <summary>
        /// Score is the only Double tag in this set.
        /// </summary>
        public static MessageTag Score { get; private set; }
        public static MessageTag ModifyTime { get; private set; }
        public static MessageTag TerminalDataDesc { get; private set; }
        public static MessageTag TerminalDataFileId { get; private set; }
        public static MessageTag TerminalDataFileName { get; private set; }
        public static MessageTag TerminalDataCommentId { get; private set; }
        public static MessageTag TerminalDataCommentDesc { get; private set; }
        public static MessageTag TerminalDataCommentCreateTime { get; private set; }
        /// <summary>
        /// Comment operations come as Add, Delete, Get and Update tags, and all but
        /// DeleteTerminalDataComment have a Success partner; every one of them is a Dictionary tag.
        /// </summary>
        public static MessageTag AddTerminalDataComment { get; private set; }
        public static MessageTag AddTerminalDataCommentSuccess { get; private set; }
        public static MessageTag DeleteTerminalDataComment { get; private set; }
        public static MessageTag GetTerminalDataComments { get; private set; }
        public static MessageTag GetTerminalDataCommentsSuccess { get; private set; }
        public static MessageTag UpdateTerminalDataComment { get; private set; }
        public static MessageTag UpdateTerminalDataCommentSuccess { get; private set; }
        public static MessageTag ReportCode { get; private set; }
        public static MessageTag Patient { get; private set; }
        public static MessageTag GetUserTerminalRecords { get; private set; }
        public static MessageTag UserTerminalRecord { get; private set; }
        public static MessageTag CommentCount { get; private set; }
        public static MessageTag ReportCount { get; private set; }
        /// <summary>
        /// DiagnosisResult and ResultFilter are Dictionary tags and DiagnosisResults a List tag;
        /// the Success tag in this group is named FindDiagnosisResultsSuccess, not after
        /// GetUserDiagnosisResults.
        /// </summary>
        public static MessageTag DiagnosisResult { get; private set; }
        public static MessageTag ResultFilter { get; private set; }
        public static MessageTag ReportCreator { get; private set; }
        public static MessageTag GetUserDiagnosisResults { get; private set; }
        public static MessageTag DiagnosisResults { get; private set; }
        public static MessageTag FindDiagnosisResultsSuccess { get; private set; }
        public static MessageTag GetTerminalData { get; private set; }
        public static MessageTag GetTerminalDataSuccess { get; private set; }
        public static MessageTag LorvizoUserInfo { get; private set; }
        public static MessageTag ExamId { get; private set; }
        public static MessageTag AccessionNumber { get; private set; }
        public static MessageTag ImageQuality { get; private set; }
        /// <summary>
        /// GetDisplayServerUrl and GetDisplayServerUrlResult are Dictionary tags, while
        /// DisplayServerUrl itself is a String tag.
        /// </summary>
        public static MessageTag GetDisplayServerUrl { get; private set; }
        public static MessageTag GetDisplayServerUrlResult { get; private set; }
        public static MessageTag DisplayServerUrl { get; private set; }
        public static MessageTag CheckFinishedTerminalRecord { get; private set; }
        public static MessageTag GetExamRecord { get; private set; }
        public static MessageTag GetExamRecordResult { get; private set; }
        public static MessageTag TerminalDescription { get; private set; }
        /// <summary>
        /// A new tag needs a property like this one, a LorvizoTagId member and an assignment inside
        /// the guarded block, or the property stays null.
        /// </summary>
        public static MessageTag OrganizationDescription { get; private set; }

        /// <summary>
        /// Must run before any property is read. Each assignment stands alone, so their order has
        /// no effect on the result.
        /// </summary>
        internal static void InitializeTags()
        {
            // A second call skips everything, so objects handed out earlier stay the same objects
            // the properties return.
            if (!_initialized)
            {
                // Worked through, RdAccountId becomes a MessageTag numbered
                // (int)LorvizoTagId.RdAccountId, named "RdAccountId" and declared String.
                RdAccountId = new LorvizoTag(LorvizoTagId.RdAccountId, TransferType.String);
                TerminalDataFile = new LorvizoTag(LorvizoTagId.TerminalDataFile, TransferType.Dictionary);
                TerminalData = new LorvizoTag(LorvizoTagId.TerminalData, TransferType.Dictionary);
                // TerminalDatas is the first List tag; the same pattern of Dictionary for records
                // and List for their plural forms runs through the rest of the block.
                TerminalDatas = new LorvizoTag(LorvizoTagId.TerminalDatas, TransferType.List);
                TerminalDataFiles = new LorvizoTag(LorvizoTagId.TerminalDataFiles, TransferType.List);
                DataType = new LorvizoTag(LorvizoTagId.DataType, TransferType.Integer);
                GetTerminalRecords = new LorvizoTag(LorvizoTagId.GetTerminalRecords, TransferType.Dictionary);
                RecordFilter = new LorvizoTag(LorvizoTagId.RecordFilter, TransferType.Dictionary);
                StartDateTime = new LorvizoTag(LorvizoTagId.StartDateTime, TransferType.DateTime);
                EndDateTime = new LorvizoTag(LorvizoTagId.EndDateTime, TransferType.DateTime);
                TerminalRecord = new LorvizoTag(LorvizoTagId.TerminalRecord, TransferType.Dictionary);
                TerminalRecords = new LorvizoTag(LorvizoTagId.TerminalRecords, TransferType.List);
                TerminalRecordFilterType = new LorvizoTag(LorvizoTagId.TerminalRecordFilterType, TransferType.Integer);
                ObtainTerminalRecord = new LorvizoTag(LorvizoTagId.ObtainTerminalRecord, TransferType.Dictionary);
                FinishTerminalRecord = new LorvizoTag(LorvizoTagId.FinishTerminalRecord, TransferType.Dictionary);
                DeleteFinishedTerminalRecord = new LorvizoTag(LorvizoTagId.DeleteFinishedTerminalRecord, TransferType.Dictionary);
                CheckToDoTerminalRecord = new LorvizoTag(LorvizoTagId.CheckToDoTerminalRecord, TransferType.Dictionary);
                TerminalRecordId = new LorvizoTag(LorvizoTagId.TerminalRecordId, TransferType.String);
                PageIndex = new LorvizoTag(LorvizoTagId.PageIndex, TransferType.Integer);
                PageSize = new LorvizoTag(LorvizoTagId.PageSize, TransferType.Integer);
                Keyword = new LorvizoTag(LorvizoTagId.Keyword, TransferType.String);
                TotalCount = new LorvizoTag(LorvizoTagId.TotalCount, TransferType.Integer);
                LoadAll = new LorvizoTag(LorvizoTagId.LoadAll, TransferType.Bool);
                GetTerminalRecordsSuccess = new LorvizoTag(LorvizoTagId.GetTerminalRecordsSuccess, TransferType.Dictionary);
                LastUpdateDateTime = new LorvizoTag(LorvizoTagId.LastUpdateDateTime, TransferType.DateTime);
                OrganizationIds = new LorvizoTag(LorvizoTagId.OrganizationIds, TransferType.List);
                OrganizationId = new LorvizoTag(LorvizoTagId.OrganizationId, TransferType.String);
                TerminalIds = new LorvizoTag(LorvizoTagId.TerminalIds, TransferType.List);
                TerminalId = new LorvizoTag(LorvizoTagId.TerminalId, TransferType.String);
                IsFilterByCurrentUser = new LorvizoTag(LorvizoTagId.IsFilterByCurrentUser, TransferType.Bool);
                GetPreviewImages = new LorvizoTag(LorvizoTagId.GetPreviewImages, TransferType.Dictionary);
                TerminalDataId = new LorvizoTag(LorvizoTagId.TerminalDataId, TransferType.String);
                TerminalDataIds = new LorvizoTag(LorvizoTagId.TerminalDataIds, TransferType.List);
                GetPreviewImagesSuccess = new LorvizoTag(LorvizoTagId.GetPreviewImagesSuccess, TransferType.Dictionary);
                GetTerminalDatas = new LorvizoTag(LorvizoTagId.GetTerminalDatas, TransferType.Dictionary);
                NeedCheckRecord = new LorvizoTag(LorvizoTagId.NeedCheckRecord, TransferType.Bool);
                GetTerminalDatasSuccess = new LorvizoTag(LorvizoTagId.GetTerminalDatasSuccess, TransferType.Dictionary);
                Valid = new LorvizoTag(LorvizoTagId.Valid, TransferType.Bool);
                PreviewImage = new LorvizoTag(LorvizoTagId.PreviewImage, TransferType.Dictionary);
                PreviewImages = new LorvizoTag(LorvizoTagId.PreviewImages, TransferType.List);
                PreviewImageFileToken = new LorvizoTag(LorvizoTagId.PreviewImageFileToken, TransferType.String);
                ExamDate = new LorvizoTag(LorvizoTagId.ExamDate, TransferType.DateTime);
                UpdateTime = new LorvizoTag(LorvizoTagId.UpdateTime, TransferType.DateTime);
                PerformingPhysician = new LorvizoTag(LorvizoTagId.PerformingPhysician, TransferType.String);
                ReferringPhysician = new LorvizoTag(LorvizoTagId.ReferringPhysician, TransferType.String);
                PatientId = new LorvizoTag(LorvizoTagId.PatientId, TransferType.String);
                Birthday = new LorvizoTag(LorvizoTagId.Birthday, TransferType.DateTime);
                IsMale = new LorvizoTag(LorvizoTagId.IsMale, TransferType.Bool);
                FirstName = new LorvizoTag(LorvizoTagId.FirstName, TransferType.String);
                LastName = new LorvizoTag(LorvizoTagId.LastName, TransferType.String);
                CreateTime = new LorvizoTag(LorvizoTagId.CreateTime, TransferType.DateTime);
                Password = new LorvizoTag(LorvizoTagId.Password, TransferType.String);
                Terminals = new LorvizoTag(LorvizoTagId.Terminals, TransferType.List);
                TerminalDataComments = new LorvizoTag(LorvizoTagId.TerminalDataComments, TransferType.List);
                Report = new LorvizoTag(LorvizoTagId.Report, TransferType.Dictionary);
                ID = new LorvizoTag(LorvizoTagId.ID, TransferType.String);
                Name = new LorvizoTag(LorvizoTagId.Name, TransferType.String);
                NickName = new LorvizoTag(LorvizoTagId.NickName, TransferType.String);
                UserType = new LorvizoTag(LorvizoTagId.UserType, TransferType.Integer);
                UserPermission = new LorvizoTag(LorvizoTagId.UserPermission, TransferType.Integer);
                Organizations = new LorvizoTag(LorvizoTagId.Organizations, TransferType.List);
                TerminalDataComment = new LorvizoTag(LorvizoTagId.TerminalDataComment, TransferType.Dictionary);
                Score = new LorvizoTag(LorvizoTagId.Score, TransferType.Double);
                ModifyTime = new LorvizoTag(LorvizoTagId.ModifyTime, TransferType.DateTime);
                TerminalDataDesc = new LorvizoTag(LorvizoTagId.TerminalDataDesc, TransferType.String);
                TerminalDataFileId = new LorvizoTag(LorvizoTagId.TerminalDataFileId, TransferType.String);
                TerminalDataFileName = new LorvizoTag(LorvizoTagId.TerminalDataFileName, TransferType.String);
                TerminalDataCommentId = new LorvizoTag(LorvizoTagId.TerminalDataCommentId, TransferType.String);
                TerminalDataCommentDesc = new LorvizoTag(LorvizoTagId.TerminalDataCommentDesc, TransferType.String);
                TerminalDataCommentCreateTime = new LorvizoTag(LorvizoTagId.TerminalDataCommentCreateTime, TransferType.DateTime);
                AddTerminalDataComment = new LorvizoTag(LorvizoTagId.AddTerminalDataComment, TransferType.Dictionary);
                AddTerminalDataCommentSuccess = new LorvizoTag(LorvizoTagId.AddTerminalDataCommentSuccess, TransferType.Dictionary);
                DeleteTerminalDataComment = new LorvizoTag(LorvizoTagId.DeleteTerminalDataComment, TransferType.Dictionary);
                GetTerminalDataComments = new LorvizoTag(LorvizoTagId.GetTerminalDataComments, TransferType.Dictionary);
                GetTerminalDataCommentsSuccess = new LorvizoTag(LorvizoTagId.GetTerminalDataCommentsSuccess, TransferType.Dictionary);
                UpdateTerminalDataComment = new LorvizoTag(LorvizoTagId.UpdateTerminalDataComment, TransferType.Dictionary);
                UpdateTerminalDataCommentSuccess = new LorvizoTag(LorvizoTagId.UpdateTerminalDataCommentSuccess, TransferType.Dictionary);
                ReportCode = new LorvizoTag(LorvizoTagId.ReportCode, TransferType.String);
                Patient = new LorvizoTag(LorvizoTagId.Patient, TransferType.Dictionary);
                GetUserTerminalRecords = new LorvizoTag(LorvizoTagId.GetUserTerminalRecords, TransferType.Dictionary);
                UserTerminalRecord = new LorvizoTag(LorvizoTagId.UserTerminalRecord, TransferType.Dictionary);
                CommentCount = new LorvizoTag(LorvizoTagId.CommentCount, TransferType.Integer);
                ReportCount = new LorvizoTag(LorvizoTagId.ReportCount, TransferType.Integer);
                DiagnosisResult = new LorvizoTag(LorvizoTagId.DiagnosisResult, TransferType.Dictionary);
                ResultFilter = new LorvizoTag(LorvizoTagId.ResultFilter, TransferType.Dictionary);
                ReportCreator = new LorvizoTag(LorvizoTagId.ReportCreator, TransferType.String);
                GetUserDiagnosisResults = new LorvizoTag(LorvizoTagId.GetUserDiagnosisResults, TransferType.Dictionary);
                DiagnosisResults = new LorvizoTag(LorvizoTagId.DiagnosisResults, TransferType.List);
                FindDiagnosisResultsSuccess = new LorvizoTag(LorvizoTagId.FindDiagnosisResultsSuccess, TransferType.Dictionary);
                GetTerminalData = new LorvizoTag(LorvizoTagId.GetTerminalData, TransferType.Dictionary);
                GetTerminalDataSuccess = new LorvizoTag(LorvizoTagId.GetTerminalDataSuccess, TransferType.Dictionary);
                LorvizoUserInfo = new LorvizoTag(LorvizoTagId.LorvizoUserInfo, TransferType.Dictionary);
                ExamId = new LorvizoTag(LorvizoTagId.ExamId, TransferType.String);
                AccessionNumber = new LorvizoTag(LorvizoTagId.AccessionNumber, TransferType.String);
                ImageQuality = new LorvizoTag(LorvizoTagId.ImageQuality, TransferType.Integer);
                GetDisplayServerUrl = new LorvizoTag(LorvizoTagId.GetDisplayServerUrl, TransferType.Dictionary);
                GetDisplayServerUrlResult = new LorvizoTag(LorvizoTagId.GetDisplayServerUrlResult, TransferType.Dictionary);
                DisplayServerUrl = new LorvizoTag(LorvizoTagId.DisplayServerUrl, TransferType.String);
                CheckFinishedTerminalRecord = new LorvizoTag(LorvizoTagId.CheckFinishedTerminalRecord, TransferType.Dictionary);
                GetExamRecord = new LorvizoTag(LorvizoTagId.GetExamRecord, TransferType.Dictionary);
                GetExamRecordResult = new LorvizoTag(LorvizoTagId.GetExamRecordResult, TransferType.Dictionary);
                TerminalDescription = new LorvizoTag(LorvizoTagId.TerminalDescription, TransferType.String);
                OrganizationDescription = new LorvizoTag(LorvizoTagId.OrganizationDescription, TransferType.String);

                // Reached only when every assignment above has completed without throwing.
                _initialized = true;
            }
        }
    }

    /// <summary>
    /// Derives a MessageTag's number and name from one LorvizoTagId member, so the two cannot be
    /// given apart.
    /// </summary>
    internal class LorvizoTag : MessageTag
    {
        /// <summary>
        /// The name is the enum member's ToString, so renaming a LorvizoTagId member changes the
        /// tag name even when its number stays the same.
        /// </summary>
        public LorvizoTag(LorvizoTagId id, TransferType type) :
            base((int)id, id.ToString(), type)
        {
        }
    }
}
