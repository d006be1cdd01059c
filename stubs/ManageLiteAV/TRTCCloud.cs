// Stand-in for the TRTC SDK's cloud object and its callbacks. The real-time audio/video engine is
// a cloud service reached through a native library that is not rebuilt: the engine keeps its
// listeners, but a speed test reaches no server, so no result comes back; entering a room reaches
// no server either, so no callback comes, no remote user appears and no frame is rendered; it
// captures nothing and lists no screen to share; it opens no microphone or speaker, so a device
// test reports no volume.
using System;
using System.Collections.Generic;

namespace ManageLiteAV
{
    public enum TRTCQuality
    {
        TRTCQuality_Unknown = 0,
        TRTCQuality_Excellent = 1,
        TRTCQuality_Good = 2,
        TRTCQuality_Poor = 3,
        TRTCQuality_Bad = 4,
        TRTCQuality_Vbad = 5,
        TRTCQuality_Down = 6
    }

    /// <summary>
    /// One server's speed test result.
    /// </summary>
    public struct TRTCSpeedTestResult
    {
        public string ip;
        public TRTCQuality quality;
        public float upLostRate;
        public float downLostRate;
        public int rtt;
    }

    public interface ITRTCCloudCallback
    {
        void onSpeedTest(TRTCSpeedTestResult currentResult, uint finishedCount, uint totalCount);

        void onTestMicVolume(uint volume);

        void onTestSpeakerVolume(uint volume);
    }

    public enum TXMediaDeviceType
    {
        TXMediaDeviceTypeMic,
        TXMediaDeviceTypeSpeaker
    }

    /// <summary>
    /// The engine's audio devices: the stand-in opens none, so a microphone or speaker test
    /// reports no volume.
    /// </summary>
    public class ITXDeviceManager
    {
        /// <summary>
        /// Ignores the device type and id, so no device is switched; the SDK makes that microphone
        /// or speaker the current one.
        /// </summary>
        public void setCurrentDevice(TXMediaDeviceType type, string deviceId)
        {
        }

        public void setCurrentDeviceVolume(TXMediaDeviceType type, uint volume)
        {
        }

        public void startMicDeviceTest(uint interval)
        {
        }

        public void stopMicDeviceTest()
        {
        }

        public void startSpeakerDeviceTest(string filePath)
        {
        }

        public void stopSpeakerDeviceTest()
        {
        }
    }

    public abstract class ITRTCCloud
    {
        private static ITRTCCloud _shareInstance;

        public static ITRTCCloud getTRTCShareInstance()
        {
            return _shareInstance ?? (_shareInstance = new UnreachableCloud());
        }

        public abstract void addCallback(ITRTCCloudCallback callback);

        public abstract void removeCallback(ITRTCCloudCallback callback);

        public abstract void startSpeedTest(uint sdkAppId, string userId, string userSig);

        public abstract void stopSpeedTest();

        private readonly ITXDeviceManager _deviceManager = new ITXDeviceManager();

        public ITXDeviceManager getDeviceManager()
        {
            return _deviceManager;
        }

        public string getSDKVersion()
        {
            // Gives an empty string, where the SDK gives its version number.
            return string.Empty;
        }

        /// <summary>
        /// These four log settings are all dropped: the SDK writes its log files to the path set
        /// here, while this stub writes no log and never calls the log callback.
        /// </summary>
        public void setLogCompressEnabled(bool enabled)
        {
        }

        public void setLogDirPath(string path)
        {
        }

        public void setLogLevel(TRTCLogLevel level)
        {
        }

        public void setLogCallback(ITRTCLogCallback callback)
        {
        }

        public ITRTCScreenCaptureSourceList getScreenCaptureSources(ref SIZE thumbSize, ref SIZE iconSize)
        {
            return new ITRTCScreenCaptureSourceList();
        }

        public void selectScreenCaptureTarget(ref TRTCScreenCaptureSourceInfo source, ref RECT captureRect, ref TRTCScreenCaptureProperty property)
        {
        }

        public void startScreenCapture(IntPtr rendHwnd, TRTCVideoStreamType type, TRTCVideoEncParam param)
        {
        }

        public void stopScreenCapture()
        {
        }

        public void setLocalViewRotation(TRTCVideoRotation rotation)
        {
        }

        public void setVideoEncoderParam(ref TRTCVideoEncParam param)
        {
        }

        public void enterRoom(ref TRTCParams param, TRTCAppScene scene)
        {
        }

        public void exitRoom()
        {
        }

        /// <summary>
        /// Ignores the parameter; the SDK uses it to start a call with another room.
        /// </summary>
        public void connectOtherRoom(string param)
        {
        }

        public void startLocalPreview(IntPtr rendHwnd)
        {
        }

        public void stopLocalPreview()
        {
        }

        public void setLocalRenderParams(ref TRTCRenderParams param)
        {
        }

