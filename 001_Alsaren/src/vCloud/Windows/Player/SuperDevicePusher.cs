/*
 * Opens a native publisher session that captures one camera, chosen by device id, together with
 * optional microphone input. The constructor looks the camera up, opens the session, applies audio
 * settings and then assigns FrameRate and Resolution. SetFrameRate picks a capture capability from
 * the camera's list, sends the capped frame rate and stores the capture size. It then calls
 * UpdateResolution, which scales that size down to a height cap and registers a single camera
 * layer of that size. When no camera matches, the session opens with input type 0 and both
 * frame-rate and resolution handling return at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NTSmartPublisherSDK = NT.NTSmartPublisherSDK_x64;
using NT_PB_VideoCaptureCapability = NT.NT_PB_VideoCaptureCapability;
using MarshalRuntime = System.Runtime.InteropServices.Marshal;
using NTSmartPublisherSDK_x64 = NT.NTSmartPublisherSDK_x64;
using NT_PB_CameraLayerConfigV2 = NT.NT_PB_CameraLayerConfigV2;
using NTSmartPublisherSDK_x86 = NT.NTSmartPublisherSDK_x86;
using Log = Alsaren.IUS.Common.Log.Logger;
using AudioMode = Alsaren.vCloud.Push.Configuration.AudioMode;
using FrameRateMode = Alsaren.vCloud.Push.Configuration.FrameRateMode;
using ResolutionMode = Alsaren.vCloud.Push.Configuration.ResolutionMode;

namespace vCloud.Windows.Player
{
    public class SuperDevicePusher : SmartPublisher
    {
        /// <summary>
        /// Camera matched by id, or null when none matched. SetFrameRate and UpdateResolution check
        /// for null and return early.
        /// </summary>
        private readonly VideoDeviceInfo _videoDeviceInfo = null;

        /// <summary>
        /// Capture size chosen by SetFrameRate. UpdateResolution starts from it on each call, so
        /// repeated resolution changes scale from the capability size, not from an already reduced
        /// size.
        /// </summary>
        private int _captureWidth;

        private int _captureHeight;

        public SuperDevicePusher(string pushUrl,
            string videoDeviceId,
            int audioDeviceId,
            AudioMode audioMode) : base(pushUrl, audioMode)
        {
            List<VideoDeviceInfo> videoDeviceInfos = GetVideoDeviceInfos();
            // The first device whose Id equals videoDeviceId is used; any later duplicates are
            // ignored.
            _videoDeviceInfo = videoDeviceInfos
                .FirstOrDefault(x => x.Id == videoDeviceId);

            uint inputType = 3;

            if (_videoDeviceInfo == null)
            {
                Log.WriteLineInfo($"No video device[{videoDeviceId}] found.");
                // Input type 0 is passed instead of 3 when no camera is found.
                inputType = 0;
            }

            // Here None and any unlisted mode open with 0, whereas MeetingPusher opens unlisted
            // modes with 3.
            uint mode = 0;
            switch (audioMode)
            {
                case AudioMode.VideoPlayerFirst:
                    mode = 2;
                    break;
                case AudioMode.MicrophoneFirst:
                    mode = 1;
                    break;
                case AudioMode.Mixed:
                    mode = 3;
                    break;
            }

            uint result = Environment.Is64BitProcess
                ? NTSmartPublisherSDK_x64.NT_PB_Open(ref PusherHandle, inputType, mode, 0, IntPtr.Zero)
                : NTSmartPublisherSDK_x86.NT_PB_Open(ref PusherHandle, inputType, mode, 0, IntPtr.Zero);
            if (result != 0)
            {
                throw new InvalidOperationException("Open pusher failed.");
            }

            // As in MeetingPusher, the audio device, noise suppression and AGC are set only for
            // MicrophoneFirst, Mixed or an unlisted mode.
            if (audioMode != AudioMode.None
                && audioMode != AudioMode.VideoPlayerFirst)
            {
                result = Environment.Is64BitProcess
                    ? NTSmartPublisherSDK_x64.NT_PB_SetAuidoInputDeviceId(PusherHandle, (uint)audioDeviceId)
                    : NTSmartPublisherSDK_x86.NT_PB_SetAuidoInputDeviceId(PusherHandle, (uint)audioDeviceId);
                if (result != 0)
                {
                    throw new InvalidOperationException("Set audio device failed.");
                }

                result = Environment.Is64BitProcess
                    ? NTSmartPublisherSDK_x64.NT_PB_SetNoiseSuppression(PusherHandle, 1)
                    : NTSmartPublisherSDK_x86.NT_PB_SetNoiseSuppression(PusherHandle, 1);
                if (result != 0)
                {
                    throw new InvalidOperationException("Set noise suppression failed.");
                }

                result = Environment.Is64BitProcess
                    ? NTSmartPublisherSDK_x64.NT_PB_SetAGC(PusherHandle, IsAGC ? 1 : 0)
                    : NTSmartPublisherSDK_x86.NT_PB_SetAGC(PusherHandle, IsAGC ? 1 : 0);
                if (result != 0)
                {
                    throw new InvalidOperationException("Set AGC failed.");
                }
            }

            // FrameRate is assigned before Resolution, because UpdateResolution scales from
            // _captureWidth and _captureHeight, which only SetFrameRate fills.
            FrameRate = FrameRateMode.Medium;
            Resolution = ResolutionMode.Medium;

            EnablePreview = false;
        }

        public void DisableVideoCaptureResolutionSetting()
        {
            uint result = Environment.Is64BitProcess
                ? NTSmartPublisherSDK_x64.NT_PB_DisableVideoCaptureResolutionSetting(PusherHandle, _videoDeviceInfo.Id)
                : NTSmartPublisherSDK_x86.NT_PB_DisableVideoCaptureResolutionSetting(PusherHandle, _videoDeviceInfo.Id);
            if (result != 0)
            {
                throw new InvalidOperationException("DisableVideoCaptureResolutionSetting failed.");
            }
        }

        /// <summary>
        /// Picks the capability with the largest area (width × height) among those above 8 fps.
        /// Ties keep list order because OrderByDescending is stable.
        /// </summary>
        private NT_PB_VideoCaptureCapability GetMaxFrameRateCapability()
        {
            return _videoDeviceInfo.Capabilities
                .Where(t => t.max_frame_rate_ > 8)
                .OrderByDescending(t => t.width_ * t.height_)
                .FirstOrDefault();
        }

        /// <summary>
        /// Picks the capability with the smallest area among those above 23 fps.
        /// </summary>
        private NT_PB_VideoCaptureCapability GetMinFrameRateCapability()
        {
            return _videoDeviceInfo.Capabilities
                .Where(t => t.max_frame_rate_ > 23)
                .OrderBy(t => t.width_ * t.height_)
                .FirstOrDefault();
        }

        /// <summary>
        /// Picks the capability with the largest area among those above 15 fps. SetFrameRate first
        /// applies this one for every mode as its default.
        /// </summary>
        private NT_PB_VideoCaptureCapability GetMediumCapabilitly()
        {
            return _videoDeviceInfo.Capabilities
               .Where(t => t.max_frame_rate_ > 15)
               .OrderByDescending(t => t.width_ * t.height_)
               .FirstOrDefault();
        }

        protected override void SetFrameRate(FrameRateMode frameRate)
        {
            if (_videoDeviceInfo == null)
            {
                return;
            }

            //初始化默认的值
            var capability = GetMediumCapabilitly();
            OutputWidth = capability.width_;
            OutputHeight = capability.height_;
            OutputFrameRate = capability.max_frame_rate_;

            // Example with capabilities 1920x1080@5, 1280x720@30 and 640x480@30. Medium and High
            // both pick 1280x720, since the 5 fps entry fails both filters, and Low picks 640x480.
            // Each is then capped to 15 fps.
            switch (frameRate)
            {
                case FrameRateMode.Low:
                    capability = GetMinFrameRateCapability();
                    // A height_ of 0 is taken to mean no capability passed the 23 fps filter, and
                    // the Medium values set above are kept.
                    if (capability.height_ == 0)
                    {
                        break;
                    }
                    OutputWidth = capability.width_;
                    OutputHeight = capability.height_;
                    OutputFrameRate = capability.max_frame_rate_;
                    break;
                case FrameRateMode.Medium:
                    break;
                case FrameRateMode.High:
                    capability = GetMaxFrameRateCapability();
                    OutputWidth = capability.width_;
                    OutputHeight = capability.height_;
                    OutputFrameRate = capability.max_frame_rate_;
                    break;
            }

            // The rate sent to the session is capped at 15 whatever the capability reports.
            if (OutputFrameRate > 15)
            {
                OutputFrameRate = 15;
            }

            uint result = Environment.Is64BitProcess
                 ? NTSmartPublisherSDK_x64.NT_PB_SetFrameRate(PusherHandle, (uint)OutputFrameRate)
                 : NTSmartPublisherSDK_x86.NT_PB_SetFrameRate(PusherHandle, (uint)OutputFrameRate);
            if (result != 0)
            {
                throw new InvalidOperationException("Set frame rate failed.");
            }

            // The unscaled capability size is saved before UpdateResolution overwrites OutputWidth
            // and OutputHeight with the scaled output size.
            _captureWidth = OutputWidth;
            _captureHeight = OutputHeight;
            UpdateResolution();
        }

        /// <summary>
        /// Reads the Resolution property, not a parameter, to choose a height cap of 480, 720 or
        /// 1080 (720 for unlisted modes). It then replaces all layers with one camera layer sized
        /// to the scaled output.
        /// </summary>
        private void UpdateResolution()
        {
            if (_videoDeviceInfo == null)
            {
                return;
            }

            int outputVideoHeight;
            switch (Resolution)
            {
                case ResolutionMode.Low: outputVideoHeight = 480; break;
                case ResolutionMode.Medium: outputVideoHeight = 720; break;
                case ResolutionMode.High:  outputVideoHeight = 1080; break;
                default: outputVideoHeight = 720; break;
            }

            OutputWidth = _captureWidth;
            OutputHeight = _captureHeight;
            // The cast to double keeps the fractional ratio, where integer division would give 1
            // for 1280/720. Capture 1280x720 with Low gives 480 × 1.7778 = 853.33, which truncates
            // to 853 and is raised to 854 below.
            double scale = (double)OutputWidth / OutputHeight;
            if (OutputHeight > outputVideoHeight)
            {
                OutputHeight = outputVideoHeight;
                OutputWidth = (int)(outputVideoHeight * scale);
            }

            if (OutputWidth % 2 != 0)
            {
                OutputWidth++;
            }

            if (OutputHeight % 2 != 0)
            {
                OutputHeight++;
            }

            // Earlier layers are cleared first, so the camera layer added below does not stack on
            // top of them.
            uint result = Environment.Is64BitProcess
                ? NTSmartPublisherSDK_x64.NT_PB_ClearLayersConfig(PusherHandle, 0, 0, IntPtr.Zero)
                : NTSmartPublisherSDK_x86.NT_PB_ClearLayersConfig(PusherHandle, 0, 0, IntPtr.Zero);
            if (result != 0)
            {
                throw new InvalidOperationException("Clear all layers failed.");
            }

            // type_ 2 matches the type argument of NT_PB_AddLayerConfig below, and the layer
            // carries the camera's Id.
            NT_PB_CameraLayerConfigV2 cameraLayerConfig = new NT_PB_CameraLayerConfigV2()
            {
                base_ =
                {
                    type_ = 2,
                    index_ = 0,
                    enable_ = 1,
                    region_ =
                    {
                        x_ = 0,
                        y_ = 0,
                        width_ = OutputWidth,
                        height_ = OutputHeight
                    }
                },
                device_unique_id_utf8_ = _videoDeviceInfo.Id
            };
            // offset_ and cb_size_ come from Marshal on this struct type, as in the other layer
            // setups.
            cameraLayerConfig.base_.offset_ = MarshalRuntime.OffsetOf(cameraLayerConfig.GetType(), "base_").ToInt32();
            cameraLayerConfig.base_.cb_size_ = (uint)MarshalRuntime.SizeOf(cameraLayerConfig);
            // The struct is copied into unmanaged memory, which is freed after the native call on
            // both the failure and the success path.
            IntPtr rgbLayerConfigPtr = MarshalRuntime.AllocHGlobal(MarshalRuntime.SizeOf(cameraLayerConfig));
            MarshalRuntime.StructureToPtr(cameraLayerConfig, rgbLayerConfigPtr, false);

            result = Environment.Is64BitProcess
                ? NTSmartPublisherSDK_x64.NT_PB_AddLayerConfig(PusherHandle, 0, rgbLayerConfigPtr, 2, 0, IntPtr.Zero)
                : NTSmartPublisherSDK_x86.NT_PB_AddLayerConfig(PusherHandle, 0, rgbLayerConfigPtr, 2, 0, IntPtr.Zero);
            if (result != 0)
            {
                MarshalRuntime.FreeHGlobal(rgbLayerConfigPtr);
                throw new InvalidOperationException("Set resolution failed.");
            }

            MarshalRuntime.FreeHGlobal(rgbLayerConfigPtr);
        }

        /// <summary>
        /// Delegates to UpdateResolution, which ignores the argument, reads the Resolution
        /// property, and returns early when there is no camera.
        /// </summary>
        protected override void SetResolution(ResolutionMode resolution)
        {
            UpdateResolution();
        }
    }
}
