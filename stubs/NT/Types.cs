// Stand-in for the NT Smart publisher SDK's types: the layer, image, capture capability and
// recorder records the client fills in and hands to the native calls, the pusher kinds, the
// publisher's callback shapes, its success code and its audio input kinds.
using System;
using System.Runtime.InteropServices;

namespace NT
{
    public enum NT_PusherType : uint
    {
        NT_PB_E_PUSHER_TYPE_GDI_SCREEN = 1
    }

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void NT_PB_SDKEventCallBack(IntPtr handle, IntPtr userData, uint eventId, long param1, long param2, ulong param3, ulong param4, [MarshalAs(UnmanagedType.LPStr)] string param5, [MarshalAs(UnmanagedType.LPStr)] string param6, IntPtr param7);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void NT_PB_SDKVideoPreviewImageCallBack(IntPtr handle, IntPtr userData, IntPtr image);

    [StructLayout(LayoutKind.Sequential)]
    public struct NT_PB_LayerRegion
    {
        public int x_;
        public int y_;
        public int width_;
        public int height_;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NT_PB_LayerBaseConfig
    {
        public int type_;
        public int index_;
        public int enable_;
        public NT_PB_LayerRegion region_;
        public int offset_;
        public uint cb_size_;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NT_PB_RGBARectangleLayerConfig
    {
        public NT_PB_LayerBaseConfig base_;
        public byte red_;
        public byte green_;
        public byte blue_;
        public byte alpha_;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NT_PB_ScreenLayerConfig
    {
        public NT_PB_LayerBaseConfig base_;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NT_PB_WindowLayerConfig
    {
        public NT_PB_LayerBaseConfig base_;
        public IntPtr window_;
        public int reserve1_;
        public int reserve2_;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NT_PB_CameraLayerConfigV2
    {
        public NT_PB_LayerBaseConfig base_;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string device_unique_id_utf8_;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NT_PB_ExternalVideoFrameLayerConfig
    {
        public NT_PB_LayerBaseConfig base_;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NT_PB_Image
    {
        public uint cb_size_;
        public int format_;
        public int width_;
        public int height_;
        public long timestamp_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public IntPtr[] plane_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public int[] stride_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public int[] plane_size_;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NT_PB_VideoCaptureCapability
    {
        public int width_;
        public int height_;
        public int max_frame_rate_;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NT_PB_RecorderFileNameRuler
    {
        public uint type_;
        [MarshalAs(UnmanagedType.LPStr)]
        public string file_name_prefix_;
        public int append_date_;
        public int append_time_;
    }
}

namespace NT
{
    /// <summary>
    /// The SDK's result code for success and the publisher's audio input kinds (flags).
    /// </summary>
    public static class NTSmartSDK
    {
        public const uint NT_ERR_SUCCESS = 0;

        public const uint NT_InputTypeAudio = 0x1;

        public const uint NT_InputTypeWasapiLoopback = 0x2;
    }
}
