/*
 * Records the screen or a chosen window to local files through the NT smart publisher native SDK,
 * calling the x64 or x86 entry point according to Environment.Is64BitProcess. Record opens the
 * native handle on demand through OpenPublisherHandle, applies capture, encoder and recorder-file
 * settings, and then starts the recorder. PauseRecord and StopRecord act on that same
 * PusherHandle. The _recording flag keeps Record and StopRecord from running twice. SetResolution
 * and SetFrameRate fill OutputWidth, OutputHeight and OutputFrameRate, and InitLayerConfig reads
 * the output size as it stands, so the size should be set before the layers are built.
 */
using NT;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Push.Configuration;

namespace vCloud.Windows.Player
{
    public class RecorderPusher : SmartPublisher
    {
        /// <summary>
        /// Set only after NT_PB_StartRecorder succeeds and cleared by StopRecord. If any step in
        /// Record throws, it stays false, so a later Record call runs the whole setup again.
        /// </summary>
        bool _recording = false;

        /// <summary>
        /// Output folder, size limit and file naming used by Record. When it is still null at
        /// Record time, Record fills it with defaults.
        /// </summary>
        public RecorderConfig RecorderConfig { get; set; }

        /// <summary>
        /// Native window handle to capture. IntPtr.Zero means no window, and Record then skips the
        /// window-specific setup.
        /// </summary>
        IntPtr WindowAddress { get; }

        /// <summary>
        /// Cast to uint when passed to the SDK. The initializer value of -1 would become
        /// 4294967295, but the constructor always overwrites it.
        /// </summary>
        int AudioDeviceId { get; } = -1;

        public RecorderPusher(string pushUrl, IntPtr windowAddress, int audioDeviceId, AudioMode audioMode = AudioMode.不传输) : base(pushUrl, audioMode)
        {
            WindowAddress = windowAddress;
            AudioDeviceId = audioDeviceId;
            // Preview is switched off because this instance only records to files.
            EnablePreview = false;
        }

        /// <summary>
        /// Builds the three layer structs that SetLayers sends. The type codes 3, 1 and 6 match the
        /// codes SetRGBLayer, SetScreenLayer and SetWindowLayer pass to NT_PB_AddLayerConfig. The
        /// indexes 0, 1 and 2 set their stacking order. Every region covers the full OutputWidth by
        /// OutputHeight.
        /// </summary>
        void InitLayerConfig()
        {
            // The RGBA layer is rebuilt only when its type is not yet 3, so once built it keeps
            // its first region size. The screen and window layers are rebuilt on every call.
            if (_rgbLayerConfig.base_.type_ != 3)
            {
                _rgbLayerConfig = new NT_PB_RGBARectangleLayerConfig();
                _rgbLayerConfig.base_.type_ = 3;
                _rgbLayerConfig.base_.index_ = 0;
                _rgbLayerConfig.base_.enable_ = 1;
                _rgbLayerConfig.base_.region_.x_ = 0;
                _rgbLayerConfig.base_.region_.y_ = 0;
                _rgbLayerConfig.base_.region_.width_ = OutputWidth;
                _rgbLayerConfig.base_.region_.height_ = OutputHeight;
                // offset_ is the byte offset of the embedded base_ header inside the marshalled
                // struct, and cb_size_ is the size of the whole struct. The native side appears to
                // use these two values to locate the header and the full record.
                _rgbLayerConfig.base_.offset_ = Marshal.OffsetOf(_rgbLayerConfig.GetType(), "base_").ToInt32();
                _rgbLayerConfig.base_.cb_size_ = ((uint)Marshal.SizeOf(_rgbLayerConfig));
                _rgbLayerConfig.red_ = 0;
                _rgbLayerConfig.green_ = 0;
                _rgbLayerConfig.blue_ = 0;
                _rgbLayerConfig.alpha_ = 0;
            }

            _screenLayerConfig = new NT_PB_ScreenLayerConfig();
            _screenLayerConfig.base_.type_ = 1;
            _screenLayerConfig.base_.index_ = 1;
            _screenLayerConfig.base_.enable_ = 1;
            _screenLayerConfig.base_.region_.x_ = 0;
            _screenLayerConfig.base_.region_.y_ = 0;
            _screenLayerConfig.base_.region_.width_ = OutputWidth;
            _screenLayerConfig.base_.region_.height_ = OutputHeight;
            _screenLayerConfig.base_.offset_ = Marshal.OffsetOf(_screenLayerConfig.GetType(), "base_").ToInt32();
            _screenLayerConfig.base_.cb_size_ = ((uint)Marshal.SizeOf(_screenLayerConfig));

            _windowLayerConfig = new NT_PB_WindowLayerConfig();
            _windowLayerConfig.base_.type_ = 6;
            _windowLayerConfig.base_.index_ = 2;
            _windowLayerConfig.base_.enable_ = 1;
            _windowLayerConfig.base_.region_.x_ = 0;
            _windowLayerConfig.base_.region_.y_ = 0;
            _windowLayerConfig.base_.region_.width_ = OutputWidth;
            _windowLayerConfig.base_.region_.height_ = OutputHeight;
            // Binds this layer to the window handle given to the constructor.
            _windowLayerConfig.window_ = WindowAddress;
            _windowLayerConfig.reserve1_ = 0;
            _windowLayerConfig.reserve2_ = 0;
            _windowLayerConfig.base_.offset_ = Marshal.OffsetOf(_windowLayerConfig.GetType(), "base_").ToInt32();
            _windowLayerConfig.base_.cb_size_ = ((uint)Marshal.SizeOf(_windowLayerConfig));
        }

