using System.Collections.Generic;

namespace Alsaren.Models.Base.ImageStorage
{
    /// <summary>
    /// Hdd is the small internal disk, while USB covers USB sticks and large external disks.
    /// </summary>
    public enum PatientDataSourceType
    {
        Hdd,
        Recycle,
        USB,//hdd为小盘，usb包含了U盘和external hdd（大盘）
        DVD,
        FileServer
    }

    /// <summary>
    /// The Description texts are the display names of the frame rates.
    /// </summary>
    public enum FrameRateEnum
    {
        [System.ComponentModel.Description("High")]
        High,

        [System.ComponentModel.Description("Default")]
        Default,

        [System.ComponentModel.Description("Best")]
        Best
    }

    /// <summary>
    /// Keys for store parameters, each with the value type named in its comment, which the reader
    /// has to cast to.
    /// </summary>
    public enum StoreParameterEnum
    {
        SnapShot, // 截屏参数，	bool
        FileNameInQueue, // 有文件名参数(自动设置，用户也可人工设置文件名),	string
        ExternalStoreDesc, // 图像附加信息,	IAnnotation
        StoreActiveVisualImage, // 保存活跃视图	bool
        CustomizedTimeInterval, // 自定义时间间隔 double
        IsOwnerPrinter, // 是否保存打印图像 bool
        IsDrawBackground, // 保存打印DICOM图像的时候是否绘制背景 bool
        SourceClipImage, // 原始Clip区域内的图像(优先取这个图像数据) CacheBitmap
        /// <summary>
        /// Storage runs synchronously even when a DICOM transfer would otherwise start it
        /// asynchronously.
        /// </summary>
        DisableAsyncStorage, // 禁止异步存储，dicom传输开始的时候会异步存储
        ClipImage,
        AsyncStorageRequest, //保存是异步请求
        SelfReplayImageType, // AVI文件保存类型 typeof(StoreFileFormat)
        ExtraFilePaths, // 一些扩展数据路径	List<string>
        Exam, // 异步保存的Worksheet
        SecondaryStore, // 是否需要二次保存
        SelfReplayImageData, // 一次保存的回放AVI数据
        SelfReplayStoreInAsync, // 是否需要在Self模式异步保存
        /// <summary>
        /// Command arguments for storing a self replay AVI.
        /// </summary>
        SelfReplayStoreArgs, // Self 保存AVI的命令参数参
        Is3D, // 3D 异步保存的时候是否是非实时模式
        IsExport,
        CaptureCancellationToken, // 截图的时候停止
        /// <summary>
        /// Path of the asynchronous cache data that is converted to VRD.
        /// </summary>
        Original3DExtendData, // 转换成VRD的异步保存cache数据路径
        Original3DPrivateData,
        DicomReplayImagePath, // Replay截图存图文件路径
        DicomReplayVisual, // Replay截图存图的Frame的CopyBuffer
        DriveInfo, // 存图的服务信息
        FileCreatedEventArgs, // Replay异步存图返回需要的EventArgs
        VidExtendedData, // 存vid的数据
        IsAsyncStoreCine34D, // 是否异步保存3D/4D的Cine
        Cine34DCachePath, // 是否异步保存3D/4D的Cine的产品最终生成的路径
        Cine34DSourceVrdPath, // 是否异步保存3D/4D的Cine的产品最终生成的路径
        /// <summary>
        /// Start and end used when several 3D/4D cines are stored at the same time.
        /// </summary>
        Cine34DCustermizedStart, //同时存多张时的特殊start, end
        Cine34DCustermizedEnd,
        IsFreezedCine, //是否为冻结态下的cine
        SecondaryStoreByEcg, //是否需要二次保存（针对iC3)
        AfterImageStoredAction, //存图后需要做的操作
        IsSilentStoreSingle, //隐模式下存单张图片
        TotalVrdFiles,      
        RunServerTestInCanStore,
        IsUrmDicom, //是否保存urm的dicom(仅针对线上报告
        IsUrmVideo, //是否保存urm的视频(仅针对线上报告）
        UrmMeasureData, // (测量URM区域图+标尺区域图）数据buffer
        UrmVideoData, //(URM的视频）数据buffer
        UrmInfoParams, // URM的视频制作的时候画URM的信息参数(目前只是病人信息)
        UrmMeasureImageSize, //测量URM区域图的大小
        UrmPhysicalCoordinateImageSize, // 测量URM区域+标尺区域图的大小
        // Keys the clipboard's store path and the store key actions pass on.
        StoreDestination, // StoreDestinationEnum
        KeepFileOnLocalMachine, // bool
        UploadAfterEndExam, // bool
        StoreImageType, // StoreImageTypeEnum
        IncludingPatientInfoOnSnapshot, // bool
        ConvertToThumbnail, // bool
        ReserveOptimization, // bool
        DeviceModelNameReplaceableComment, // bool
        PrevSourceClipImage, // ClipImageSource
        TransferActive, // int, the active area
        PrimarySnapshotBitmaps, // Func<BitmapSource>[]
        PrimarySnapshotShouldFreeze, // bool
        RelayoutImgVPGetFun, // Func<IRelayoutImageViewPort>
        // Keys the print module's store key actions pass on.
        AlwaysStoreSingleFrameImage, // bool
        AlwaysStoreMultiFrameImage, // bool
        DurationSeconds, // double
    }

    /// <summary>
    /// The Description texts are the display names of the sizes.
    /// </summary>
    public enum VideoSizeOptions
    {
        [System.ComponentModel.Description("Large")]
        Large,

        [System.ComponentModel.Description("Small")]
        Small
    }
    
}
