/*
 * Numbers the report members from 250001 to 250082, rising by one per member with no gaps or
 * repeats. Diagnosis results, report fields, patient details, images, storage and server members
 * share the block. The patient-detail run from FirstName (250044) to ReportId (250068) is
 * unbroken.
 */
namespace Alsaren.vCloud.Protocol
{
    internal enum ReportTagId
    {
        FindDiagnosisResult = 250001,
        FindDiagnosisResultSuccess = 250002,
        DiagnosisResult = 250003,
        ReportInfo = 250004,
        TerminalName = 250005,
        ExamId = 250006,
        AccessionNumber = 250007,
        TemplateName = 250008,
        Title = 250009,
        Age = 250010,
        ExamDate = 250011,
        UpdateTime = 250012,
        Descriptions = 250013,
        Summary = 250014,
        OperatorPhysician = 250015,
        PerformingPhysician = 250016,
        ReferringPhysician = 250017,
        Images = 250018,
        ReportImageInfo = 250019,
        ImageName = 250020,
        ImageBuffer = 250021,
        ImageType = 250022,

        /// <summary>
        /// GetReportFile begins a run from 250023 to 250068 that no blank line interrupts.
        /// </summary>
        GetReportFile = 250023,
        GetReportFileSuccess = 250024,
        AddReportImage = 250025,
        AddReportImageSuccess = 250026,
        FileToken = 250027,
        AddReport = 250028,
        AddReportSuccess = 250029,
        RdAccountId = 250030,
        TerminalRecordId = 250031,
        ReportCode = 250032,
        ServerAddress = 250033,
        ServerPort = 250034,
        GetFinishedReportSuccess = 250035,
        CreateTime = 250036,
        Reports = 250037,
        UpdateReport = 250038,
        UpdateReportSuccess = 250039,
        GetReport = 250040,
        GetReportSuccess = 250041,
        GetReports = 250042,
        GetReportsSuccess = 250043,
        /// <summary>
        /// FirstName and LastName are 250044 and 250045, in the opposite order to AdminTagId's
        /// 130006 and 130005.
        /// </summary>
        FirstName = 250044,
        LastName = 250045,
        PatientInfo = 250046,
        PatientGYNInfo = 250047,
        PatientOBInfo = 250048,
        PatientURInfo = 250049,
        PatientId = 250050,
        Birthday = 250051,
        IsMale = 250052,
        Height = 250053,
        Weight = 250054,
        FetusNumber = 250055,
        BBT = 250056,
        EstimateDueDate = 250057,
        GestationalAge = 250058,
        GestationalAgeOrigin = 250059,
        AB = 250060,
        Ectopic = 250061,
        Gravida = 250062,
        LMP = 250063,
        Para = 250064,
        PPSACoefficient = 250065,
        PSA = 250066,
        Identification = 250067,
        ReportId = 250068,

        /// <summary>
        /// The storage trio takes 250069 to 250071 here, and other numbers in AdminTagId, ChatTagId
        /// and AfterSalesTagId.
        /// </summary>
        GetStorageServer = 250069,
        GetStorageServerResult = 250070,
        StorageServerUrl = 250071,

        DiagnosisResultId = 250072,
        DigitalSignature = 250073,
        CreateUserId = 250074,
        ExamDataId = 250075,

        /// <summary>
        /// ServerUrl at 250076 differs from AdminTagId's ServerUrl, 130200. The server members end
        /// the enum at 250082.
        /// </summary>
        ServerUrl = 250076,
        GetReportServersRequest = 250077,
        GetReportServersResult = 250078,
        ServerTypes = 250079,
        ServerType = 250080,
        ServerInfoMessage = 250081,
        ServerInfos = 250082
    }
}