        /// <summary>
        /// Clears every existing layer and then adds RGB, screen and window in that order. A failed
        /// clear throws before any layer is added. A failure in one Set*Layer call throws and
        /// leaves the later layers unadded.
        /// </summary>
        void SetLayers()
        {
            uint ret = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_ClearLayersConfig(PusherHandle, 0, 0, IntPtr.Zero) :
                NTSmartPublisherSDK_x86.NT_PB_ClearLayersConfig(PusherHandle, 0, 0, IntPtr.Zero);
            if (ret != 0)
            {
                throw new InvalidOperationException("Clear all layers failed.");
            }
            SetRGBLayer();
            SetScreenLayer();
            SetWindowLayer();
        }

        void SetRGBLayer()
        {
            // Copies the managed struct into unmanaged memory so that a pointer can be passed to
            // the SDK. The buffer is freed on both the failure path and the success path.
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(_rgbLayerConfig));
            Marshal.StructureToPtr(_rgbLayerConfig, ptr, false);
            uint ret = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_AddLayerConfig(PusherHandle, 0, ptr, 3, 0, IntPtr.Zero) :
                NTSmartPublisherSDK_x86.NT_PB_AddLayerConfig(PusherHandle, 0, ptr, 3, 0, IntPtr.Zero);
            if (ret != 0)
            {
                Marshal.FreeHGlobal(ptr);
                throw new InvalidOperationException("SetRGBLayer failed.");
            }
            Marshal.FreeHGlobal(ptr);
        }

