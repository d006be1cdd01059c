using System;

namespace Alsaren.vCloud.Protocol.Messages.Client.RemoteDiagnosis
{
    /// <summary>
    /// One PDF preview of a consultation's report: the storage file token of the PDF and when it
    /// was last updated.
    /// </summary>
    public class ReportPreviewPdfMessage
    {
        public string ReportPreviewPdf { get; set; }

        public DateTime UpdateTime { get; set; }
    }
}
