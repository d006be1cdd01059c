namespace Alsaren.Modules.PrintModule
{
    public enum PrintFormat
    {
        /// <summary>
        /// Numeric values must stay aligned with the remote service's ImageFormat and
        /// TemplateImageFormat values: 0 to 8 match ImageFormat, and 9 to 11 are the template
        /// formats.
        /// </summary>
        Images1X1 = 0,
        Images1X2 = 1,
        Images2X1 = 2,
        Images2X2 = 3,
        Images1X3 = 4,
        Images3X1 = 5,
        Images2X3 = 6,
        Images3X2 = 7,
        Images3X3 = 8,
        ImageOnlyA42X3 = 9,
        ImageOnly6R2X3 = 10,
        ImageOnlyS8R2X4 = 11,
        /// <summary>
        /// Added after the template formats, so 3x4 and 3x5 have no remote-service ImageFormat
        /// counterpart.
        /// </summary>
        Images3X4 = 12,
        Images3X5 = 13,
        // the further formats the printer settings offer: a local printer's print to a JPEG, PDF or
        // XPS file, the DICOM printer's last page and QRS pages, and the test page's plain image
        JpegFile = 14,
        PdfFile = 15,
        XpsFile = 16,
        PrintLastPage = 17,
        PrintQRS = 18,
        ImageFile = 19,
    }

    public enum PrinterStatusEnum
    {
        Work,
        NoWork,
    }

    public enum StoreConfigurationEntity
    {
        FileFormat,
        StorStoreDestination,
        KeepFileOnLocalMachine,
        UploadAfterEndExam,
        AlwaysStoreSingleFrameImage,
        IncludingPatientInfoOnSnapshot,
        IsUploadAfterEndExamVisible,
        IsKeepFileOnLocalMachineVisible,
        SupportFileFormat,
        SuppportDestination,
        ImageType,
        IsImageTypeVisible,
        StorageTimeSpan,
        MaxStorageTimeSpan,
        MinStorageTimeSpan,
        AlwaysStoreMultiFrameImage,
        // name the 016 store settings give it
        SupportDestinations = SuppportDestination,
    }
}
