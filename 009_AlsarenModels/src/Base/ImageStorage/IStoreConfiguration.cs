using Alsaren.Enums;

namespace Alsaren.Models.Base.ImageStorage
{
    /// <summary>
    /// SimpleMode is zero and is the default movie style.
    /// </summary>
    public enum MovieStyleEnum
    {
        SimpleMode = 0,
        Standard
    }

    /// <summary>
    ///     Store destination, include Hdd, Usb, and server machine etc.
    /// </summary>
    public enum StoreDestinationEnum
    {
        /// <summary>
        /// The order of the destinations sets their numeric values, so new ones go at the end.
        /// </summary>
        HDD,
        USB,
        FileServer,
        DICOMImageServer,
        FtpServer,
        VCloudServer,
        RtServer,
        DVD,
        Vstation,
        DicomMwl,
        // every destination the store is set to (the CBI page's auto save)
        All,
        // Names the print module's store keys use for the destinations above.
        LocalMachine = HDD, Pc = HDD, Usb = USB, Server = FileServer, AlsarenServer = FileServer,
        DicomServer = DICOMImageServer, ServerStorage = DICOMImageServer, Ftp = FtpServer,
        RdServer = VCloudServer, RemoteDiagnosis = VCloudServer,
        // Names the 016 printer settings use.
        Hdd = HDD, FTP = FtpServer, RDsServer = VCloudServer,
    }

    /// <summary>
    ///     Store StoreMode
    /// </summary>
    public enum StoreModeEnum
    {
        /// <summary>
        /// One click stores at once, while record mode stores over a span of time.
        /// </summary>
        OneClickMode,
        RecordMode
    }

    /// <summary>
    /// PNG is zero and is the default image type.
    /// </summary>
    public enum StoreImageTypeEnum
    {
        PNG = 0,
        JPEG,
        BMP,
        TIFF,
        // Names the print module's store configuration uses.
        Png = PNG, Jpeg = JPEG, Bmp = BMP,
    }

    /// <summary>
    /// None is minus one, so VRD gets the value zero.
    /// </summary>
    public enum StoreFileFormat
    {
        None = -1,
        VRD,
        DICOM,
        AviOrImage,
        SelfReplay,
        VID,
        V3DMesh,
        // Names the print module's storers use.
        Vrd = VRD, Dicom = DICOM, Dcm = DICOM, Image = AviOrImage, Picture = AviOrImage, Mpg = AviOrImage, AVI = AviOrImage,
    }

    /// <summary>
    /// HighQuality is zero and is the default compression.
    /// </summary>
    public enum VideoCompressMode
    {
        HighQuality = 0,
        RawVideo,
    }

    /// <summary>
    /// Settings for one store action covering destination, format and video options.
    /// </summary>
    public interface IStoreConfiguration
    {
        /// <summary>
        ///     Gets or sets store destination.
        /// </summary>
        StoreDestinationEnum Destination { get; set; }

        /// <summary>
        ///     Gets file format.
        /// </summary>
        StoreFileFormat FileFormat { get; }

        /// <summary>
        ///     Gets or sets store mode.
        /// </summary>
        StoreModeEnum StoreMode { get; set; }

        /// <summary>
        ///     Gets or sets value indicating whether is coersive single frame or not.
        /// </summary>
        bool CoerciveSingleFrame { get; set; }

        /// <summary>
        ///     Gets value indicating whether including patient info on snapshot or not.
        /// </summary>
        bool IncludingPatientInfoOnSnapshot { get; }

        /// <summary>
        ///     Gets or sets value indicating whether is keep on loacl dir or not.
        /// </summary>
        bool KeepOnLocal { get; set; }

        /// <summary>
        ///     Gets with type is copying dicom.
        /// </summary>
        double TimeSpan { get; }

        /// <summary>
        ///     Gets value indicating whether is uploading after counting or not.
        /// </summary>
        bool UploadAfterEndExam { get; }

        /// <summary>
        ///     Gets image type.
        /// </summary>
        StoreImageTypeEnum ImageType { get; }

        /// <summary>
        ///     Gets commpress mode for avi.
        /// </summary>
        VideoCompressMode AviCompress { get; }

        /// <summary>
        ///     Gets or sets value indicating whether including hospital info on snapshot or not.
        /// </summary>
        bool IncludingHospitalInfoOnSnapshot { get; set; }

        /// <summary>
        ///     Gets or sets.
        /// </summary>
        bool IncludingUrmData { get; set; }

        /// <summary>
        /// All PACS SCP belong to this group
        /// </summary>
        string DicomScpGroup { get; set; }

        /// <summary>
        /// Tells whether these settings allow screen recording.
        /// </summary>
        bool CanRecordingScreen();
        MovieStyleEnum MovieStyle { get; }
        FrameRateEnum FrameRate { get; }
        /// <summary>
        /// Number of heart cycles stored when the length of a clip is counted in cycles.
        /// </summary>
        int HeartCycleCount { get; }
        /// <summary>
        /// Sets the TimeSpan value and should stay within GetMaxTime.
        /// </summary>
        void SetTimeSpan(double timeSpan);
        /// <summary>
        /// Upper bound for the stored time span.
        /// </summary>
        double GetMaxTime();
    }
}
