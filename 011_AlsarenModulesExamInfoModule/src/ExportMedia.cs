namespace Alsaren.Modules.ExamInfoModule
{
    /// <summary>
    /// Destinations an exam can be exported to.
    /// </summary>
    public enum ExportMedia
    {
        Usb,
        Dvd,
        SharedFileServer,
        FtpServer,
        DcmServer,
        vCloud,
        // names the 016 export view models use
        DVD = Dvd, FileServer = SharedFileServer, FileSystem = SharedFileServer, DicomServer = DcmServer, RdServer = vCloud
    }
    /// <summary>
    /// Purpose of an export, independent of the chosen medium.
    /// </summary>
    public enum ExportMediaUsage
    {
        Backup,
        UploadDcm,
        SaveImage
    }
}
