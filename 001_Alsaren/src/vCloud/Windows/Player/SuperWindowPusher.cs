/*
 * Publishes the contents of one window, with optional desktop and/or microphone audio, through the
 * NT smart publisher SDK. The constructor opens a native pusher handle and, when a microphone is
 * involved, sets the input device, noise suppression and AGC. It then assigns default frame rate,
 * resolution and preview settings. The two overrides push frame rate and output size to that
 * handle, and SetResolution rebuilds the layer list as a single layer holding the window. Each
 * native call goes to the x64 or x86 binding according to process bitness, and any non-zero return
 * code becomes an InvalidOperationException.
 */
using System;
using System.Runtime.InteropServices;
using NT;
using Alsaren.vCloud.Push.Configuration;

namespace vCloud.Windows.Player
{
    public class SuperWindowPusher : SmartPublisher
    {
        /// <summary>
        /// Window handle that SetResolution places in the layer config; it is set once in the
        /// constructor.
        /// </summary>
        private IntPtr _windowAddress;

        public SuperWindowPusher(string pushUrl, IntPtr windowAddress, int audioDeviceId, AudioMode audioMode = AudioMode.NoInput) : base(pushUrl, audioMode)
        {
            this._windowAddress = windowAddress;
            var videoInputType = (uint)NTPublisherInputType.WindowInput;
            var audioInputType = (uint)NTPublisherInputType.DesktopInput;

            // Maps the audio mode to SDK input flags. OutSoundAndMicrophone ORs the desktop and
            // device flags so that both sources are captured.
            switch (audioMode)
            {
                case AudioMode.NoInput:
                    audioInputType = (uint)NTPublisherInputType.NoneInput;
                    break;
                case AudioMode.OutSound:
                    audioInputType = (uint)NTPublisherInputType.DesktopInput;
                    break;
                case AudioMode.MicroPhone:
                    audioInputType = (uint)NTPublisherInputType.DeviceInput;
                    break;
                case AudioMode.OutSoundAndMicrophone:
                    audioInputType = (uint)NTPublisherInputType.DesktopInput | (uint)NTPublisherInputType.DeviceInput;
                    break;
            }

            uint code = 0;
            // PusherHandle is filled in by NT_PB_Open and every later SDK call in this class uses
            // it, so a failure here ends construction.
            code = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_Open(ref this.PusherHandle, videoInputType, 
                audioInputType, 0, IntPtr.Zero) : NTSmartPublisherSDK_x86.NT_PB_Open(ref this.PusherHandle, videoInputType, 
                audioInputType, 0, IntPtr.Zero);
            if (code != (uint)NTPublisherReturnCode.NO_ERROR)
            {
                throw new InvalidOperationException("Open pusher failed.");
            }

            // Device id, noise suppression and AGC are applied only for the two modes that include
            // the microphone. audioDeviceId is ignored for NoInput and OutSound.
            if(audioMode != AudioMode.NoInput && audioMode != AudioMode.OutSound)
            {
                code = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_SetAuidoInputDeviceId(this.PusherHandle, (uint)audioDeviceId) : NTSmartPublisherSDK_x86.NT_PB_SetAuidoInputDeviceId(this.PusherHandle, (uint)audioDeviceId);
                if (code != (uint)NTPublisherReturnCode.NO_ERROR)
                {
                    throw new InvalidOperationException("Set audio device failed.");
                }

                code = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_SetNoiseSuppression(this.PusherHandle, 1) : NTSmartPublisherSDK_x86.NT_PB_SetNoiseSuppression(this.PusherHandle, 1);
                if (code != (uint)NTPublisherReturnCode.NO_ERROR)
                {
                    throw new InvalidOperationException("Set noise suppression failed.");
                }

                // IsAGC comes from the base class and is converted to the 1/0 flag the SDK
                // expects.
                var agc = this.IsAGC ? 1 : 0;
                code = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_SetAGC(this.PusherHandle, agc) : NTSmartPublisherSDK_x86.NT_PB_SetAGC(this.PusherHandle, agc);
                if (code != (uint)NTPublisherReturnCode.NO_ERROR)
                {
                    throw new InvalidOperationException("Set AGC failed.");
                }
            }

            // The defaults are assigned only after the handle has been opened and the audio set
            // up.
            this.FrameRate = FrameRateMode.Normal;
            this.Resolution = ResolutionMode.HD;
            this.EnablePreview = false;
        }

