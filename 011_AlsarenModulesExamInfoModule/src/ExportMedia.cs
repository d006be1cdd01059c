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
        SaveImage,
        // names the 016 export windows use: backing up data (with its export formats), saving images only, uploading
        FullFunction = Backup, ExportDataOnly = Backup, Export = Backup, SaveImageOnly = SaveImage, ExportImageOnly = SaveImage,
        ExportDataAndImage = UploadDcm,
        // usages no window here opens
        RepairTransfer = SaveImage + 1, ExportOfficeReport
    }
}