        /// <summary>
        /// Answers 0, the SDK's success code, but keeps no callback.
        /// </summary>
        public int setLocalVideoRenderCallback(TRTCVideoPixelFormat pixelFormat, TRTCVideoBufferType bufferType, ITRTCVideoRenderCallback callback)
        {
            return 0;
        }

        public void startLocalAudio()
        {
        }

        public void stopLocalAudio()
        {
        }

        public void muteLocalAudio(bool mute)
        {
        }

        public void muteLocalVideo(bool mute)
        {
        }

        /// <summary>
        /// Drops the frame, which the SDK would encode and send to the room.
        /// </summary>
        public void sendCustomVideoData(TRTCVideoFrame frame)
        {
        }

        public void startRemoteView(string userId, IntPtr rendHwnd)
        {
        }

        public void startRemoteView(string userId, TRTCVideoStreamType streamType, IntPtr rendHwnd)
        {
        }

        public void stopRemoteView(string userId)
        {
        }

        public void stopRemoteView(string userId, TRTCVideoStreamType streamType)
        {
        }

        public void stopAllRemoteView()
        {
        }

        public void setRemoteRenderParams(string userId, TRTCVideoStreamType streamType, ref TRTCRenderParams param)
        {
        }

        /// <summary>
        /// Like the local version: it answers 0 and drops the callback.
        /// </summary>
        public int setRemoteVideoRenderCallback(string userId, TRTCVideoPixelFormat pixelFormat, TRTCVideoBufferType bufferType, ITRTCVideoRenderCallback callback)
        {
            return 0;
        }

        private sealed class UnreachableCloud : ITRTCCloud
        {
            private readonly List<ITRTCCloudCallback> _callbacks = new List<ITRTCCloudCallback>();

            public override void addCallback(ITRTCCloudCallback callback)
            {
                if (!_callbacks.Contains(callback))
                {
                    _callbacks.Add(callback);
                }
            }

            public override void removeCallback(ITRTCCloudCallback callback)
            {
                _callbacks.Remove(callback);
            }

            public override void startSpeedTest(uint sdkAppId, string userId, string userSig)
            {
            }

            public override void stopSpeedTest()
            {
            }
        }
    }

    /// <summary>
    /// The windows and screens that can be shared; the stand-in lists none.
    /// </summary>
    public class ITRTCScreenCaptureSourceList
    {
        public TRTCScreenCaptureSourceInfo getSourceInfo(uint index)
        {
            // Throws for every index because the list is empty; the SDK's list gives the source at
            // any index below its count.
            throw new ArgumentOutOfRangeException(nameof(index), "No screen capture source.");
        }
    }

    public interface ITRTCVideoRenderCallback
    {
        void onRenderVideoFrame(string userId, TRTCVideoStreamType streamType, TRTCVideoFrame frame);
    }

    public interface ITRTCLogCallback
    {
    }

    public struct SIZE
    {
        public int cx;
        public int cy;
    }

    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public struct TRTCScreenCaptureSourceInfo
    {
    }

    public struct TRTCScreenCaptureProperty
    {
        public bool enableHighLight;
    }

    public class TRTCVideoEncParam
    {
        public TRTCVideoResolution videoResolution;
        public uint videoFps;
        public uint videoBitrate;
    }

    public class TRTCParams
    {
        public uint sdkAppId;
        public uint roomId;
        public string userId;
        public string userSig;
        public string privateMapKey;
        public string businessInfo;
    }

    public struct TRTCRenderParams
    {
        public TRTCVideoFillMode fillMode;
    }

    public class TRTCVideoFrame
    {
        public TRTCVideoPixelFormat videoFormat;
        public TRTCVideoBufferType bufferType;
        public byte[] data;
        public uint length;
        public uint width;
        public uint height;
        public ulong timestamp;
    }

    public struct TRTCQualityInfo
    {
    }

    public struct TRTCStatistics
    {
    }

    public struct TRTCVolumeInfo
    {
    }

    public enum TXLiteAVError
    {
        TXLiteAVOK
    }

    public enum TXLiteAVWarning
    {
    }

    public enum TRTCLogLevel
    {
        TRTCLogLevelError
    }

    public enum TRTCVideoRotation
    {
        TRTCVideoRotation270
    }

    public enum TRTCVideoResolution
    {
        TRTCVideoResolution_640_480
    }

    public enum TRTCAppScene
    {
        TRTCAppSceneVideoCall
    }

    public enum TRTCVideoPixelFormat
    {
        TRTCVideoPixelFormat_I420,
        TRTCVideoPixelFormat_BGRA32
    }

    public enum TRTCVideoBufferType
    {
        TRTCVideoBufferType_Buffer
    }

    public enum TRTCVideoFillMode
    {
        TRTCVideoFillMode_Fit
    }

    public enum TRTCVideoStreamType
    {
        TRTCVideoStreamTypeBig,
        TRTCVideoStreamTypeSub
    }

    public enum TRTCDeviceType
    {
    }

    public enum TRTCDeviceState
    {
    }
}
