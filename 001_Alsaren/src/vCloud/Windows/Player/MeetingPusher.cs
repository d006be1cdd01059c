/*
 * Opens a native publisher session that captures a given window, sets up optional microphone
 * input, and stacks three layers before pushing to the URL passed to the base class. The
 * constructor opens the session, applies audio settings, assigns FrameRate and Resolution, and
 * then builds and registers the layer structs. The layer regions read OutputWidth and OutputHeight
 * as they stand at that point, so the order of those steps matters. Every native call picks the
 * x64 or x86 SDK entry point from the process bitness, and any nonzero result is thrown as an
 * InvalidOperationException. Each layer struct is copied into unmanaged memory only for its
 * registration call and freed right after.
 */
using System;
using MarshalRuntime = System.Runtime.InteropServices.Marshal;
using NT_PB_RGBARectangleLayerConfig = NT.NT_PB_RGBARectangleLayerConfig;
using NT_PB_ScreenLayerConfig = NT.NT_PB_ScreenLayerConfig;
using NT_PB_WindowLayerConfig = NT.NT_PB_WindowLayerConfig;
using NTSmartPublisherSDK = NT.NTSmartPublisherSDK_x64;
using NTSmartPublisherSDK_x64 = NT.NTSmartPublisherSDK_x64;
using NTSmartPublisherSDK_x86 = NT.NTSmartPublisherSDK_x86;
using System.Windows;
using Alsaren.vCloud.Push.Configuration;
using FrameRateMode = Alsaren.vCloud.Push.Configuration.FrameRateMode;
using ResolutionMode = Alsaren.vCloud.Push.Configuration.ResolutionMode;
using AudioMode = Alsaren.vCloud.Push.Configuration.AudioMode;

