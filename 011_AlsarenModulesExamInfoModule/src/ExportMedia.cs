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
        vCloud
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
