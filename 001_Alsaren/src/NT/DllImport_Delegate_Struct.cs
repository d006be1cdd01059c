/*
 * Managed declarations for a native media SDK's player interface. The stdcall delegates are
 * callbacks that native code invokes with an opaque handle and a user_data pointer. The structs
 * use sequential layout, so fields keep their declaration order in memory, and that order and
 * those types must match the native definitions exactly. Reordering or resizing one field shifts
 * the offset of every later field. Strings marked LPStr are marshaled as null-terminated ANSI
 * text. Pointer arguments such as frame, info and data are raw addresses and must be read through
 * Marshal.
 */
using System;
using System.Runtime.InteropServices;

namespace NT
{
    /// <summary>
    /// param4 and param5 arrive as ANSI strings copied into managed strings, while param6 stays a
    /// raw pointer. Any delegate instance passed to native code must stay referenced for as long as
    /// native code may call it, or the garbage collector can reclaim it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void SP_SDKEventCallBack(IntPtr handle, IntPtr user_data, uint event_id, long param1, long param2, ulong param3, [MarshalAs(UnmanagedType.LPStr)]string param4, [MarshalAs(UnmanagedType.LPStr)]string param5, IntPtr param6);

    /// <summary>
    /// Unlike the recorder callback, file_name here is a raw pointer, so the handler must convert
    /// it itself, for example with Marshal.PtrToStringAnsi.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void SP_SDKCaptureImageCallBack(IntPtr handle, IntPtr user_data, uint result, IntPtr file_name);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void SP_SDKStartPlayCallBack(IntPtr handle, IntPtr user_data, ushort result);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void SP_SDKVideoFrameCallBack(IntPtr handle, IntPtr user_data, uint status, IntPtr frame);

    /// <summary>
    /// data points to size bytes of PCM samples, and sample_rate, channel and
    /// per_channel_sample_number describe how those samples are arranged.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void SP_SDKAudioPCMFrameCallBack(IntPtr handle, IntPtr user_data, uint status, IntPtr data, uint size, int sample_rate, int channel, int per_channel_sample_number);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void SP_SDKRenderVideoFrameTimestampCallBack(IntPtr handle, IntPtr user_data, ulong timestamp, ulong reserve1, IntPtr reserve2);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void SP_SDKVideoSizeCallBack(IntPtr handle, IntPtr user_data, int width, int height);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void SP_SDKRecorderCallBack(IntPtr handle, IntPtr user_data, uint status, [MarshalAs(UnmanagedType.LPStr)]string file_name);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void SP_SDKPullStreamVideoDataCallBack(IntPtr handle, IntPtr user_data, uint video_codec_id, IntPtr data, uint size, IntPtr info, IntPtr reserve);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void SP_SDKPullStreamAudioDataCallBack(IntPtr handle, IntPtr user_data, uint auido_codec_id, IntPtr data, uint size, IntPtr info, IntPtr reserve);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void SP_SDKSEIDataCallBack(IntPtr handle, IntPtr user_data, IntPtr data, uint size, ulong timestamp, ulong reserve1, long reserve2, IntPtr reserve3);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void SP_SDKUserDataCallBack(IntPtr handle, IntPtr user_data, uint data_type, IntPtr data, uint size, ulong timestamp, ulong reserve1, long reserve2, IntPtr reserve3);


    /// <summary>
    /// Default packing applies, so padding can sit after the 4-byte is_key_frame_ and before the
    /// 8-byte timestamp_. The native struct must line up the same way.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NT_SP_PullStreamVideoDataInfo
    {
        /**
        * 是否是关键帧
        */
        public int is_key_frame_;
        /**
        * 时间戳，UTC时间，单位为微秒
        */
        public UInt64 timestamp_;
        /**
        * 采集的图像大小
        */
        public Int32 width_;
        public Int32 height_;
        /**
        * 媒体编码参数集
        */
        public IntPtr parameter_info_;
        /// <summary>
        /// Byte count of the buffer that parameter_info_ points to.
        /// </summary>
        public UInt32 parameter_info_size_;
        /**
        * 渲染时间戳
        */
        public UInt64 presentation_timestamp_;
    };

    /// <summary>
    /// Same leading layout as the video info, with sample rate and channel count in place of width
    /// and height, plus a trailing reserve_.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NT_SP_PullStreamAuidoDataInfo
    {
        /**
        * 是否是关键帧
        */
        public int is_key_frame_;
        /**
        * 时间戳，UTC时间，单位为微秒
        */
        public UInt64 timestamp_;
        /**
        * 采样率
        */
        public Int32 sample_rate_;
        /**
        * 声道数
        */
        public Int32 channel_;
        /**
        * 媒体编码参数集
        */
        public IntPtr parameter_info_;
        public UInt32 parameter_info_size_;
        public UInt64 reserve_;
    };

    /**
    * 录制文件名字规则
    */
    [StructLayout(LayoutKind.Sequential)]
    public struct NT_SP_RecorderFileNameRuler
    {
        /**
        * 规则的类型
        */
        public UInt32 type_;
        /**
        * 文件名前缀
        */
        [MarshalAs(UnmanagedType.LPStr)]
        public string file_name_prefix_;
        /**
        * 是否在文件名后面追加日期
        */
        public Int32 append_date_;
        /**
        * 是否在文件名后面追加时间
        */
        public Int32 append_time_;
    };

    /// <summary>
    /// Row r of plane N starts at planeN_ + r * strideN_. For example, with stride0_ at 1920, row 2
    /// of plane 0 begins 3840 bytes past plane0_.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NT_SP_VideoFrame
    {
        /**
        * 视频帧像素格式
        */
        public Int32 format_;
        /**
        * 宽
        */
        public Int32 width_;
        /**
        * 高
        */
        public Int32 height_;
        /**
        * 时间戳UTC，us
        */
        public Int64 timestamp_;
        /**
        * 每一层YUV,或RGB的指针
        */
        public IntPtr plane0_;
        public IntPtr plane1_;
        public IntPtr plane2_;
        public IntPtr plane3_;
        /**
        * 每一层stride
        */
        public Int32 stride0_;
        public Int32 stride1_;
        public Int32 stride2_;
        public Int32 stride3_;
    };
}
