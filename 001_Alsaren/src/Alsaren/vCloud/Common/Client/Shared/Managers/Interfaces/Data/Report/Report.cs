/*
 * Enums for a report's origin, local or remote, and the stage its upload has reached.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report
{
    public enum ReportType
    {
        LocalReport, RemoteReport
    }

    public enum UploadState
    {
        ReportWaitForUpload,
        ReportUploading,
        ReportUploadSuccess,
        ReportUploadFailed
    }
}