        void SetScreenLayer()
        {
            // Same marshal, add and free pattern as SetRGBLayer, using layer type 1.
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(_screenLayerConfig));
            Marshal.StructureToPtr(_screenLayerConfig, ptr, false);
            uint ret = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_AddLayerConfig(PusherHandle, 0, ptr, 1, 0, IntPtr.Zero) :
                NTSmartPublisherSDK_x86.NT_PB_AddLayerConfig(PusherHandle, 0, ptr, 1, 0, IntPtr.Zero);
            if (ret != 0)
            {
                Marshal.FreeHGlobal(ptr);
                throw new InvalidOperationException("SetScreenLayer failed.");
            }
            Marshal.FreeHGlobal(ptr);
        }

        void SetWindowLayer()
        {
            // Same marshal, add and free pattern, using layer type 6 for the window layer.
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(_windowLayerConfig));
            Marshal.StructureToPtr(_windowLayerConfig, ptr, false);
            uint ret = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_AddLayerConfig(PusherHandle, 0, ptr, 6, 0, IntPtr.Zero) :
                NTSmartPublisherSDK_x86.NT_PB_AddLayerConfig(PusherHandle, 0, ptr, 6, 0, IntPtr.Zero);
            if (ret != 0)
            {
                Marshal.FreeHGlobal(ptr);
                throw new InvalidOperationException("SetScreenLayer failed.");
            }
            Marshal.FreeHGlobal(ptr);
        }

        /// <summary>
        /// Only stores the settings. Nothing reaches the SDK until Record runs.
        /// </summary>
        public override void SetRecordParameter(string recordingDirectory, int maxFileSize, string filePrefix, bool attachDateTime)
        {
            RecorderConfig = new RecorderConfig(recordingDirectory, maxFileSize, filePrefix, attachDateTime);
        }

        protected override void SetFrameRate(FrameRateMode frameRate)
        {
            // Maps the mode to frames per second. Unknown values fall back to 15.
            switch (frameRate)
            {
                case FrameRateMode.低:
                    OutputFrameRate = 10;
                    break;
                case FrameRateMode.中:
                    OutputFrameRate = 15;
                    break;
                case FrameRateMode.高:
                    OutputFrameRate = 25;
                    break;
                default:
                    OutputFrameRate = 15;
                    break;
            }

            // Caps the rate at 15. Tracing 高: 25 is capped to 15, so the rate actually sent is
            // either 10 or 15.
            if (OutputFrameRate > 15)
            {
                OutputFrameRate = 15;
            }

            uint ret = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_SetFrameRate(PusherHandle, (uint)OutputFrameRate) :
                NTSmartPublisherSDK_x86.NT_PB_SetFrameRate(PusherHandle, (uint)OutputFrameRate);
            if (ret != 0)
            {
                throw new InvalidOperationException("Set frame rate failed.");
            }
        }

        /// <summary>
        /// Picks a target height of 480, 720 or 1080, then scales the primary screen down to that
        /// height while keeping its aspect ratio. A screen no taller than the target keeps its own
        /// size. Nothing is sent to the SDK here.
        /// </summary>
        protected override void SetResolution(ResolutionMode resolution)
        {
            int resolutionMode;
            switch (resolution)
            {
                case ResolutionMode.清晰:
                    resolutionMode = 480;
                    break;
                case ResolutionMode.超清:
                    resolutionMode = 720;
                    break;
                case ResolutionMode.蓝光:
                    resolutionMode = 1080;
                    break;
                default:
                    resolutionMode = 720;
                    break;
            }

            double ratio = SystemParameters.PrimaryScreenWidth / SystemParameters.PrimaryScreenHeight;
            OutputWidth = (int)SystemParameters.PrimaryScreenWidth;
            OutputHeight = (int)SystemParameters.PrimaryScreenHeight;
            // Example: a 1920x1080 screen with target 720 has ratio 1.777…, giving height 720 and
            // width (int)(720 × 1.777…) = 1280.
            if (SystemParameters.PrimaryScreenHeight > resolutionMode)
            {
                OutputHeight = resolutionMode;
                OutputWidth = (int)(resolutionMode * ratio);
            }

            // Width and height are rounded up to even numbers. Example: 1366x768 with target 480
            // gives width (int)853.75 = 853, which becomes 854.
            if(OutputWidth % 2 != 0)
            {
                OutputWidth++;
            }

            if(OutputHeight % 2 != 0)
            {
                OutputHeight++;
            }
        }

        /// <summary>
        /// Does nothing while a recording is running. If the native handle cannot be opened, it
        /// returns without an exception; the only sign of that failure is the log entry written by
        /// OpenPublisherHandle.
        /// </summary>
        public override void Record()
        {
            if(!_recording)
            {
                if (PusherHandle == IntPtr.Zero)
                {
                    if (!OpenPublisherHandle())
                    {
                        return;
                    }
                }

                // When a window handle is given, it selects that window as the capture target,
                // sets 15 fps directly and clears any layer composition. The return codes of these
                // calls are not checked.
                if (IntPtr.Zero != WindowAddress)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        NTSmartPublisherSDK_x86.NT_PB_SetCaptureWindow(PusherHandle, WindowAddress);
                    }
                    else
                    {
                        NTSmartPublisherSDK_x64.NT_PB_SetCaptureWindow(PusherHandle, WindowAddress);
                    }

                    if (!Environment.Is64BitProcess)
                    {
                        NTSmartPublisherSDK_x86.NT_PB_SetFrameRate(PusherHandle, 15);
                    }
                    else
                    {
                        NTSmartPublisherSDK_x64.NT_PB_SetFrameRate(PusherHandle, 15);
                    }

                    if (!Environment.Is64BitProcess)
                    {
                        NTSmartPublisherSDK_x86.NT_PB_ClearLayersConfig(PusherHandle, 0, 0, IntPtr.Zero);
                    }
                    else
                    {
                        NTSmartPublisherSDK_x64.NT_PB_ClearLayersConfig(PusherHandle, 0, 0, IntPtr.Zero);
                    }
                }

                // Sets the capture way, encoder, quality, maximum bit rate and key-frame interval.
                // Each result is assigned to ret and then overwritten by the next call without
                // being tested.
                uint ret = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_SetCaptureWindowWay(PusherHandle, 2) :
                NTSmartPublisherSDK_x86.NT_PB_SetCaptureWindowWay(PusherHandle, 2);
                ret = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_SetVideoEncoder(PusherHandle, 0, 1, 1, 0) :
                NTSmartPublisherSDK_x86.NT_PB_SetVideoEncoder(PusherHandle, 0, 1, 1, 0);
                ret = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_SetVideoQualityV2(PusherHandle, 25) :
                NTSmartPublisherSDK_x86.NT_PB_SetVideoQualityV2(PusherHandle, 25);
                ret = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_SetVideoMaxBitRate(PusherHandle, 2000) :
                NTSmartPublisherSDK_x86.NT_PB_SetVideoMaxBitRate(PusherHandle, 2000);
                ret = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_SetVideoKeyFrameInterval(PusherHandle, 16) :
                NTSmartPublisherSDK_x86.NT_PB_SetVideoKeyFrameInterval(PusherHandle, 16);

                // Assigns the base-class frame-rate and resolution properties after the SDK
                // settings above.
                FrameRate = FrameRateMode.中;
                Resolution = ResolutionMode.蓝光;

                // Default destination is a Recording folder under the application base directory,
                // created when it is missing. The default uses the maximum size limit, an empty
                // prefix and date-time suffixes.
                if (RecorderConfig == null)
                {
                    string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Recording");
                    if (!System.IO.Directory.Exists(path))
                    {
                        System.IO.Directory.CreateDirectory(path);
                    }

                    RecorderConfig = new RecorderConfig(path, RecorderConfig.MaxLimitFileSize, String.Empty, true);
                }

                // From here on, each recorder call throws when the SDK returns nonzero. _recording
                // then stays false, but the handle remains open.
                ret = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_SetRecorderDirectory(PusherHandle, RecorderConfig.RecordingDirectory, IntPtr.Zero) :
                    NTSmartPublisherSDK_x86.NT_PB_SetRecorderDirectory(PusherHandle, RecorderConfig.RecordingDirectory, IntPtr.Zero);
                if (ret != 0)
                {
                    throw new InvalidOperationException("Set recording directory failed.");
                }

                ret = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_SetRecorderFileMaxSize(PusherHandle, (uint)RecorderConfig.MaxFileSize) :
                    NTSmartPublisherSDK_x86.NT_PB_SetRecorderFileMaxSize(PusherHandle, (uint)RecorderConfig.MaxFileSize);
                if (ret != 0)
                {
                    throw new InvalidOperationException("Set recording file max size failed.");
                }

                // A single AttachDateTime flag turns on both the date suffix and the time suffix.
                var ruler = new NT_PB_RecorderFileNameRuler
                {
                    type_ = 0,
                    file_name_prefix_ = RecorderConfig.FilePrefix,
                    append_date_ = RecorderConfig.AttachDateTime ? 1 : 0,
                    append_time_ = RecorderConfig.AttachDateTime ? 1 : 0,
                };

                ret = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_SetRecorderFileNameRuler(PusherHandle, ref ruler) :
                    NTSmartPublisherSDK_x86.NT_PB_SetRecorderFileNameRuler(PusherHandle, ref ruler);
                if (ret != 0)
                {
                    throw new InvalidOperationException("Set recorder file name ruler failed.");
                }

                ret = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_StartRecorder(PusherHandle, IntPtr.Zero) :
                    NTSmartPublisherSDK_x86.NT_PB_StartRecorder(PusherHandle, IntPtr.Zero);
                if (ret != 0)
                {
                    throw new InvalidOperationException("Start recorder failed.");
                }

                // Reached only when every checked step has succeeded.
                _recording = true;
            }
        }

        /// <summary>
        /// Sends the pause or resume request without checking _recording or the handle. A failure
        /// is only logged, not thrown.
        /// </summary>
        public override void PauseRecord(bool isPause)
        {
            uint ret = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_PauseRecorder(PusherHandle, isPause ? 1 : 0) :
                    NTSmartPublisherSDK_x86.NT_PB_PauseRecorder(PusherHandle, isPause ? 1 : 0);
            if (ret != 0)
            {
                Logger.WriteLineError($"RecorderPusher PauseRecord isPause:{isPause}");
            }
        }

        /// <summary>
        /// Returns true at once if the handle is already open. Otherwise NT_PB_Open writes the new
        /// handle into PusherHandle through ref. An open failure is logged and returns false, while
        /// an audio setup failure throws.
        /// </summary>
        bool OpenPublisherHandle()
        {
            if (PusherHandle != IntPtr.Zero)
            {
                return true;
            }

            // Video source 5 and the value 3 passed next are opaque SDK selector codes and are
            // passed unchanged.
            uint video_source = 5;
            uint ret = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_Open(ref PusherHandle, video_source, 3, 0, IntPtr.Zero) :
                NTSmartPublisherSDK_x86.NT_PB_Open(ref PusherHandle, video_source, 3, 0, IntPtr.Zero);
            if (ret != 0)
            {
                Logger.WriteLineInfo("Call open failed!");
                return false;
            }

            // Audio input, noise suppression and AGC are configured only when the audio mode is
            // neither 不传输 nor 不采集. In those two modes the device id is never sent.
            if(AudioMode != AudioMode.不传输 && AudioMode != AudioMode.不采集)
            {
                ret = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_SetAuidoInputDeviceId(PusherHandle, (uint)AudioDeviceId) :
                NTSmartPublisherSDK_x86.NT_PB_SetAuidoInputDeviceId(PusherHandle, (uint)AudioDeviceId);
                if (ret != 0)
                {
                    throw new InvalidOperationException("Set audio device failed.");
                }

                ret = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_SetNoiseSuppression(PusherHandle, 1) :
                NTSmartPublisherSDK_x86.NT_PB_SetNoiseSuppression(PusherHandle, 1);
                if (ret != 0)
                {
                    throw new InvalidOperationException("Set noise suppression failed.");
                }

                // AGC follows the base IsAGC flag, passed as 1 or 0.
                int agc = IsAGC ? 1 : 0;
                ret = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_SetAGC(PusherHandle, agc) :
                NTSmartPublisherSDK_x86.NT_PB_SetAGC(PusherHandle, agc);
                if (ret != 0)
                {
                    throw new InvalidOperationException("Set AGC failed.");
                }
            }

            return true;
        }

        /// <summary>
        /// Acts only while recording. A failed native stop is logged, yet the success message is
        /// still written and _recording is cleared, so the next Record call starts again from
        /// scratch.
        /// </summary>
        public override void StopRecord()
        {
            if(_recording)
            {
                uint ret = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_StopRecorder(PusherHandle) :
                    NTSmartPublisherSDK_x86.NT_PB_StopRecorder(PusherHandle);
                if (ret != 0)
                {
                    Logger.WriteLineInfo("SmartPulisher Stop recorder failed.");
                }

                Logger.WriteLineInfo("SmartPlayer Recorder Stop Successfully!!");
                _recording = false;
            }
        }
    }
}
