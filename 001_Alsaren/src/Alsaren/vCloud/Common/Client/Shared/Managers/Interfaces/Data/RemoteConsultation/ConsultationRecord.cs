using System;
using System.Collections.Generic;
using Alsaren.vCloud.Protocol.Messages.Client.RemoteDiagnosis;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.RemoteConsultation
{
    /// <summary>
    /// A remote consultation: the applying hospital and doctor, the central hospital and expert,
    /// the appointment and the patient. No server message gives consultations in this version.
    /// </summary>
    public class ConsultationRecord : LocalDbModelBase
    {
        public DateTime AppointmentTime { get; set; }

        /// <summary>
        /// The hospital the expert works at.
        /// </summary>
        public OrganizationInfo CentralHospital { get; set; }

        public LocalUserAddress ExpertInfo { get; set; }

        /// <summary>
        /// The hospital that applied for the consultation.
        /// </summary>
        public OrganizationInfo PrimaryHosptial { get; set; }

        public LocalUserAddress DoctorInfo { get; set; }

        public TerminalInfo TerminalInfo { get; set; }

        public string PatientName { get; set; }

        public GenderType PatientGenderType { get; set; }

        public string PatientAge { get; set; }

        public string PatientPastHistory { get; set; }

        public string PatientDiagnosis { get; set; }

        /// <summary>
        /// The part of the patient examined.
        /// </summary>
        public string CheckPoint { get; set; }

        /// <summary>
        /// Where the consultation stands: Handled, Started, ReportUploading, ReportUploadFailed, Withdrawn,
        /// Qualified, Unqualified, ...
        /// </summary>
        public string State { get; set; }

        public List<ReportPreviewPdfMessage> ReportPreviewPdfs { get; set; } = new List<ReportPreviewPdfMessage>();

        public List<string> ImageTokens { get; set; } = new List<string>();

        public List<VideoTokenInfo> VideoTokens { get; set; } = new List<VideoTokenInfo>();
    }
}
