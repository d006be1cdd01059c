/*
 * Internal protocol tag ids for report, storage server and exam data messages, each one explicit
 * and running from 310001 to 310027 without gaps.
 */
namespace Alsaren.vCloud.Protocol
{
    internal enum APITagId : int
    {
        FindReportByIdRequest = 310001,
        FindReportByIdResult = 310002,
        ReportId = 310003,
        FindApiStorageServerRequest = 310004,
        FindApiStorageServerResult = 310005,
        ServerUrl = 310006,
        FindExamDatasRequest = 310007,
        FindExamDatasResult = 310008,
        PatientNotExistResult = 310009,
        ExamNotExistResult = 310010,
        PatientIds = 310011,
        PatientId = 310012,
        ExamDatas = 310013,
        ExamData = 310014,
        ExamId = 310015,
        ExamDate = 310016,
        FindExamDataImagesByRecordIdRequest = 310017,
        ExamDatasNotExistResult = 310018,
        FindExamDataImagesResult = 310019,
        TerminalRecordId = 310020,
        ExamDataImages = 310021,
        ExamDataImage = 310022,
        Application = 310023,
        FileName = 310024,
        VidType = 310025,
        FindExamDataImagesByRecordIdWithImageTypeRequest = 310026,
        /// <summary>
        /// The next free value is 310028; reusing an existing number would make two names share one
        /// id.
        /// </summary>
        ImageType = 310027
    }
}
