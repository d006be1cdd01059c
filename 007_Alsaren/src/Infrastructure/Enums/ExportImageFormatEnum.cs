namespace Alsaren.Infrastructure.Enums
{
    /// <summary>
    /// Lists the formats an image can be exported as.
    /// </summary>
    public enum ExportImageFormatEnum
    {
        VRD,
        DICOM,
        IMAGE,
        // the name the 016 export window gives it (images or AVI clips)
        IMAGEORAVI = IMAGE,
        // and the import window's
        Dicom = DICOM
    }
}
