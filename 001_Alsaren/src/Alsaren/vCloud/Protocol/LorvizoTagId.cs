/*
 * Numbers the Lorvizo members from 230001 to 230107, one step per member with no gaps or repeats.
 * Terminal data, records, filters, paging, patient fields, comments and report members share the
 * block in declaration order. Many names also appear in ReportTagId, TerminalTagId or AdminTagId,
 * always with a different number, so values cannot be moved between these enums by cast.
 */
namespace Alsaren.vCloud.Protocol
{
    internal enum LorvizoTagId
    {
        /// <summary>
        /// RdAccountId is 230001 here and 250030 in ReportTagId.
        /// </summary>
        RdAccountId = 230001,
        TerminalDataFile = 230002,
        TerminalData = 230003,
        TerminalDatas = 230004,
        TerminalDataFiles = 230005,
        DataType = 230006,

        GetTerminalRecords = 230007,
        RecordFilter = 230008,
        StartDateTime = 230009,
        EndDateTime = 230010,
        TerminalRecord = 230011,
        TerminalRecords = 230012,

        TerminalRecordFilterType = 230013,

        ObtainTerminalRecord = 230014,
        FinishTerminalRecord = 230015,
        DeleteFinishedTerminalRecord = 230016,
        CheckToDoTerminalRecord = 230017,
        TerminalRecordId = 230018,

        /// <summary>
        /// PageIndex, PageSize, Keyword and TotalCount are 230019 to 230022, in the same order as
        /// AdminTagId's 130009 to 130012.
        /// </summary>
        PageIndex = 230019,
        PageSize = 230020,
        Keyword = 230021,
        TotalCount = 230022,

        LoadAll = 230023,
        GetTerminalRecordsSuccess = 230024,

        LastUpdateDateTime = 230025,

        GetUnfinishedTerminalRecords = 230026,

        /// <summary>
        /// From OrganizationIds at 230027 the run continues unbroken to OrganizationDescription at
        /// 230107, 81 members with no blank lines.
        /// </summary>
        OrganizationIds = 230027,
        OrganizationId = 230028,
        TerminalIds = 230029,
        TerminalId = 230030,
        IsFilterByCurrentUser = 230031,
        GetPreviewImages = 230032,
        TerminalDataId = 230033,
        TerminalDataIds = 230034,
        GetPreviewImagesSuccess = 230035,
        GetTerminalDatas = 230036,
        NeedCheckRecord = 230037,
        GetTerminalDatasSuccess = 230038,
        Valid = 230039,
        PreviewImage = 230040,
        PreviewImages = 230041,
        PreviewImageFileToken = 230042,
        ExamDate = 230043,
        UpdateTime = 230044,
        PerformingPhysician = 230045,
        ReferringPhysician = 230046,
        Desc = 230047,
        /// <summary>
        /// PatientId, Birthday and IsMale are 230048 to 230050 here. ReportTagId has the same three
        /// as 250050 to 250052.
        /// </summary>
        PatientId = 230048,
        Birthday = 230049,
        IsMale = 230050,
        FirstName = 230051,
        LastName = 230052,
        CreateTime = 230053,
        Password = 230054,
        Terminals = 230055,
        TerminalDataComments = 230056,
        Report = 230057,
        /// <summary>
        /// ID in capitals is 230058 and is a different name from Id in AdminTagId (130001) and
        /// LiveVideoTagId (150017).
        /// </summary>
        ID = 230058,
        Name = 230059,
        NickName = 230060,
        UserType = 230061,
        UserPermission = 230062,
        Organizations = 230063,
        TerminalDataComment = 230064,
        Score = 230065,
        ModifyTime = 230066,
        TerminalDataDesc = 230067,
        TerminalDataFileId = 230068,
        TerminalDataFileName = 230069,
        TerminalDataCommentId = 230070,
        TerminalDataCommentDesc = 230071,
        TerminalDataCommentCreateTime = 230072,
        AddTerminalDataComment = 230073,
        AddTerminalDataCommentSuccess = 230074,
        DeleteTerminalDataComment = 230075,
        GetTerminalDataComments = 230076,
        GetTerminalDataCommentsSuccess = 230077,
        UpdateTerminalDataComment = 230078,
        UpdateTerminalDataCommentSuccess = 230079,
        ReportCode = 230080,
        Patient = 230081,
        GetUserTerminalRecords = 230082,
        UserTerminalRecord = 230083,
        CommentCount = 230084,
        ReportCount = 230085,
        DiagnosisResult = 230086,
        ResultFilter = 230087,
        ReportCreator = 230088,
        GetUserDiagnosisResults = 230089,
        DiagnosisResults = 230090,
        FindDiagnosisResultsSuccess = 230091,
        FindDataHasCommentRequest = 230092,
        FindDatasHasCommentResult = 230093,
        GetTerminalData = 230094,
        GetTerminalDataSuccess = 230095,
        LorvizoUserInfo = 230096,
        /// <summary>
        /// ExamId and AccessionNumber take 230097 and 230098 here, against 250006 and 250007 in
        /// ReportTagId.
        /// </summary>
        ExamId = 230097,
        AccessionNumber = 230098,
        ImageQuality = 230099,
        GetDisplayServerUrl = 230100,
        GetDisplayServerUrlResult = 230101,
        DisplayServerUrl = 230102,
        CheckFinishedTerminalRecord = 230103,
        GetExamRecord = 230104,
        GetExamRecordResult = 230105,
        /// <summary>
        /// TerminalDescription and OrganizationDescription close the enum at 230106 and 230107.
        /// CommonTagId has members of the same names at 100009 and 100005.
        /// </summary>
        TerminalDescription = 230106,
        OrganizationDescription = 230107
    }
}
