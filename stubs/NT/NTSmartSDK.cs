// Stand-in for the NT Smart SDK's native calls (SmartPlayerSDK, SmartPublisherSDK, SmartLog). The player and publisher are a native
// streaming engine that is not rebuilt here: the SDK key is refused and no publisher opens (the
// handle stays zero). A player opens with no engine behind it: its options, stop and close are
// taken, but it pulls, plays and records nothing (url, start and recorder calls answer
// NT_ERC_FAILED), so the client's SmartPlayer is made and plays through the player program. Every
// other call answers NT_ERC_FAILED. Callbacks the client hands in are never called.
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace NT
{
    public static class NTSmartPlayerSDK_x64
    {
        public const uint NT_ERC_OK = 0;

        public const uint NT_ERC_FAILED = 1;

        private static long _players;

        public static uint NT_SP_Init(uint flag, IntPtr reserve) => NT_ERC_OK;

        public static uint NT_SP_SetSDKClientKey(string clientId, string clientKey, uint reserve1, IntPtr reserve2) => NT_ERC_FAILED;

        public static uint NT_SP_Open(out IntPtr handle, IntPtr hwnd, uint reserve1, IntPtr reserve2)
        {
            // Gives 1, 2, 3 and so on from a counter that Interlocked keeps correct across
            // threads; the SDK's handle refers to a native player, while here Close frees nothing
            // and no number is handed out again.
            handle = new IntPtr(Interlocked.Increment(ref _players));
            return NT_ERC_OK;
        }

        public static uint NT_SP_Close(IntPtr handle) => NT_ERC_OK;

        public static uint NT_SP_SetEventCallBack(IntPtr handle, IntPtr userData, Delegate callback) => NT_ERC_OK;

        public static uint NT_SP_SetVideoFrameCallBack(IntPtr handle, int imageFormat, IntPtr userData, Delegate callback) => NT_ERC_OK;

        public static uint NT_SP_SetBuffer(IntPtr handle, int bufferMilliseconds) => NT_ERC_OK;

        public static uint NT_SP_SetFastStartup(IntPtr handle, int isFastStartup) => NT_ERC_OK;

        public static uint NT_SP_SetLowLatencyMode(IntPtr handle, int mode) => NT_ERC_OK;

        public static uint NT_SP_SetMute(IntPtr handle, int isMute) => NT_ERC_OK;

        public static uint NT_SP_SetReportDownloadSpeed(IntPtr handle, int isReport, int reportInterval) => NT_ERC_OK;

        public static uint NT_SP_SetRecorderDirectory(IntPtr handle, string directory) => NT_ERC_FAILED;

        public static uint NT_SP_SetRecorderFileMaxSize(IntPtr handle, uint maxSize) => NT_ERC_FAILED;

        public static uint NT_SP_SetRecorderFileNameRuler<TRuler>(IntPtr handle, ref TRuler ruler) where TRuler : struct => NT_ERC_FAILED;

        public static uint NT_SP_SetURL(IntPtr handle, string url) => NT_ERC_FAILED;

        public static uint NT_SP_SwitchURL(IntPtr handle, string url, int isFastSwitch, int reserve) => NT_ERC_FAILED;

        public static uint NT_SP_StartPlay(IntPtr handle) => NT_ERC_FAILED;

        public static uint NT_SP_StopPlay(IntPtr handle) => NT_ERC_OK;

        public static uint NT_SP_StopPullStream(IntPtr handle) => NT_ERC_OK;

        public static uint NT_SP_StartRecorder(IntPtr handle) => NT_ERC_FAILED;

        public static uint NT_SP_StopRecorder(IntPtr handle) => NT_ERC_FAILED;
    }

    public static class NTSmartPublisherSDK_x64
    {
        public const uint NT_ERC_OK = 0;

        public const uint NT_ERC_FAILED = 1;

        private static readonly IntPtr BlankImage = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NT_PB_Image)));

        static NTSmartPublisherSDK_x64()
        {
            Marshal.StructureToPtr(new NT_PB_Image { plane_ = new IntPtr[4], stride_ = new int[4], plane_size_ = new int[4] }, BlankImage, false);
        }

        public static uint NT_PB_Init(uint flag, IntPtr reserve) => NT_ERC_FAILED;

        public static uint NT_PB_SetSDKClientKey(string clientId, string clientKey, uint reserve1, IntPtr reserve2) => NT_ERC_FAILED;

        public static uint NT_PB_Open(ref IntPtr handle, uint videoOption, uint audioOption, uint extraOption, IntPtr reserve)
        {
            handle = IntPtr.Zero;
            return NT_ERC_FAILED;
        }

        public static uint NT_PB_Close(IntPtr handle) => NT_ERC_FAILED;

        public static uint NT_PB_SetEventCallBack(IntPtr handle, IntPtr userData, Delegate callback) => NT_ERC_FAILED;

        public static uint NT_PB_SetVideoPreviewImageCallBack(IntPtr handle, int imageFormat, IntPtr userData, Delegate callback) => NT_ERC_FAILED;

        public static uint NT_PB_AddLayerConfig(IntPtr handle, int reserve, IntPtr layerConfig, int layerType, int cbSize, IntPtr context) => NT_ERC_FAILED;

        public static uint NT_PB_ClearLayersConfig(IntPtr handle, int reserve, uint flag, IntPtr context) => NT_ERC_FAILED;

        public static uint NT_PB_EnableLayer(IntPtr handle, int reserve, int index, int enable) => NT_ERC_FAILED;

        /// <summary>
        /// A blank image the caller fills in; the same one every time.
        /// </summary>
        public static IntPtr NT_PB_AllocateImage() => BlankImage;

        /// <summary>
        /// Reports success but releases nothing, so the shared blank image stays valid; the SDK's
        /// call frees the images it allocated.
        /// </summary>
        public static uint NT_PB_FreeImage(ref NT_PB_Image[] images) => NT_ERC_OK;

        public static uint NT_PB_PostLayerImage(IntPtr handle, int reserve, int index, ref NT_PB_Image image, uint flag, IntPtr reserve2) => NT_ERC_FAILED;

        public static uint NT_PB_GetVideoCaptureDeviceNumber(ref int deviceNumber)
        {
            // Reports zero cameras as well as failing, where the SDK gives the number of video
            // capture devices.
            deviceNumber = 0;
            return NT_ERC_FAILED;
        }

        public static uint NT_PB_GetVideoCaptureDeviceInfo(int deviceIndex, StringBuilder deviceName, uint deviceNameLength, StringBuilder deviceId, uint deviceIdLength) => NT_ERC_FAILED;

        public static uint NT_PB_GetVideoCaptureDeviceCapabilityNumber(string deviceId, ref int capabilityNumber)
        {
            // Reports zero capabilities and a failure, where the SDK counts the capture formats
            // the camera offers.
            capabilityNumber = 0;
            return NT_ERC_FAILED;
        }

        public static uint NT_PB_GetVideoCaptureDeviceCapability(string deviceId, int capabilityIndex, ref NT_PB_VideoCaptureCapability capability) => NT_ERC_FAILED;

        public static uint NT_PB_DisableVideoCaptureResolutionSetting(IntPtr handle, string deviceId) => NT_ERC_FAILED;

        public static uint NT_PB_SetAGC(IntPtr handle, int isEnable) => NT_ERC_FAILED;

        public static uint NT_PB_SetAuidoInputDeviceId(IntPtr handle, uint deviceId) => NT_ERC_FAILED;

        public static uint NT_PB_SetCaptureWindow(IntPtr handle, IntPtr window) => NT_ERC_FAILED;

        public static uint NT_PB_SetCaptureWindowWay(IntPtr handle, int way) => NT_ERC_FAILED;

        public static uint NT_PB_SetEchoCancellation(IntPtr handle, int isCancel, int delay) => NT_ERC_FAILED;

        public static uint NT_PB_SetFrameRate(IntPtr handle, uint frameRate) => NT_ERC_FAILED;

        public static uint NT_PB_SetMute(IntPtr handle, int isMute) => NT_ERC_FAILED;

        public static uint NT_PB_SetNoiseSuppression(IntPtr handle, int isNS) => NT_ERC_FAILED;

        public static uint NT_PB_SetVAD(IntPtr handle, int isVAD) => NT_ERC_FAILED;

        public static uint NT_PB_SetRecorderDirectory(IntPtr handle, string directory, IntPtr reserve) => NT_ERC_FAILED;

        public static uint NT_PB_SetRecorderFileMaxSize(IntPtr handle, uint maxSize) => NT_ERC_FAILED;

        public static uint NT_PB_SetRecorderFileNameRuler(IntPtr handle, ref NT_PB_RecorderFileNameRuler ruler) => NT_ERC_FAILED;

        public static uint NT_PB_SetURL(IntPtr handle, string url, IntPtr reserve) => NT_ERC_FAILED;

        public static uint NT_PB_SetVideoBitRate(IntPtr handle, int kbps) => NT_ERC_FAILED;

        public static uint NT_PB_SetVideoMaxBitRate(IntPtr handle, int kbps) => NT_ERC_FAILED;

        public static uint NT_PB_SetVideoEncoder(IntPtr handle, int type, int codecId, int param1, int param2) => NT_ERC_FAILED;

        public static uint NT_PB_SetVideoEncoderProfile(IntPtr handle, int profile) => NT_ERC_FAILED;

        public static uint NT_PB_SetVideoEncoderSpeed(IntPtr handle, int speed) => NT_ERC_FAILED;

        public static uint NT_PB_SetVideoKeyFrameInterval(IntPtr handle, int interval) => NT_ERC_FAILED;

        public static uint NT_PB_SetVideoQualityV2(IntPtr handle, int quality) => NT_ERC_FAILED;

        public static uint NT_PB_StartPreview(IntPtr handle, uint flag, IntPtr reserve) => NT_ERC_FAILED;

        public static uint NT_PB_StopPreview(IntPtr handle) => NT_ERC_FAILED;

        public static uint NT_PB_StartPublisher(IntPtr handle, IntPtr reserve) => NT_ERC_FAILED;

        public static uint NT_PB_StopPublisher(IntPtr handle) => NT_ERC_FAILED;

        public static uint NT_PB_StartRecorder(IntPtr handle, IntPtr reserve) => NT_ERC_FAILED;

        public static uint NT_PB_PauseRecorder(IntPtr handle, int isPause) => NT_ERC_FAILED;

        public static uint NT_PB_StopRecorder(IntPtr handle) => NT_ERC_FAILED;
    }

    public static class NTSmartLog_x64
    {
        /// <summary>
        /// The literal 1 is the same code as NT_ERC_FAILED in the classes above; no log directory
        /// is set.
        /// </summary>
        public static uint NT_SL_SetPath(string path) => 1;
    }

    public static class NTSmartPlayerSDK_x86
    {
        public const uint NT_ERC_OK = 0;

        public const uint NT_ERC_FAILED = 1;

        private static long _players;

        public static uint NT_SP_Init(uint flag, IntPtr reserve) => NT_ERC_OK;

        public static uint NT_SP_SetSDKClientKey(string clientId, string clientKey, uint reserve1, IntPtr reserve2) => NT_ERC_FAILED;

        public static uint NT_SP_Open(out IntPtr handle, IntPtr hwnd, uint reserve1, IntPtr reserve2)
        {
            // This counter is separate from the x64 class's counter, so an x86 player and an x64
            // player can hold the same number.
            handle = new IntPtr(Interlocked.Increment(ref _players));
            return NT_ERC_OK;
        }

        public static uint NT_SP_Close(IntPtr handle) => NT_ERC_OK;

        public static uint NT_SP_SetEventCallBack(IntPtr handle, IntPtr userData, Delegate callback) => NT_ERC_OK;

        public static uint NT_SP_SetVideoFrameCallBack(IntPtr handle, int imageFormat, IntPtr userData, Delegate callback) => NT_ERC_OK;

        public static uint NT_SP_SetBuffer(IntPtr handle, int bufferMilliseconds) => NT_ERC_OK;

        public static uint NT_SP_SetFastStartup(IntPtr handle, int isFastStartup) => NT_ERC_OK;

        public static uint NT_SP_SetLowLatencyMode(IntPtr handle, int mode) => NT_ERC_OK;

        public static uint NT_SP_SetMute(IntPtr handle, int isMute) => NT_ERC_OK;

        public static uint NT_SP_SetReportDownloadSpeed(IntPtr handle, int isReport, int reportInterval) => NT_ERC_OK;

        public static uint NT_SP_SetRecorderDirectory(IntPtr handle, string directory) => NT_ERC_FAILED;

        public static uint NT_SP_SetRecorderFileMaxSize(IntPtr handle, uint maxSize) => NT_ERC_FAILED;

        public static uint NT_SP_SetRecorderFileNameRuler<TRuler>(IntPtr handle, ref TRuler ruler) where TRuler : struct => NT_ERC_FAILED;

        public static uint NT_SP_SetURL(IntPtr handle, string url) => NT_ERC_FAILED;

        public static uint NT_SP_SwitchURL(IntPtr handle, string url, int isFastSwitch, int reserve) => NT_ERC_FAILED;

        public static uint NT_SP_StartPlay(IntPtr handle) => NT_ERC_FAILED;

        public static uint NT_SP_StopPlay(IntPtr handle) => NT_ERC_OK;

        public static uint NT_SP_StopPullStream(IntPtr handle) => NT_ERC_OK;

        public static uint NT_SP_StartRecorder(IntPtr handle) => NT_ERC_FAILED;

        public static uint NT_SP_StopRecorder(IntPtr handle) => NT_ERC_FAILED;
    }

    public static class NTSmartPublisherSDK_x86
    {
        public const uint NT_ERC_OK = 0;

        public const uint NT_ERC_FAILED = 1;

        private static readonly IntPtr BlankImage = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NT_PB_Image)));

        static NTSmartPublisherSDK_x86()
        {
            Marshal.StructureToPtr(new NT_PB_Image { plane_ = new IntPtr[4], stride_ = new int[4], plane_size_ = new int[4] }, BlankImage, false);
        }

        public static uint NT_PB_Init(uint flag, IntPtr reserve) => NT_ERC_FAILED;

        public static uint NT_PB_SetSDKClientKey(string clientId, string clientKey, uint reserve1, IntPtr reserve2) => NT_ERC_FAILED;

        public static uint NT_PB_Open(ref IntPtr handle, uint videoOption, uint audioOption, uint extraOption, IntPtr reserve)
        {
            handle = IntPtr.Zero;
            return NT_ERC_FAILED;
        }

        public static uint NT_PB_Close(IntPtr handle) => NT_ERC_FAILED;

        public static uint NT_PB_SetEventCallBack(IntPtr handle, IntPtr userData, Delegate callback) => NT_ERC_FAILED;

        public static uint NT_PB_SetVideoPreviewImageCallBack(IntPtr handle, int imageFormat, IntPtr userData, Delegate callback) => NT_ERC_FAILED;

        public static uint NT_PB_AddLayerConfig(IntPtr handle, int reserve, IntPtr layerConfig, int layerType, int cbSize, IntPtr context) => NT_ERC_FAILED;

        public static uint NT_PB_ClearLayersConfig(IntPtr handle, int reserve, uint flag, IntPtr context) => NT_ERC_FAILED;

        public static uint NT_PB_EnableLayer(IntPtr handle, int reserve, int index, int enable) => NT_ERC_FAILED;

        /// <summary>
        /// A blank image the caller fills in; the same one every time.
        /// </summary>
        public static IntPtr NT_PB_AllocateImage() => BlankImage;

        /// <summary>
        /// Frees nothing, as in the x64 class, so the blank image stays shared.
        /// </summary>
        public static uint NT_PB_FreeImage(ref NT_PB_Image[] images) => NT_ERC_OK;

        public static uint NT_PB_PostLayerImage(IntPtr handle, int reserve, int index, ref NT_PB_Image image, uint flag, IntPtr reserve2) => NT_ERC_FAILED;

        public static uint NT_PB_GetVideoCaptureDeviceNumber(ref int deviceNumber)
        {
            // Zero cameras and a failure, as in the x64 class.
            deviceNumber = 0;
            return NT_ERC_FAILED;
        }

        public static uint NT_PB_GetVideoCaptureDeviceInfo(int deviceIndex, StringBuilder deviceName, uint deviceNameLength, StringBuilder deviceId, uint deviceIdLength) => NT_ERC_FAILED;

        public static uint NT_PB_GetVideoCaptureDeviceCapabilityNumber(string deviceId, ref int capabilityNumber)
        {
            // Zero capabilities and a failure, as in the x64 class.
            capabilityNumber = 0;
            return NT_ERC_FAILED;
        }

        public static uint NT_PB_GetVideoCaptureDeviceCapability(string deviceId, int capabilityIndex, ref NT_PB_VideoCaptureCapability capability) => NT_ERC_FAILED;

        public static uint NT_PB_DisableVideoCaptureResolutionSetting(IntPtr handle, string deviceId) => NT_ERC_FAILED;

        public static uint NT_PB_SetAGC(IntPtr handle, int isEnable) => NT_ERC_FAILED;

        public static uint NT_PB_SetAuidoInputDeviceId(IntPtr handle, uint deviceId) => NT_ERC_FAILED;

        public static uint NT_PB_SetCaptureWindow(IntPtr handle, IntPtr window) => NT_ERC_FAILED;

        public static uint NT_PB_SetCaptureWindowWay(IntPtr handle, int way) => NT_ERC_FAILED;

        public static uint NT_PB_SetEchoCancellation(IntPtr handle, int isCancel, int delay) => NT_ERC_FAILED;

        public static uint NT_PB_SetFrameRate(IntPtr handle, uint frameRate) => NT_ERC_FAILED;

        public static uint NT_PB_SetMute(IntPtr handle, int isMute) => NT_ERC_FAILED;

        public static uint NT_PB_SetNoiseSuppression(IntPtr handle, int isNS) => NT_ERC_FAILED;

        public static uint NT_PB_SetVAD(IntPtr handle, int isVAD) => NT_ERC_FAILED;

        public static uint NT_PB_SetRecorderDirectory(IntPtr handle, string directory, IntPtr reserve) => NT_ERC_FAILED;

        public static uint NT_PB_SetRecorderFileMaxSize(IntPtr handle, uint maxSize) => NT_ERC_FAILED;

        public static uint NT_PB_SetRecorderFileNameRuler(IntPtr handle, ref NT_PB_RecorderFileNameRuler ruler) => NT_ERC_FAILED;

        public static uint NT_PB_SetURL(IntPtr handle, string url, IntPtr reserve) => NT_ERC_FAILED;

        public static uint NT_PB_SetVideoBitRate(IntPtr handle, int kbps) => NT_ERC_FAILED;

        public static uint NT_PB_SetVideoMaxBitRate(IntPtr handle, int kbps) => NT_ERC_FAILED;

        public static uint NT_PB_SetVideoEncoder(IntPtr handle, int type, int codecId, int param1, int param2) => NT_ERC_FAILED;

        public static uint NT_PB_SetVideoEncoderProfile(IntPtr handle, int profile) => NT_ERC_FAILED;

        public static uint NT_PB_SetVideoEncoderSpeed(IntPtr handle, int speed) => NT_ERC_FAILED;

        public static uint NT_PB_SetVideoKeyFrameInterval(IntPtr handle, int interval) => NT_ERC_FAILED;

        public static uint NT_PB_SetVideoQualityV2(IntPtr handle, int quality) => NT_ERC_FAILED;

        public static uint NT_PB_StartPreview(IntPtr handle, uint flag, IntPtr reserve) => NT_ERC_FAILED;

        public static uint NT_PB_StopPreview(IntPtr handle) => NT_ERC_FAILED;

        public static uint NT_PB_StartPublisher(IntPtr handle, IntPtr reserve) => NT_ERC_FAILED;

        public static uint NT_PB_StopPublisher(IntPtr handle) => NT_ERC_FAILED;

        public static uint NT_PB_StartRecorder(IntPtr handle, IntPtr reserve) => NT_ERC_FAILED;

        public static uint NT_PB_PauseRecorder(IntPtr handle, int isPause) => NT_ERC_FAILED;

        public static uint NT_PB_StopRecorder(IntPtr handle) => NT_ERC_FAILED;
    }

    public static class NTSmartLog_x86
    {
        /// <summary>
        /// The same literal 1 as the x64 log class.
        /// </summary>
        public static uint NT_SL_SetPath(string path) => 1;
    }
}