        /// <summary>
        /// Maps the mode to its FrameRateValue, with unknown modes treated as Normal, and then caps
        /// the result at 15. A mode whose value is above 15 is therefore sent as 15.
        /// </summary>
        protected override void SetFrameRate(FrameRateMode frameRate)
        {
            switch (frameRate)
            {
                case FrameRateMode.Slow:
                    this.OutputFrameRate = (int)FrameRateValue.Slow;
                    break;
                case FrameRateMode.Normal:
                    this.OutputFrameRate = (int)FrameRateValue.Normal;
                    break;
                case FrameRateMode.Fast:
                    this.OutputFrameRate = (int)FrameRateValue.Fast;
                    break;
                default:
                    this.OutputFrameRate = (int)FrameRateValue.Normal;
                    break;
            }

            if(this.OutputFrameRate > 15)
            {
                this.OutputFrameRate = 15;
            }

            var code = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_SetFrameRate(this.PusherHandle, (uint)this.OutputFrameRate) : NTSmartPublisherSDK_x86.NT_PB_SetFrameRate(this.PusherHandle, (uint)this.OutputFrameRate);
            if (code != (uint)NTPublisherReturnCode.NO_ERROR)
            {
                throw new InvalidOperationException("Set frame rate failed.");
            }
        }

        /// <summary>
        /// Scales the primary screen size down to a height cap chosen by the mode, keeping the
        /// screen's aspect ratio, and rounds odd sizes up to even. It then replaces all layers with
        /// one window layer covering that size.
        /// </summary>
        protected override void SetResolution(ResolutionMode resolution)
        {
            var maxHeight = 0;
            // HD and FHD both cap at 1080, and unknown modes cap at 720.
            switch (resolution)
            {
                case ResolutionMode.SD:
                    maxHeight = 480;
                    break;
                case ResolutionMode.ED:
                    maxHeight = 720;
                    break;
                case ResolutionMode.HD:
                    maxHeight = 1080;
                    break;
                case ResolutionMode.FHD:
                    maxHeight = 1080;
                    break;
                default:
                    maxHeight = 720;
                    break;
            }

            var ratio = System.Windows.SystemParameters.PrimaryScreenWidth / System.Windows.SystemParameters.PrimaryScreenHeight;
            this.OutputWidth = (int)System.Windows.SystemParameters.PrimaryScreenWidth;
            this.OutputHeight = (int)System.Windows.SystemParameters.PrimaryScreenHeight;

            // A screen at or below the cap keeps its own size. For 2560x1440 with HD, the height
            // becomes 1080 and the width becomes (int)(1080*1.777…) = 1920.
            if (System.Windows.SystemParameters.PrimaryScreenHeight > maxHeight)
            {
                this.OutputHeight = maxHeight;
                this.OutputWidth = (int)(maxHeight * ratio);
            }

            // The truncated width can be odd: 1366x768 with SD gives (int)(480*1.7786) = 853,
            // which is raised to 854.
            if (this.OutputWidth % 2 != 0)
            {
               this.OutputWidth++;
            }

            if (this.OutputHeight % 2 != 0)
            {
                this.OutputHeight++;
            }

            // Existing layers are cleared first so that repeated calls replace the window layer
            // instead of adding another one.
            var code = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_ClearLayersConfig(this.PusherHandle, 0, 0, IntPtr.Zero) : NTSmartPublisherSDK_x86.NT_PB_ClearLayersConfig(this.PusherHandle, 0, 0, IntPtr.Zero);
            if (code != (uint)NTPublisherReturnCode.NO_ERROR)
            {
                throw new InvalidOperationException("Clear all layers failed.");
            }

            // A single enabled layer at index 0 whose region starts at the origin and spans the
            // whole output. Its type value 6 matches the value passed to NT_PB_AddLayerConfig.
            var windowLayer = new NT_PB_WindowLayerConfig()
            {
                base_ = new NT_PB_LayerConfig
                {
                    type_ = 6,
                    index_ = 0,
                    enable_ = 1,
                    region_ = new NT_PB_LayerRegion
                    {
                        x_ = 0,
                        y_ = 0,
                        width_ = this.OutputWidth,
                        height_ = this.OutputHeight
                    }
                },
                window_ = this._windowAddress,
                reserve1_ = 0,
                reserve2_ = 0
            };

            // The offset of base_ inside the struct and the whole struct's size are both taken
            // from the managed layout and written into the base part before marshalling.
            windowLayer.base_.offset_ = Marshal.OffsetOf(windowLayer.GetType(), "base_").ToInt32();
            windowLayer.base_.cb_size_ = (uint)Marshal.SizeOf(windowLayer);

            // The struct is copied into unmanaged memory for the native call. The buffer is freed
            // on both the failure and the success path.
            var ptrWindowLayer = Marshal.AllocHGlobal(Marshal.SizeOf(windowLayer));
            Marshal.StructureToPtr(windowLayer, ptrWindowLayer, false);

            code = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_AddLayerConfig(this.PusherHandle, 0, ptrWindowLayer, 6, 0, IntPtr.Zero) 
                : NTSmartPublisherSDK_x86.NT_PB_AddLayerConfig(this.PusherHandle, 0, ptrWindowLayer, 6, 0, IntPtr.Zero);
            if (code != (uint)NTPublisherReturnCode.NO_ERROR)
            {
                Marshal.FreeHGlobal(ptrWindowLayer);
                throw new InvalidOperationException("Set resolution failed.");
            }

            Marshal.FreeHGlobal(ptrWindowLayer);
        }
    }
}