namespace vCloud.Windows.Player
{
    public class MeetingPusher : SmartPublisher
    {
        /// <summary>
        /// Native window handle for the window layer; InitLayerConfig reads it, so it is stored
        /// before the layers are built.
        /// </summary>
        private IntPtr _windowAddress;
        /// <summary>
        /// audioDeviceId is applied only when the microphone takes part, and it is cast to uint, so
        /// a negative id wraps to a large value.
        /// </summary>
        public MeetingPusher(string pushUrl, IntPtr windowAddress,int audioDeviceId, AudioMode audioMode = AudioMode.None)
            : base(pushUrl, audioMode)
        {
            _windowAddress = windowAddress;

            // Fixed for every MeetingPusher; SuperDevicePusher uses the same value but drops to 0
            // when no camera is found.
            uint inputType = 3;
            // Unlike SuperDevicePusher, unlisted audio modes open with mode 3; None opens without audio.
            uint mode = 3;
            switch (audioMode)
            {
                case AudioMode.None:
                    mode = 0;
                    break;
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
            // PusherHandle is filled by reference, and every later call in this class uses it, so
            // a failed open throws before any of them runs.
            uint result = Environment.Is64BitProcess
                ? NTSmartPublisherSDK_x64.NT_PB_Open(ref PusherHandle, inputType, mode, 0, IntPtr.Zero)
                : NTSmartPublisherSDK_x86.NT_PB_Open(ref PusherHandle, inputType, mode, 0, IntPtr.Zero);
            if (result != 0)
            {
                throw new InvalidOperationException("Open pusher failed.");
            }

            // Audio device, noise suppression and AGC are set only for MicrophoneFirst, Mixed, or
            // a mode not named in the switch above.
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
                // Noise suppression is always switched on (1), while AGC follows the base class's
                // IsAGC flag.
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

            // Medium and High are the values that SetFrameRate and SetResolution below map to 15
            // fps and a 1080-line height cap.
            FrameRate = FrameRateMode.Medium;
            Resolution = ResolutionMode.High;
            EnablePreview = false;
            // InitLayerConfig must run before SetLayers, because SetLayers only copies the stored
            // structs into native memory.
            InitLayerConfig();
            SetLayers();
        }

        /// <summary>
        /// Fills the three layer structs held in base-class fields. Each one spans the full output
        /// frame from (0,0) and gets a distinct index_ of 0, 1 or 2, and its type_ matches the type
        /// argument its Set method passes to NT_PB_AddLayerConfig.
        /// </summary>
        private void InitLayerConfig()
        {
            // The RGBA layer is built only while its type_ is not yet 3, so once set, the earlier
            // struct and its old region size are kept. The screen and window layers are rebuilt on
            // every call.
            if (_rgbLayerConfig.base_.type_ != 3)
            {
                _rgbLayerConfig = new NT_PB_RGBARectangleLayerConfig()
                {
                    base_ =
                    {
                        type_ = 3,
                        index_ = 0,
                        enable_ = 1,
                        region_ =
                        {
                            x_ = 0,
                            y_ = 0,
                            width_ = OutputWidth,
                            height_ = OutputHeight
                        }
                    }
                };
                // Both header fields come from Marshal on the actual struct type, so they follow
                // the managed layout if the struct definition changes.
                _rgbLayerConfig.base_.offset_ = MarshalRuntime.OffsetOf(_rgbLayerConfig.GetType(), "base_").ToInt32();
                _rgbLayerConfig.base_.cb_size_ = (uint)MarshalRuntime.SizeOf(_rgbLayerConfig);
                // All four channels are 0, so the fill is black with zero alpha.
                _rgbLayerConfig.red_=0;
                _rgbLayerConfig.green_=0;
                _rgbLayerConfig.blue_=0;
                _rgbLayerConfig.alpha_=0;
            }

            _screenLayerConfig = new NT_PB_ScreenLayerConfig()
            {
                base_ =
                {
                    type_ = 1,
                    index_ = 1,
                    enable_ = 1,
                    region_ =
                    {
                        x_ = 0,
                        y_ = 0,
                        width_ = OutputWidth,
                        height_ = OutputHeight
                    }
                }
            };
            _screenLayerConfig.base_.offset_ = MarshalRuntime.OffsetOf(_screenLayerConfig.GetType(), "base_").ToInt32();
            _screenLayerConfig.base_.cb_size_ = (uint)MarshalRuntime.SizeOf(_screenLayerConfig);

            // type_ 6 matches the type argument in SetWindowLayer, and window_ carries the handle
            // from the constructor.
            _windowLayerConfig = new NT_PB_WindowLayerConfig()
            {
                base_ =
                {
                    type_ = 6,
                    index_ = 2,
                    enable_ = 1,
                    region_ =
                    {
                        x_ = 0,
                        y_ = 0,
                        width_ = OutputWidth,
                        height_ = OutputHeight
                    }
                },
                window_ = _windowAddress,
                reserve1_ = 0,
                reserve2_ = 0,
            };
            _windowLayerConfig.base_.offset_ = MarshalRuntime.OffsetOf(_windowLayerConfig.GetType(), "base_").ToInt32();
            _windowLayerConfig.base_.cb_size_ = (uint)MarshalRuntime.SizeOf(_windowLayerConfig);
        }

        /// <summary>
        /// Clears any layers already registered on the handle, then adds the RGBA, screen and
        /// window layers in that order. A failure at any step throws and leaves the layers added so
        /// far in place.
        /// </summary>
        private void SetLayers()
        {
            uint result = Environment.Is64BitProcess
                ? NTSmartPublisherSDK_x64.NT_PB_ClearLayersConfig(PusherHandle, 0, 0, IntPtr.Zero)
                : NTSmartPublisherSDK_x86.NT_PB_ClearLayersConfig(PusherHandle, 0, 0, IntPtr.Zero);
            if (result != 0)
            {
                throw new InvalidOperationException("Clear all layers failed.");
            }

            SetRGBLayer();
            SetScreenLayer();
            SetWindowLayer();
        }

        private void SetRGBLayer()
        {
            // The struct is copied into freshly allocated unmanaged memory. fDeleteOld is false
            // because that memory holds no earlier structure to release.
            IntPtr rgbLayerConfigPtr = MarshalRuntime.AllocHGlobal(MarshalRuntime.SizeOf(_rgbLayerConfig));
            MarshalRuntime.StructureToPtr(_rgbLayerConfig, rgbLayerConfigPtr, false);

            // Type 3 matches _rgbLayerConfig.base_.type_. The buffer is freed on both the failure
            // and the success path, so no allocation outlives the call.
            uint result = Environment.Is64BitProcess
                ? NTSmartPublisherSDK_x64.NT_PB_AddLayerConfig(PusherHandle, 0, rgbLayerConfigPtr, 3, 0, IntPtr.Zero)
                : NTSmartPublisherSDK_x86.NT_PB_AddLayerConfig(PusherHandle, 0, rgbLayerConfigPtr, 3, 0, IntPtr.Zero);
            if (result != 0)
            {
                MarshalRuntime.FreeHGlobal(rgbLayerConfigPtr);
                throw new InvalidOperationException("SetRGBLayer failed.");
            }

            MarshalRuntime.FreeHGlobal(rgbLayerConfigPtr);
        }

        /// <summary>
        /// Same pattern as SetRGBLayer, with type 1 for the screen layer.
        /// </summary>
        private void SetScreenLayer()
        {
            IntPtr screenLayerConfigPtr = MarshalRuntime.AllocHGlobal(MarshalRuntime.SizeOf(_screenLayerConfig));
            MarshalRuntime.StructureToPtr(_screenLayerConfig, screenLayerConfigPtr, false);

            uint result = Environment.Is64BitProcess
                ? NTSmartPublisherSDK_x64.NT_PB_AddLayerConfig(PusherHandle, 0, screenLayerConfigPtr, 1, 0, IntPtr.Zero)
                 : NTSmartPublisherSDK_x86.NT_PB_AddLayerConfig(PusherHandle, 0, screenLayerConfigPtr, 1, 0, IntPtr.Zero);
            if (result != 0)
            {
                MarshalRuntime.FreeHGlobal(screenLayerConfigPtr);
                throw new InvalidOperationException("SetScreenLayer failed.");
            }

            MarshalRuntime.FreeHGlobal(screenLayerConfigPtr);
        }
        /// <summary>
        /// Same pattern again, with type 6 for the window layer.
        /// </summary>
        private void SetWindowLayer()
        {
            IntPtr screenLayerConfigPtr = MarshalRuntime.AllocHGlobal(MarshalRuntime.SizeOf(_windowLayerConfig));
            MarshalRuntime.StructureToPtr(_windowLayerConfig, screenLayerConfigPtr, false);

            uint result = Environment.Is64BitProcess
                ? NTSmartPublisherSDK_x64.NT_PB_AddLayerConfig(PusherHandle, 0, screenLayerConfigPtr, 6, 0, IntPtr.Zero)
                 : NTSmartPublisherSDK_x86.NT_PB_AddLayerConfig(PusherHandle, 0, screenLayerConfigPtr, 6, 0, IntPtr.Zero);
            if (result != 0)
            {
                MarshalRuntime.FreeHGlobal(screenLayerConfigPtr);
                throw new InvalidOperationException("SetScreenLayer failed.");
            }

            MarshalRuntime.FreeHGlobal(screenLayerConfigPtr);
        }

        /// <summary>
        /// Maps Low, Medium and High to 10, 15 and 25 fps, and any unlisted mode to 15. The cap
        /// below then turns 25 into 15, so High and Medium end up the same and only Low differs.
        /// </summary>
        protected override void SetFrameRate(FrameRateMode frameRate)
        {
            switch (frameRate)
            {
                case FrameRateMode.Low:
                    OutputFrameRate = 10;
                    break;
                case FrameRateMode.Medium:
                    OutputFrameRate = 15;
                    break;
                case FrameRateMode.High:
                    OutputFrameRate = 25;
                    break;
                default:
                    OutputFrameRate =15;
                    break;
            }

            if (OutputFrameRate > 15)
            {
                OutputFrameRate = 15;
            }

            // The capped rate is sent to the native session, which the constructor opens before it
            // assigns FrameRate.
            uint result = Environment.Is64BitProcess
                 ? NTSmartPublisherSDK_x64.NT_PB_SetFrameRate(PusherHandle, (uint)OutputFrameRate)
                 : NTSmartPublisherSDK_x86.NT_PB_SetFrameRate(PusherHandle, (uint)OutputFrameRate);
            if (result != 0)
            {
                throw new InvalidOperationException("Set frame rate failed.");
            }
        }

        /// <summary>
        /// Computes OutputWidth and OutputHeight only and makes no native call. The layer regions
        /// therefore take a new size only when the layer structs are rebuilt.
        /// </summary>
        protected override void SetResolution(ResolutionMode resolution)
        {
            int outputVideoHeight;
            switch (resolution)
            {
                case ResolutionMode.Low: outputVideoHeight = 480; break;
                case ResolutionMode.Medium: outputVideoHeight = 720; break;
                case ResolutionMode.High: outputVideoHeight = 1080; break;
                default: outputVideoHeight = 720; break;
            }

            // WPF SystemParameters reports the primary screen in device-independent units, not
            // physical pixels. The aspect ratio is kept when the height is capped: a 1366x768
            // screen with Low (480) gives 480 × 1.7786 = 853.75, which truncates to 853.
            double scale = SystemParameters.PrimaryScreenWidth / SystemParameters.PrimaryScreenHeight;
            OutputWidth = (int)SystemParameters.PrimaryScreenWidth;
            OutputHeight = (int)SystemParameters.PrimaryScreenHeight;
            // Screens no taller than the cap keep their own size, so a 1920x1080 screen with High
            // stays 1920x1080.
            if (SystemParameters.PrimaryScreenHeight > outputVideoHeight)
            {
                OutputHeight = outputVideoHeight;
                OutputWidth = (int)(outputVideoHeight * scale);
            }

            // Odd sizes are raised by one, so 853 becomes 854 and both dimensions end up even.
            if (OutputWidth % 2 != 0)
            {
                OutputWidth++;
            }

            if (OutputHeight % 2 != 0)
            {
                OutputHeight++;
            }
        }
    }
}
