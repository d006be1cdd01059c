/*
 * Upload record stored as a file entry. It links a report and a patient name to a list of terminal
 * data ids and an upload state. A new instance starts with an empty id list and the state
 * ReportWaitForUpload.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report
{
    [DataContract]
    public class UploadInfo : IFileStorage
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string PatientFullName { get; set; }

        [DataMember]
        public List<string> TerminalDataIds { get; set; }

        [DataMember]
        public ReportInfo ReportInfo { get; set; }

        [DataMember]
        public UploadState UploadState { get; set; }

        public UploadInfo()
        {
            TerminalDataIds = new List<string>();
            UploadState = UploadState.ReportWaitForUpload;
        }
    }
}
