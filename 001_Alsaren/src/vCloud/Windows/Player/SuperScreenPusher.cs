/*
 * Screen-capture publisher. The constructor opens a GDI screen pusher with audio inputs chosen by
 * AudioMode, sets up the microphone chain when a microphone is included, then applies default
 * frame rate and resolution through the base property setters, which call the overrides here.
 * SetFrameRate maps the mode to a rate capped at 15 and sends it to the SDK. SetResolution scales
 * the primary screen to a target height with the same aspect ratio, rounds each side up to an even
 * number, and replaces the layers with a single screen layer of that size.
 */
namespace vCloud.Windows.Player
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using Alsaren.vCloud.Push.Configuration;

    /// <summary>
    /// Super Screen Pusher.
    /// </summary>
    public class SuperScreenPusher : SmartPublisher
    {
        /// <summary>
        /// Initialize a instance from <see cref="SuperScreenPusher"/>.
        /// </summary>
        public SuperScreenPusher(string pushUrl, int audioDeviceId, AudioMode audioMode = AudioMode.None) : base(pushUrl, audioMode)
        {
            var pusherType = NT.NT_PusherType.NT_PB_E_PUSHER_TYPE_GDI_SCREEN;
            // Stays 0 for AudioMode.None or any mode not listed, so the pusher opens without audio
            // input.
            uint inputType = 0;
            switch (audioMode)
            {
                case AudioMode.SpeakOnly:
                    inputType = NT.NTSmartSDK.NT_InputTypeWasapiLoopback;
                    break;
                case AudioMode.MicrophoneOnly:
                    inputType = NT.NTSmartSDK.NT_InputTypeAudio;
                    break;
                case AudioMode.Both:
                    inputType = NT.NTSmartSDK.NT_InputTypeWasapiLoopback | NT.NTSmartSDK.NT_InputTypeAudio;
                    break;
            }

            // Fills the base class's PusherHandle by ref. The base constructor has already called
            // NT_PB_Init.
            var result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_Open(ref PusherHandle, (uint)pusherType, inputType, 0u, IntPtr.Zero)
                    : NT.NTSmartPublisherSDK_x86.NT_PB_Open(ref PusherHandle, (uint)pusherType, inputType, 0u, IntPtr.Zero);

            if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
            {
                throw new InvalidOperationException("Open pusher failed.");
            }
            // The microphone setup runs for MicrophoneOnly, Both, and any other mode besides None
            // and SpeakOnly. audioDeviceId is cast to uint, so a negative id wraps to a large
            // value.
            if (audioMode != AudioMode.None && audioMode != AudioMode.SpeakOnly)
            {
                result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_SetAuidoInputDeviceId(this.PusherHandle, (uint)audioDeviceId)
                        : NT.NTSmartPublisherSDK_x86.NT_PB_SetAuidoInputDeviceId(this.PusherHandle, (uint)audioDeviceId);
                if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
                {
                    throw new InvalidOperationException("Set audio device failed.");
                }


                result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_SetNoiseSuppression(this.PusherHandle, 1)
                        : NT.NTSmartPublisherSDK_x86.NT_PB_SetNoiseSuppression(this.PusherHandle, 1);
                if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
                {
                    throw new InvalidOperationException("Set noise suppression failed.");
                }
                // Object initializers run after the constructor, so no caller can have set IsAGC
                // yet and 0 is passed here.
                var agc = this.IsAGC ? 1 : 0;
                result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_SetAGC(this.PusherHandle, agc)
                        : NT.NTSmartPublisherSDK_x86.NT_PB_SetAGC(this.PusherHandle, agc);
                if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
                {
                    throw new InvalidOperationException("Set AGC failed.");
                }
            }
            // These go through the base setters, which call the overrides only if the value
            // differs from the field's default. The handle is already open, so the overrides send
            // their settings to the SDK.
            this.FrameRate = FrameRateMode.Normal;
            this.Resolution = ResolutionMode.Clarity;
            // _enablePreview is already false, so this assignment changes nothing and makes no
            // native call.
            EnablePreview = false;
        }

        protected override void SetFrameRate(FrameRateMode frameRate)
        {
            switch (frameRate)
            {
                case FrameRateMode.Poor:
                    OutputFrameRate = 10;
                    break;
                case FrameRateMode.Normal:
                    OutputFrameRate = 15;
                    break;
                case FrameRateMode.Fluent:
                    OutputFrameRate = 25;
                    break;
                default:
                    OutputFrameRate = 15;
                    break;
            }

            // Fluent's 25 is capped to 15 here, so Normal and Fluent both send 15, while Poor
            // sends 10.
            if (OutputFrameRate > 15)
            {
                OutputFrameRate = 15;
            }

            var result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_SetFrameRate(PusherHandle, (uint)OutputFrameRate)
                    : NT.NTSmartPublisherSDK_x86.NT_PB_SetFrameRate(PusherHandle, (uint)OutputFrameRate);
            if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
            {
                throw new InvalidOperationException("Set frame rate failed.");
            }
        }

        protected override void SetResolution(ResolutionMode resolution)
        {
            int height;
            switch (resolution)
            {
                case ResolutionMode.Poor:
                    height = 480;
                    break;
                case ResolutionMode.Clarity:
                    height = 720;
                    break;
                case ResolutionMode.Super:
                    height = 1080;
                    break;
                default:
                    height = 720;
                    break;
            }
            // WPF reports these sizes in device-independent units. Example: a 1920x1080 screen
            // with Clarity gives 720 high and 720*1.777… = 1280 wide. Poor gives 480 high and
            // 853.33, truncated to 853. A 1366x768 screen with Super is not scaled, because 768 is
            // not above 1080.
            var aspectRatio = SystemParameters.PrimaryScreenWidth / SystemParameters.PrimaryScreenHeight;
            OutputWidth = (int)SystemParameters.PrimaryScreenWidth;
            OutputHeight = (int)SystemParameters.PrimaryScreenHeight;

            if (SystemParameters.PrimaryScreenHeight > height)
            {
                OutputHeight = height;
                OutputWidth = (int)(height * aspectRatio);
            }
            // Each odd side is raised by one, so the 853 from the Poor example becomes 854.
            if (OutputWidth % 2 != 0)
            {
                OutputWidth++;
            }
            if (OutputHeight % 2 != 0)
            {
                OutputHeight++;
            }
            // All layers under RGBLayerIndex are cleared first, so repeated resolution changes
            // leave only the newly added screen layer.
            var result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_ClearLayersConfig(this.PusherHandle, RGBLayerIndex, 0, IntPtr.Zero)
                    : NT.NTSmartPublisherSDK_x86.NT_PB_ClearLayersConfig(this.PusherHandle, RGBLayerIndex, 0, IntPtr.Zero);
            if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
            {
                throw new InvalidOperationException("Clear all layers failed.");
            }
            var screenLayerConfig = new NT.NT_PB_ScreenLayerConfig
            {
                base_ =
                    {
                        type_= 1,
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

            // The struct records where base_ sits and its own marshaled size before it is copied
            // to unmanaged memory for the SDK.
            screenLayerConfig.base_.offset_ = Marshal.OffsetOf(screenLayerConfig.GetType(), "base_").ToInt32();
            screenLayerConfig.base_.cb_size_ = (uint)Marshal.SizeOf(screenLayerConfig);
            // The unmanaged copy is freed on both the failure and success paths, once
            // NT_PB_AddLayerConfig has returned.
            var configPtr = Marshal.AllocHGlobal(Marshal.SizeOf(screenLayerConfig));
            Marshal.StructureToPtr(screenLayerConfig, configPtr, false);
            result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_AddLayerConfig(this.PusherHandle, RGBLayerIndex, configPtr, ScreenLayerIndex, 0, IntPtr.Zero)
                    : NT.NTSmartPublisherSDK_x86.NT_PB_AddLayerConfig(this.PusherHandle, RGBLayerIndex, configPtr, ScreenLayerIndex, 0, IntPtr.Zero);
            if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
            {
                Marshal.FreeHGlobal(configPtr);
                throw new InvalidOperationException("Set resolution failed.");
            }
            Marshal.FreeHGlobal(configPtr);
        }
    }
}
