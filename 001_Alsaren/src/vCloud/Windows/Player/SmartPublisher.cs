/*
 * Wraps a native publishing SDK behind ILivePusher. The base constructor initializes the SDK, and
 * a derived constructor opens PusherHandle and applies resolution and frame rate through the
 * abstract setters. Start registers the event callback, derives bitrates from the output size,
 * applies encoder settings and the URL, then starts publishing and sets IsPushing. While IsPushing
 * is true, changes to Resolution, FrameRate and EnablePreview are refused. Native events become
 * StatusChanged, and preview frames are copied into a reused buffer and raised as
 * PreviewImageReceived. Dispose and the finalizer share ReleaseResources, which closes the handle
 * once under a lock.
 */
using FontStyle = System.Windows.FontStyle;

namespace vCloud.Windows.Player
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows;
    using System.Windows.Documents;
    using Alsaren.IUS.Common.Log;
    using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
    using Alsaren.vCloud.Push.Configuration;

    /// <summary>
    /// Smart publish start and stop.
    /// </summary>
    public abstract class SmartPublisher : ILivePusher
    {
        /// <summary>
        /// Native pusher handle. It stays zero until a derived constructor fills it by ref through
        /// NT_PB_Open, and Close sets it back to zero; Close and the preview code do nothing native
        /// while it is zero.
        /// </summary>
        protected IntPtr PusherHandle;
        /// <summary>
        /// The delegate is held in a field so that it stays reachable while native code keeps its
        /// function pointer. It is created on the first preview change for each handle and is
        /// cleared by Close.
        /// </summary>
        private NT.NT_PB_SDKVideoPreviewImageCallBack _previewCallback;
        /// <summary>
        /// Readonly and created once in the constructor, so the delegate given to the SDK in Start
        /// lives as long as this object.
        /// </summary>
        private readonly NT.NT_PB_SDKEventCallBack _eventCallBack;
        private FrameRateMode _frameRate;
        private ResolutionMode _resolution;
        private bool _disposed;
        private bool _enablePreview;
        /// <summary>
        /// OutputWidth, OutputHeight and OutputFrameRate are written by the derived SetResolution
        /// and SetFrameRate, and Start reads them to pick bitrates.
        /// </summary>
        protected int OutputWidth;
        protected int OutputHeight;
        protected int OutputFrameRate;
        private bool _isMute;
        /// <summary>
        /// These flags mirror whether the screen and window layers are enabled, and their setters
        /// also copy the flag into the matching layer config's base_.enable_.
        /// </summary>
        protected bool _enableScreen;
        protected bool _enableWindow;
        /// <summary>
        /// In every layer call shown, RGBLayerIndex is passed as the first index argument and the
        /// second index selects the screen or window layer.
        /// </summary>
        protected const int RGBLayerIndex = 0;
        protected const int ScreenLayerIndex = 1;
        protected const int WindowLayerIndex = 2;
        protected NT.NT_PB_RGBARectangleLayerConfig _rgbLayerConfig;
        /// <summary>
        /// The EnableScreen and EnableWindow setters keep base_.enable_ of these configs in step
        /// with their flags. SuperScreenPusher.SetResolution builds its own local screen config and
        /// does not use this field.
        /// </summary>
        protected NT.NT_PB_ScreenLayerConfig _screenLayerConfig;
        protected NT.NT_PB_WindowLayerConfig _windowLayerConfig;

        /// <summary>
        /// Initialize a instance from <see cref="SmartPublisher"/>.
        /// </summary>
        protected SmartPublisher(string pushUrl, AudioMode audioMode)
        {
            // The delegate is bound before anything else. If the constructor throws after this,
            // the finalizer still runs later, but Close does nothing because PusherHandle is still
            // zero.
            _eventCallBack = EventCallback;
            // Every native call in this class picks the x64 or x86 binding by
            // Environment.Is64BitProcess. Any result other than NT_ERR_SUCCESS throws, so no
            // instance is built when initialization fails.
            var result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_Init(0, IntPtr.Zero) : NT.NTSmartPublisherSDK_x86.NT_PB_Init(0, IntPtr.Zero);
            if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
            {
                throw new InvalidOperationException("Initialize SDK failed.");
            }

            // The base constructor runs before the derived constructor body, so the handle is zero
            // until that body opens the pusher.
            PusherHandle = IntPtr.Zero;
            PushUrl = pushUrl;
            this.AudioMode = audioMode;
        }

        /// <summary>
        /// Trigger by <see cref="SmartPublisher"/>.
        /// </summary>
        ~SmartPublisher()
        {
            // The finalizer goes through the same guarded release as Dispose, so Close can run on
            // the finalizer thread; an exception it throws is logged there, since escaping the
            // finalizer thread would end the process.
            try
            {
                ReleaseResources();
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"SmartPublisher finalize error {ex}");
            }
        }

        /// <summary>
        /// Raised when received image frame from NT Pusher.
        /// </summary>
        public event EventHandler<VideoFrameData> PreviewImageReceived;

        /// <summary>
        /// Raised when player status changed.
        /// </summary>
        public event EventHandler<LiveStatusData> StatusChanged;

        /// <summary>
        /// Gets push url.
        /// </summary>
        public string PushUrl { get; }

        /// <summary>
        /// Gets a value indicating whether pushing is in progress.
        /// </summary>
        public bool IsPushing { get; protected set; }

        /// <summary>
        /// Gets or sets a value indicating whether need echo cancellation.
        /// </summary>
        public bool EchoCancellation { get; set; }

        /// <summary>
        /// Gets audio mode.
        /// </summary>
        public AudioMode AudioMode { get; protected set; }

        /// <summary>
        /// Gets or sets a value indicating whether AGC is active.
        /// </summary>
        public bool IsAGC { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether enable mute.
        /// </summary>
        public bool IsMute
        {
            get { return _isMute; }
            set
            {
                // The native call runs only on a real change, and true is sent as 1. The field is
                // written before SetMute runs, so if SetMute throws, IsMute already reports the
                // new value.
                if (_isMute != value)
                {
                    _isMute = value;
                    var status = _isMute ? 1 : 0;
                    this.SetMute(status);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether enable frame image callback.
        /// </summary>
        public bool EnablePreview
        {
            get { return _enablePreview; }
            set
            {
                if (_enablePreview != value)
                {
                    // As in EnableScreen, the flag changes only once the change is made, so while
                    // pushing it keeps its value.
                    SetEnablePreviewState(value);
                    _enablePreview = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether enable screen.
        /// </summary>
        public bool EnableScreen
        {
            get { return _enableScreen; }
            set
            {
                if (_enableScreen != value)
                {
                    // The call passes 1 or 0 for the new value. A failure throws before the flag
                    // or the stored config changes. There is no CheckIsPushing here, so screen and
                    // window layers can be toggled while pushing.
                    var result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_EnableLayer(this.PusherHandle, RGBLayerIndex, ScreenLayerIndex, value ? 1 : 0)
                            : NT.NTSmartPublisherSDK_x86.NT_PB_EnableLayer(this.PusherHandle, RGBLayerIndex, ScreenLayerIndex, value ? 1 : 0);
                    if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
                    {
                        throw new InvalidOperationException(string.Format("EnableScreen failed.value:{0}", value));
                    }
                    _enableScreen = value;
                    _screenLayerConfig.base_.enable_ = this._enableScreen ? 1 : 0;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether enable window.
        /// </summary>
        public bool EnableWindow
        {
            get { return _enableWindow; }
            set
            {
                if (_enableWindow != value)
                {
                    // Same sequence as EnableScreen, but it passes WindowLayerIndex and updates
                    // _windowLayerConfig.
                    var result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_EnableLayer(this.PusherHandle, RGBLayerIndex, WindowLayerIndex, value ? 1 : 0)
                            : NT.NTSmartPublisherSDK_x86.NT_PB_EnableLayer(this.PusherHandle, RGBLayerIndex, WindowLayerIndex, value ? 1 : 0);
                    if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
                    {
                        throw new InvalidOperationException(string.Format("EnableTerminal failed.value:{0}", value));
                    }
                    _enableWindow = value;
                    _windowLayerConfig.base_.enable_ = this._enableWindow ? 1 : 0;
                }
            }
        }
        /// <summary>
        /// Throws while pushing. Otherwise it registers the preview callback once per handle and
        /// then starts or stops the preview. With a zero handle no native call is made, so the flag
        /// simply changes.
        /// </summary>
        protected virtual void SetEnablePreviewState(bool enablePreview)
        {
            this.CheckIsPushing();
            // _previewCallback is null both at first use and after Close, so each newly opened
            // handle gets the callback registered again before a preview starts.
            if (this._previewCallback == null && this.PusherHandle != IntPtr.Zero)
            {
                this._previewCallback = this.PriviewCallback;
                var result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_SetVideoPreviewImageCallBack(this.PusherHandle, 1, IntPtr.Zero, _previewCallback)
                        : NT.NTSmartPublisherSDK_x86.NT_PB_SetVideoPreviewImageCallBack(this.PusherHandle, 1, IntPtr.Zero, _previewCallback);
                if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
                {
                    throw new InvalidOperationException("Register preview callback failed.");
                }
            }
            if (enablePreview)
            {
                if (this.PusherHandle != IntPtr.Zero)
                {
                    // A failed start is only logged, so EnablePreview still becomes true. A failed
                    // stop throws, so the flag stays true.
                    var result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_StartPreview(this.PusherHandle, 0, IntPtr.Zero) : NT.NTSmartPublisherSDK_x86.NT_PB_StartPreview(this.PusherHandle, 0, IntPtr.Zero);
                    if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
                    {
                        Logger.WriteLineInfo("Start preview failed.");
                    }
                }
            }
            else
            {
                if (this.PusherHandle != IntPtr.Zero)
                {
                    var result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_StopPreview(PusherHandle) : NT.NTSmartPublisherSDK_x86.NT_PB_StopPreview(PusherHandle);
                    if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
                    {
                        throw new InvalidOperationException("Stop preview failed.");
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets pushing resolution.
        /// </summary>
        public ResolutionMode Resolution
        {
            get { return _resolution; }
            set
            {
                // The pushing check comes before the equality test, so while pushing even
                // assigning the current value throws. The field is set before SetResolution, so if
                // the override throws, the property already holds the new mode.
                CheckIsPushing();
                if (_resolution != value)
                {
                    _resolution = value;
                    SetResolution(_resolution);
                }
            }
        }

        /// <summary>
        /// Gets or sets pushing frame rate mode.
        /// </summary>
        public FrameRateMode FrameRate
        {
            get { return _frameRate; }
            set
            {
                // Same order as Resolution: it throws while pushing, and the override runs only
                // when the mode actually changes.
                CheckIsPushing();
                if (_frameRate != value)
                {
                    _frameRate = value;
                    SetFrameRate(_frameRate);
                }
            }
        }

        /// <summary>
        /// The setters call these overrides only on a change of value. Each override is expected to
        /// set the Output fields that Start reads.
        /// </summary>
        protected abstract void SetFrameRate(FrameRateMode frameRate);

        protected abstract void SetResolution(ResolutionMode resolution);

        /// <summary>
        /// Starts empty and is resized only when a frame's byte size changes. The same array
        /// instance goes out with every frame event.
        /// </summary>
        private byte[] _previewBuffer = new byte[0];

        /// <summary>
        /// The value is passed to the SDK as given (1 for mute, 0 for unmute from IsMute), and any
        /// failure throws.
        /// </summary>
        protected void SetMute(int value)
        {
            var result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_SetMute(this.PusherHandle, value) : NT.NTSmartPublisherSDK_x86.NT_PB_SetMute(this.PusherHandle, value);
            if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
            {
                throw new InvalidOperationException("Start mic mute failed.");
            }

        }

        private void CheckIsPushing()
        {
            if (IsPushing)
            {
                throw new InvalidOperationException("Can not update property when it is pushing.");
            }
        }

        /// <summary>
        /// Only the pixel count width*height decides the result. It is checked against ascending
        /// thresholds, and the first one it does not exceed wins. Example: 1280x720 = 921600 falls
        /// in the 1280*720 bucket and gives 960; 1366x768 = 1049088 gives 970; anything above
        /// 1920*1080 gives 1200. A zero size falls in the first bucket and gives 200.
        /// </summary>
        private int CalcBitRate(int frameRate, int width, int height)
        {
            int bitRate;
            int size = width * height;

            if (size <= 400 * 240)
            {
                bitRate = 200;
            }
            else if (size <= 480 * 240)
            {
                bitRate = 220;
            }
            else if (size <= 640 * 480)
            {
                bitRate = 350;
            }
            else if (size <= 800 * 600)
            {
                bitRate = 400;
            }
            else if (size <= 1050 * 600)
            {
                bitRate = 500;
            }
            else if (size <= 1280 * 720)
            {
                bitRate = 960;
            }
            else if (size <= 1366 * 768)
            {
                bitRate = 970;
            }
            else if (size <= 1600 * 900)
            {
                bitRate = 980;
            }
            else if (size <= 1680 * 1000)
            {
                bitRate = 990;
            }
            else if (size <= 1920 * 1080)
            {
                bitRate = 1000;
            }
            else
            {
                bitRate = 1200;
            }

            return bitRate;
        }

        /// <summary>
        /// Uses the same pixel-count thresholds as CalcBitRate, with higher values. Example:
        /// 1280x720 gives 1600, 1920x1080 gives 1800, and anything larger gives 2000. The result is
        /// passed to NT_PB_SetVideoMaxBitRate unchanged.
        /// </summary>
        private int CalcMaxKBitRate(int frameRate, int width, int height)
        {
            int maxBitRate;
            int size = width * height;

            if (size <= 400 * 240)
            {
                maxBitRate = 400;
            }
            else if (size <= 480 * 240)
            {
                maxBitRate = 500;
            }
            else if (size <= 640 * 480)
            {
                maxBitRate = 800;
            }
            else if (size <= 800 * 600)
            {
                maxBitRate = 900;
            }
            else if (size <= 1050 * 600)
            {
                maxBitRate = 1300;
            }
            else if (size <= 1280 * 720)
            {
                maxBitRate = 1600;
            }
            else if (size <= 1366 * 768)
            {
                maxBitRate = 1650;
            }
            else if (size <= 1600 * 900)
            {
                maxBitRate = 1700;
            }
            else if (size <= 1680 * 1000)
            {
                maxBitRate = 1750;
            }
            else if (size <= 1920 * 1080)
            {
                maxBitRate = 1800;
            }
            else
            {
                maxBitRate = 2000;
            }
            return maxBitRate;
        }

        /// <summary>
        /// Start pushing.
        /// </summary>
        public void Start()
        {
            // The event callback is registered on every Start, before any other setting, so status
            // events for this push reach EventCallback.
            var result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_SetEventCallBack(PusherHandle, IntPtr.Zero, _eventCallBack) : NT.NTSmartPublisherSDK_x86.NT_PB_SetEventCallBack(PusherHandle, IntPtr.Zero, _eventCallBack);
            if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
            {
                throw new InvalidOperationException("Register event callback failed.");
            }


            // Caps the stored rate at 15. This value is not sent to the SDK again here, and the
            // bitrate helpers use only width and height.
            if (OutputFrameRate > 15)
            {
                OutputFrameRate = 15;
            }
            // Example: with a 1280x720 output from SetResolution, bitRate is 960 and maxBitRate is
            // 1600.
            var bitRate = CalcBitRate(OutputFrameRate, OutputWidth, OutputHeight);
            var maxBitRate = CalcMaxKBitRate(OutputFrameRate, OutputWidth, OutputHeight);
            result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_SetVideoBitRate(PusherHandle, bitRate) : NT.NTSmartPublisherSDK_x86.NT_PB_SetVideoBitRate(PusherHandle, bitRate);
            if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
            {
                throw new InvalidOperationException("Set bitrate failed.");
            }

            result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_SetVideoMaxBitRate(PusherHandle, maxBitRate) : NT.NTSmartPublisherSDK_x86.NT_PB_SetVideoMaxBitRate(PusherHandle, maxBitRate);
            if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
            {
                throw new InvalidOperationException("Set max bitrate failed.");
            }

            // When EchoCancellation is true, echo cancellation is enabled with arguments (1, 0)
            // and VAD with 1. Either failure throws before publishing starts.
            if (EchoCancellation)
            {
                result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_SetEchoCancellation(PusherHandle, 1, 0) : NT.NTSmartPublisherSDK_x86.NT_PB_SetEchoCancellation(PusherHandle, 1, 0);
                if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
                {
                    throw new InvalidOperationException("Set echo cancellation failed.");
                }

                result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_SetVAD(PusherHandle, 1) : NT.NTSmartPublisherSDK_x86.NT_PB_SetVAD(PusherHandle, 1);
                if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
                {
                    throw new InvalidOperationException("Set VAD failed.");
                }
            }

            // This call runs whether or not EchoCancellation is set, so echo cancellation is
            // requested with the same arguments even when the flag is false.
            result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_SetEchoCancellation(PusherHandle, 1, 0) : NT.NTSmartPublisherSDK_x86.NT_PB_SetEchoCancellation(PusherHandle, 1, 0);
            if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
            {
                throw new InvalidOperationException("Set echo cancellation failed.");
            }

            // The key frame interval of 10 and the encoder speed of 3 are fixed values passed to
            // the SDK as they are.
            result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_SetVideoKeyFrameInterval(PusherHandle, 10) : NT.NTSmartPublisherSDK_x86.NT_PB_SetVideoKeyFrameInterval(PusherHandle, 10);
            if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
            {
                throw new InvalidOperationException("Set key frame interval failed.");
            }

            result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_SetVideoEncoderSpeed(PusherHandle, 3) : NT.NTSmartPublisherSDK_x86.NT_PB_SetVideoEncoderSpeed(PusherHandle, 3);
            if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
            {
                throw new InvalidOperationException("Set video encoder speed rate failed.");
            }

            // The URL is set last, just before the publisher starts. If a step fails here or
            // earlier, the method throws with IsPushing still false, while the settings already
            // applied stay on the handle.
            result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_SetURL(PusherHandle, PushUrl, IntPtr.Zero) : NT.NTSmartPublisherSDK_x86.NT_PB_SetURL(PusherHandle, PushUrl, IntPtr.Zero);
            if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
            {
                throw new InvalidOperationException("Set push url failed.");
            }

            result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_StartPublisher(PusherHandle, IntPtr.Zero) : NT.NTSmartPublisherSDK_x86.NT_PB_StartPublisher(PusherHandle, IntPtr.Zero);
            if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
            {
                throw new InvalidOperationException("Start push failed.");
            }

            Logger.WriteLineInfo("Start Pusher Finished");

            // Set only after NT_PB_StartPublisher succeeds. This flag makes the property setters
            // refuse changes and makes Close stop the publisher.
            this.IsPushing = true;
        }

        public void AddImageData(object buffer, int width, int height, int bytesPerRow)
        {
        }

        /// <summary>
        /// Stop pushing.
        /// </summary>
        protected void Close()
        {
            // Does nothing when the handle is zero, so repeated calls, and the finalizer after a
            // failed constructor, make no native calls.
            if (this.PusherHandle != IntPtr.Zero)
            {
                var result = 0u;
                if (IsPushing)
                {
                    // If stopping fails, Close throws before it clears IsPushing or closes the
                    // handle, so both stay as they were.
                    result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_StopPublisher(this.PusherHandle) : NT.NTSmartPublisherSDK_x86.NT_PB_StopPublisher(this.PusherHandle);
                    if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
                    {
                        throw new InvalidOperationException("Stop pusher failed.");
                    }
                }
                // IsPushing must be cleared first, because the EnablePreview setter calls
                // CheckIsPushing and would throw. The setter acts only if the preview is currently
                // on.
                this.IsPushing = false;
                EnablePreview = false;
                // If closing fails, Close throws with the handle still set and the callback field
                // still held.
                result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_Close(this.PusherHandle) : NT.NTSmartPublisherSDK_x86.NT_PB_Close(this.PusherHandle);
                if (result != NT.NTSmartSDK.NT_ERR_SUCCESS)
                {
                    throw new InvalidOperationException("Close pusher failed.");
                }
                // Clearing the callback makes a later handle register it again, and a zero handle
                // makes later Close calls do nothing.
                this._previewCallback = null;
                this.PusherHandle = IntPtr.Zero;
                Logger.WriteLineInfo("Close Pusher Finished");
            }
        }

        /// <summary>
        /// lock(this) keeps Dispose and the finalizer from running this at the same time. _disposed
        /// is set only after Close and DoDispose both succeed, so if Close throws, a later Dispose
        /// or the finalizer tries again.
        /// </summary>
        private void ReleaseResources()
        {
            lock (this)
            {
                if (!_disposed)
                {
                    Close();
                    DoDispose();
                    _disposed = true;
                }
            }
        }

        /// <summary>
        /// Hook for derived classes. It runs under the lock after Close has released the handle,
        /// and does nothing here.
        /// </summary>
        public virtual void DoDispose()
        { }

        /// <summary>
        /// Release all resources.
        /// </summary>
        public void Dispose()
        {
            ReleaseResources();
            // Reached only if ReleaseResources returns normally. If it throws, the finalizer stays
            // registered and retries the release.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Reads the NT_PB_Image the SDK points to, copies plane 0 into _previewBuffer and raises
        /// PreviewImageReceived with the width, height and buffer. Example: a frame 720 rows high
        /// with stride_[0] of 5120 copies 3686400 bytes.
        /// </summary>
        private void PriviewCallback(IntPtr handle, IntPtr userData, IntPtr imageData)
        {
            var ntImage = Marshal.PtrToStructure<NT.NT_PB_Image>(imageData);
            var imageBuffer = ntImage.height_ * ntImage.stride_[0];  //RGBA 4字节对齐了，所以是这种计算方法，如果其他格式可能需要根据PixelFormat修改计算方式
            // Reallocates only when the byte count differs from the last frame; frames of the same
            // size reuse the array.
            if (_previewBuffer.Length != imageBuffer)
            {
                Array.Resize(ref _previewBuffer, imageBuffer);
            }
            Marshal.Copy(ntImage.plane_[0], _previewBuffer, 0, imageBuffer);
            PreviewImageReceived?.Invoke(this, new VideoFrameData(ntImage.width_, ntImage.height_, _previewBuffer));
        }

        /// <summary>
        /// Four event ids map to Connected, ConnectFailed, ConnectionLost and RecordError, each
        /// passed with param5 as its text. Any other id is ignored.
        /// </summary>
        private void EventCallback(IntPtr handle, IntPtr userData, uint eventId, long param1, long param2, ulong param3, ulong param4, string param5, string param6, IntPtr param7)
        {
            switch (eventId)
            {
                case 0x02000002:
                    StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.Connected, param5));
                    break;
                case 0x02000003:
                    StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.ConnectFailed, param5));
                    break;
                case 0x02000004:
                    StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.ConnectionLost, param5));
                    break;
                case 0x02000005:
                    StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.RecordError, param5));
                    break;
            }
        }

        public void SwitchCamera()
        {
        }

        /// <summary>
        /// Builds one VideoDeviceInfo per capture device. A device is skipped if its name or id
        /// cannot be read or its capability count fails. Capability reading stops at the first
        /// failure and keeps what it has read so far. A device with no capabilities is still added
        /// after a warning.
        /// </summary>
        protected List<VideoDeviceInfo> GetVideoDeviceInfos()
        {
            var result = new List<VideoDeviceInfo>();
            var deviceNumber = 0;
            var ret = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_GetVideoCaptureDeviceNumber(ref deviceNumber) : NT.NTSmartPublisherSDK_x86.NT_PB_GetVideoCaptureDeviceNumber(ref deviceNumber);
            if (ret != NT.NTSmartSDK.NT_ERR_SUCCESS)
            {
                throw new InvalidOperationException("Can not get video device count.");
            }
            for (var deviceIndex = 0; deviceIndex < deviceNumber; deviceIndex++)
            {
                var deviceName = new StringBuilder(256);
                // The builders' capacities, 256 for the name and 1024 for the id, are passed as
                // the buffer sizes the SDK may fill.
                var deviceId = new StringBuilder(1024);
                ret = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_GetVideoCaptureDeviceInfo(deviceIndex, deviceName, (uint)deviceName.Capacity, deviceId, (uint)deviceId.Capacity)
                            : NT.NTSmartPublisherSDK_x86.NT_PB_GetVideoCaptureDeviceInfo(deviceIndex, deviceName, (uint)deviceName.Capacity, deviceId, (uint)deviceId.Capacity);
                if (ret != NT.NTSmartSDK.NT_ERR_SUCCESS)
                {
                    continue;
                }

                var devName = deviceName.ToString();
                var devId = deviceId.ToString();

                var capabilityCount = 0;
                ret = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_GetVideoCaptureDeviceCapabilityNumber(devId, ref capabilityCount) : NT.NTSmartPublisherSDK_x86.NT_PB_GetVideoCaptureDeviceCapabilityNumber(devId, ref capabilityCount);
                if (ret != NT.NTSmartSDK.NT_ERR_SUCCESS)
                {
                    continue;
                }
                var capabilityList = new List<NT.NT_PB_VideoCaptureCapability>();
                for (var capIndex = 0; capIndex < capabilityCount; capIndex++)
                {
                    var capability = new NT.NT_PB_VideoCaptureCapability();
                    ret = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_GetVideoCaptureDeviceCapability(devId, capIndex, ref capability)
                            : NT.NTSmartPublisherSDK_x86.NT_PB_GetVideoCaptureDeviceCapability(devId, capIndex, ref capability);
                    if (ret != NT.NTSmartSDK.NT_ERR_SUCCESS)
                    {
                        break;
                    }
                    capabilityList.Add(capability);
                }
                if (capabilityList.Count == 0)
                {
                    Logger.WriteLineWarn("SmartPublisher-GetVideoDeviceInfos capabilityList is empty with id " + devId + " and name " + devName);
                }
                var info = new VideoDeviceInfo(devId, devName, capabilityList);
                result.Add(info);
            }
            return result;
        }

        /// <summary>
        /// Holds a device id, name and capability list. ToString returns the name, so a list
        /// control bound to these objects shows device names. The capability list is exposed
        /// read-only, but it is the same list instance the constructor received.
        /// </summary>
        protected class VideoDeviceInfo
        {
            private readonly string _name;
            public VideoDeviceInfo(string id, string name, List<NT.NT_PB_VideoCaptureCapability> capabilities)
            {
                Id = id;
                this._name = name;
                Capabilities = capabilities;
            }

            public string Id { get; }

            public IReadOnlyList<NT.NT_PB_VideoCaptureCapability> Capabilities { get; }

            public override string ToString()
            {
                return _name;
            }
        }
        /// <summary>
        /// SetRecordParameter, Record, PauseRecord and StopRecord do nothing in this class; derived
        /// classes can override them.
        /// </summary>
        public virtual void SetRecordParameter(string recordingDirectory, int maxFileSize, string filePrefix, bool attachDateTime)
        {
        }

        public virtual void Record()
        {
        }

        public virtual void PauseRecord(bool isPause)
        {
        }

        public virtual void StopRecord()
        {
        }
    }
}
