using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Alsaren.IUS.Common.ConfigModel.Serializable.Interface;
using Alsaren.IUS.Common.IO;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report
{
    /// <summary>
    /// Report's info cantains repot's text data and images.
    /// </summary>
    [DataContract]
    public class ReportInfo : IFileStorage
    {
        /// <summary>
        /// Storage key of the record, required by IFileStorage.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Current user's report id.
        /// </summary>
        [DataMember]
        public string RecordId { get; set; }

        [DataMember]
        public string TerminalName { get; set; }

        [DataMember]
        public string ExamId { get; set; }

        [DataMember]
        public string AccessionNumber { get; set; }

        [DataMember]
        public string Template { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public int Age { get; set; }

        [DataMember]
        public PatientInfo PatientInfo { get; set; }

        [DataMember]
        public string OperatorPhysician { get; set; }

        [DataMember]
        public string PerformingPhysician { get; set; }

        [DataMember]
        public string ReferringPhysician { get; set; }

        /// <summary>
        /// Exam's time.
        /// </summary>
        [DataMember]
        public DateTime ExamDate { get; set; }

        /// <summary>
        /// The time when current report were updated.
        /// </summary>
        [DataMember]
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// The time when current report were created.
        /// </summary>
        [DataMember]
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// The user's id who create this report.
        /// </summary>
        [DataMember]
        public string CreateUserId { get; set; }

        /// <summary>
        /// Descriptions
        /// </summary>
        [DataMember]
        public string Descriptions { get; set; }

        /// <summary>
        /// Summaries
        /// </summary>
        [DataMember]
        public string Summaries { get; set; }

        /// <summary>
        /// Created empty in the constructor, so callers can add to it without a null check.
        /// </summary>
        [DataMember]
        public List<ImageInfo> Images { get; set; }

        /// <summary>
        /// The signature image is kept apart from Images.
        /// </summary>
        [DataMember]
        public ImageInfo DigitalSignature { get; set; }

        /// <summary>
        /// No DataMember, so this is not serialized and returns to its default after loading.
        /// </summary>
        public ReportType ReportType { get; set; }

        public ReportInfo()
        {
            Images = new List<ImageInfo>();
        }
    }
}
