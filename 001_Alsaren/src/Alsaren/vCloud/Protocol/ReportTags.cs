/*
 * Creates, once, the tags for report, patient and report server messages. InitializeTags builds
 * one ReportTag per property, and each ReportTag turns a ReportTagId member into a MessageTag with
 * that member's number and name and a TransferType that says how the value is carried. Messages
 * and nested groups such as AddReport, its AddReportSuccess answer, PatientInfo and
 * DigitalSignature use Dictionary, and collections such as Reports, Images, ServerTypes and
 * ServerInfos use List. Single values use String, Integer, Float, Bool or DateTime. A flag set at
 * the end of the pass stops later calls from building new objects.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    /// <summary>
    /// Holds one shared MessageTag per report field and message; the id comes from ReportTagId.
    /// Every property stays null until InitializeTags runs.
    /// </summary>
    internal class ReportTags
    {
        /// <summary>
        /// Becomes true only after the last tag is assigned, so a constructor that throws partway
        /// through leaves it false and the next call rebuilds every tag.
        /// </summary>
        private static bool _initialized = false;

        /// <summary>
        /// FindDiagnosisResult and ReportInfo are Dictionary tags, so their values hold nested
        /// fields rather than one scalar.
        /// </summary>
        public static MessageTag FindDiagnosisResult { get; private set; }
        public static MessageTag ReportInfo { get; private set; }
        public static MessageTag TerminalName { get; private set; }
        public static MessageTag ExamId { get; private set; }
        public static MessageTag AccessionNumber { get; private set; }
        public static MessageTag TemplateName { get; private set; }
        public static MessageTag Title { get; private set; }
        /// <summary>
        /// Age is carried as an Integer and Birthday as a separate DateTime. Nothing here derives
        /// one from the other.
        /// </summary>
        public static MessageTag Age { get; private set; }
        public static MessageTag ExamDate { get; private set; }
        public static MessageTag UpdateTime { get; private set; }
        public static MessageTag Descriptions { get; private set; }
        public static MessageTag Summary { get; private set; }
        public static MessageTag OperatorPhysician { get; private set; }
        public static MessageTag PerformingPhysician { get; private set; }
        public static MessageTag ReferringPhysician { get; private set; }
        /// <summary>
        /// Images is a List tag, while ReportImageInfo is a Dictionary with ImageName as a String
        /// and ImageType as an Integer.
        /// </summary>
        public static MessageTag Images { get; private set; }
        public static MessageTag ReportImageInfo { get; private set; }
        public static MessageTag ImageName { get; private set; }
        public static MessageTag ImageType { get; private set; }
        public static MessageTag AddReport { get; private set; }
        public static MessageTag AddReportSuccess { get; private set; }
        /// <summary>
        /// These three ids are Strings. TerminalRecordId here comes from ReportTagId, so it is a
        /// different object from TerminalTags.TerminalRecordId.
        /// </summary>
        public static MessageTag RdAccountId { get; private set; }
        public static MessageTag TerminalRecordId { get; private set; }
        public static MessageTag ReportCode { get; private set; }
        public static MessageTag GetFinishedReportSuccess { get; private set; }
        public static MessageTag CreateTime { get; private set; }
        /// <summary>
        /// Reports is a List tag and is paired with the Dictionary request and success tags around
        /// it.
        /// </summary>
        public static MessageTag Reports { get; private set; }
        public static MessageTag UpdateReport { get; private set; }
        public static MessageTag UpdateReportSuccess { get; private set; }
        public static MessageTag GetReport { get; private set; }
        public static MessageTag GetReportSuccess { get; private set; }
        public static MessageTag GetReports { get; private set; }
        public static MessageTag GetReportsSuccess { get; private set; }
        /// <summary>
        /// FirstName, LastName, PatientId and Birthday have same-named tags in TerminalTags. Those
        /// are built from TerminalTagId and are separate objects from these.
        /// </summary>
        public static MessageTag FirstName { get; private set; }
        public static MessageTag LastName { get; private set; }
        public static MessageTag PatientInfo { get; private set; }
        /// <summary>
        /// PatientGYNInfo, PatientOBInfo and PatientURInfo are each a Dictionary, so each groups
        /// fields rather than carrying one value.
        /// </summary>
        public static MessageTag PatientGYNInfo { get; private set; }
        public static MessageTag PatientOBInfo { get; private set; }
        public static MessageTag PatientURInfo { get; private set; }
        public static MessageTag PatientId { get; private set; }
        public static MessageTag Birthday { get; private set; }
        public static MessageTag IsMale { get; private set; }
        public static MessageTag Height { get; private set; }
        public static MessageTag Weight { get; private set; }
        public static MessageTag FetusNumber { get; private set; }
        /// <summary>
        /// BBT, EstimateDueDate and LMP are DateTime tags. GestationalAge, GestationalAgeOrigin,
        /// AB, Gravida, Para and FetusNumber are Integer tags.
        /// </summary>
        public static MessageTag BBT { get; private set; }
        public static MessageTag EstimateDueDate { get; private set; }
        public static MessageTag GestationalAge { get; private set; }
        public static MessageTag GestationalAgeOrigin { get; private set; }
        public static MessageTag AB { get; private set; }
        public static MessageTag Ectopic { get; private set; }
        public static MessageTag Gravida { get; private set; }
        public static MessageTag LMP { get; private set; }
        public static MessageTag Para { get; private set; }
        /// <summary>
        /// PPSACoefficient and PSA are Float tags, like Height and Weight.
        /// </summary>
        public static MessageTag PPSACoefficient { get; private set; }
        public static MessageTag PSA { get; private set; }
        public static MessageTag Identification { get; private set; }
        public static MessageTag ReportId { get; private set; }
        /// <summary>
        /// GetStorageServer and GetStorageServerResult are a Dictionary pair, and the result
        /// carries the String StorageServerUrl.
        /// </summary>
        public static MessageTag GetStorageServer { get; private set; }
        public static MessageTag GetStorageServerResult { get; private set; }
        public static MessageTag StorageServerUrl { get; private set; }
        public static MessageTag DiagnosisResultId { get; private set; }
        /// <summary>
        /// DigitalSignature is a Dictionary, not a String, so its value has its own inner fields.
        /// </summary>
        public static MessageTag DigitalSignature { get; private set; }
        public static MessageTag CreateUserId { get; private set; }
        public static MessageTag ExamDataId { get; private set; }
        public static MessageTag ServerUrl { get; private set; }
        /// <summary>
        /// The request asks by ServerTypes, a List of Integer ServerType values. The result carries
        /// ServerInfos, a List whose entries match the Dictionary ServerInfoMessage tag.
        /// </summary>
        public static MessageTag GetReportServersRequest { get; private set; }
        public static MessageTag GetReportServersResult { get; private set; }
        public static MessageTag ServerTypes { get; private set; }
        public static MessageTag ServerType { get; private set; }
        public static MessageTag ServerInfoMessage { get; private set; }
        public static MessageTag ServerInfos { get; private set; }

        internal static void InitializeTags()
        {
            // Repeat calls skip the whole block and keep the objects made on the first pass.
            if (!_initialized)
            {
                FindDiagnosisResult = new ReportTag(ReportTagId.FindDiagnosisResult, TransferType.Dictionary);
                ReportInfo = new ReportTag(ReportTagId.ReportInfo, TransferType.Dictionary);
                TerminalName = new ReportTag(ReportTagId.TerminalName, TransferType.String);
                ExamId = new ReportTag(ReportTagId.ExamId, TransferType.String);
                AccessionNumber = new ReportTag(ReportTagId.AccessionNumber, TransferType.String);
                TemplateName = new ReportTag(ReportTagId.TemplateName, TransferType.String);
                Title = new ReportTag(ReportTagId.Title, TransferType.String);
                Age = new ReportTag(ReportTagId.Age, TransferType.Integer);
                // ExamDate, UpdateTime and CreateTime below all use DateTime.
                ExamDate = new ReportTag(ReportTagId.ExamDate, TransferType.DateTime);
                UpdateTime = new ReportTag(ReportTagId.UpdateTime, TransferType.DateTime);
                Descriptions = new ReportTag(ReportTagId.Descriptions, TransferType.String);
                Summary = new ReportTag(ReportTagId.Summary, TransferType.String);
                OperatorPhysician = new ReportTag(ReportTagId.OperatorPhysician, TransferType.String);
                PerformingPhysician = new ReportTag(ReportTagId.PerformingPhysician, TransferType.String);
                ReferringPhysician = new ReportTag(ReportTagId.ReferringPhysician, TransferType.String);
                Images = new ReportTag(ReportTagId.Images, TransferType.List);
                ReportImageInfo = new ReportTag(ReportTagId.ReportImageInfo, TransferType.Dictionary);
                ImageName = new ReportTag(ReportTagId.ImageName, TransferType.String);
                ImageType = new ReportTag(ReportTagId.ImageType, TransferType.Integer);
                AddReport = new ReportTag(ReportTagId.AddReport, TransferType.Dictionary);
                AddReportSuccess = new ReportTag(ReportTagId.AddReportSuccess, TransferType.Dictionary);
                RdAccountId = new ReportTag(ReportTagId.RdAccountId, TransferType.String);
                TerminalRecordId = new ReportTag(ReportTagId.TerminalRecordId, TransferType.String);
                ReportCode = new ReportTag(ReportTagId.ReportCode, TransferType.String);
                GetFinishedReportSuccess = new ReportTag(ReportTagId.GetFinishedReportSuccess, TransferType.Dictionary);
                CreateTime = new ReportTag(ReportTagId.CreateTime, TransferType.DateTime);
                Reports = new ReportTag(ReportTagId.Reports, TransferType.List);
                UpdateReport = new ReportTag(ReportTagId.UpdateReport, TransferType.Dictionary);
                UpdateReportSuccess = new ReportTag(ReportTagId.UpdateReportSuccess, TransferType.Dictionary);
                GetReport = new ReportTag(ReportTagId.GetReport, TransferType.Dictionary);
                GetReportSuccess = new ReportTag(ReportTagId.GetReportSuccess, TransferType.Dictionary);
                GetReports = new ReportTag(ReportTagId.GetReports, TransferType.Dictionary);
                GetReportsSuccess = new ReportTag(ReportTagId.GetReportsSuccess, TransferType.Dictionary);
                FirstName = new ReportTag(ReportTagId.FirstName, TransferType.String);
                LastName = new ReportTag(ReportTagId.LastName, TransferType.String);
                PatientInfo = new ReportTag(ReportTagId.PatientInfo, TransferType.Dictionary);
                PatientGYNInfo = new ReportTag(ReportTagId.PatientGYNInfo, TransferType.Dictionary);
                PatientOBInfo = new ReportTag(ReportTagId.PatientOBInfo, TransferType.Dictionary);
                PatientURInfo = new ReportTag(ReportTagId.PatientURInfo, TransferType.Dictionary);
                PatientId = new ReportTag(ReportTagId.PatientId, TransferType.String);
                Birthday = new ReportTag(ReportTagId.Birthday, TransferType.DateTime);
                // IsMale is the only Bool tag in this class.
                IsMale = new ReportTag(ReportTagId.IsMale, TransferType.Bool);
                // Height and Weight are Float, so fractional values pass through unchanged.
                Height = new ReportTag(ReportTagId.Height, TransferType.Float);
                Weight = new ReportTag(ReportTagId.Weight, TransferType.Float);
                FetusNumber = new ReportTag(ReportTagId.FetusNumber, TransferType.Integer);
                BBT = new ReportTag(ReportTagId.BBT, TransferType.DateTime);
                EstimateDueDate = new ReportTag(ReportTagId.EstimateDueDate, TransferType.DateTime);
                GestationalAge = new ReportTag(ReportTagId.GestationalAge, TransferType.Integer);
                GestationalAgeOrigin = new ReportTag(ReportTagId.GestationalAgeOrigin, TransferType.Integer);
                AB = new ReportTag(ReportTagId.AB, TransferType.Integer);
                // Ectopic is a String, unlike AB, Gravida and Para next to it, so code that reads
                // it must expect a string element.
                Ectopic = new ReportTag(ReportTagId.Ectopic, TransferType.String);
                Gravida = new ReportTag(ReportTagId.Gravida, TransferType.Integer);
                LMP = new ReportTag(ReportTagId.LMP, TransferType.DateTime);
                Para = new ReportTag(ReportTagId.Para, TransferType.Integer);
                PPSACoefficient = new ReportTag(ReportTagId.PPSACoefficient, TransferType.Float);
                PSA = new ReportTag(ReportTagId.PSA, TransferType.Float);
                Identification = new ReportTag(ReportTagId.Identification, TransferType.String);
                ReportId = new ReportTag(ReportTagId.ReportId, TransferType.String);
                GetStorageServer = new ReportTag(ReportTagId.GetStorageServer, TransferType.Dictionary);
                GetStorageServerResult = new ReportTag(ReportTagId.GetStorageServerResult, TransferType.Dictionary);
                StorageServerUrl = new ReportTag(ReportTagId.StorageServerUrl, TransferType.String);
                DiagnosisResultId = new ReportTag(ReportTagId.DiagnosisResultId, TransferType.String);
                // DigitalSignature is given the Dictionary type here, matching its declaration
                // above.
                DigitalSignature = new ReportTag(ReportTagId.DigitalSignature, TransferType.Dictionary);
                CreateUserId = new ReportTag(ReportTagId.CreateUserId, TransferType.String);
                ExamDataId = new ReportTag(ReportTagId.ExamDataId, TransferType.String);
                ServerUrl = new ReportTag(ReportTagId.ServerUrl, TransferType.String);
                GetReportServersRequest = new ReportTag(ReportTagId.GetReportServersRequest, TransferType.Dictionary);
                GetReportServersResult = new ReportTag(ReportTagId.GetReportServersResult, TransferType.Dictionary);
                // ServerTypes and ServerInfos are Lists, and ServerType is the Integer used for
                // each requested type.
                ServerTypes = new ReportTag(ReportTagId.ServerTypes, TransferType.List);
                ServerType = new ReportTag(ReportTagId.ServerType, TransferType.Integer);
                ServerInfoMessage = new ReportTag(ReportTagId.ServerInfoMessage, TransferType.Dictionary);
                ServerInfos = new ReportTag(ReportTagId.ServerInfos, TransferType.List);

                // Assigned last, after every tag exists, so a partly built set is never marked as
                // done.
                _initialized = true;
            }
        }
    }

    internal class ReportTag : MessageTag
    {
        /// <summary>
        /// Passes the member's int value as the id and its ToString name as the name, so
        /// ReportTagId.Title becomes the name "Title" with that member's number.
        /// </summary>
        public ReportTag(ReportTagId id, TransferType type) :
            base((int)id, id.ToString(), type)
        {
        }
    }
}
