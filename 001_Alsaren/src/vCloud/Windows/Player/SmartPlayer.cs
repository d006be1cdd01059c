/*
 * Drives one native player handle from the Smart SDK, picking the x64 or x86 binding by process
 * bitness and turning each non-zero status into an InvalidOperationException. The constructor
 * initializes the SDK, opens the handle, sets startup options and registers the frame callback.
 * Play sets buffer and URL, starts the optional recorder and playback, then registers the event
 * callback; Stop unregisters it and stops stream, recorder and playback. Dispose or the finalizer
 * stops playback and recorder and closes the handle. Callbacks copy frames into a reused buffer
 * for VideoFrameReceived and map events to StatusChanged.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Push.Configuration;

namespace vCloud.Windows.Player
{
    /// <summary>
    /// The Smart SDK's player, in this process. As the client's ILiveVideoPlayer it runs the player
    /// program (WindowsPlayerProcess).
    /// </summary>
    public class SmartPlayer : WindowsPlayerProcess, IDisposable
    {
        /// <summary>
        /// Milliseconds a buffering period must last before any buffering status is raised, so
        /// short stalls stay silent.
        /// </summary>
        private const int _bufferingTimeout = 2000;
        private bool _bufferingStarted = false;
        private int _bufferingStartTick = 0;

        /// <summary>
        /// A single array reused for every frame and resized only when the frame size changes.
        /// Subscribers receive this same array, so they must copy any data they keep past the next
        /// frame.
        /// </summary>
        private byte[] _frameBuffer = new byte[] { };
        /// <summary>
        /// Starts ten seconds back, on the UTC clock the one-minute throttle reads.
        /// </summary>
        private DateTime _lastTime = DateTime.UtcNow.AddSeconds(-10);

        /// <summary>
        /// Reused event payload; VideoDataCallback decides when a new instance replaces it.
        /// </summary>
        private VideoFrameData _videoFrameData;
        private readonly IntPtr _playerHandle;
        /// <summary>
        /// Both callbacks are held in fields so the delegates stay reachable for as long as native
        /// code holds pointers to them.
        /// </summary>
        private readonly NT.SP_SDKVideoFrameCallBack _videoDataCallback;
        private readonly NT.SP_SDKEventCallBack _eventCallback;
        private bool _disposed;
        /// <summary>
        /// Read only in Play, where it goes to the native buffer setting, so a change takes effect
        /// at the next Play.
        /// </summary>
        private int _buffer;
        private bool _isMute;

        public bool IsPlaying { get; set; }

        public bool EnableRecording { get; set; }

        public RecorderConfig RecorderConfig { get; set; }

        /// <summary>
        /// Set only after the recorder has started and cleared only after it has stopped, so Record
        /// and StopRecord run their native calls once per cycle.
        /// </summary>
        private bool _recording;
        public bool IsMute
        {
            get { return _isMute; }
            set
            {
                if (_isMute != value)
                {
                    _isMute = value;
                    var code = System.Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetMute(_playerHandle, _isMute ? 1 : 0) : NT.NTSmartPlayerSDK_x86.NT_SP_SetMute(_playerHandle, _isMute ? 1 : 0);
                    if (code != 0)
                    {
                        throw new InvalidOperationException("Set mute failed.");
                    }
                }
            }
        }

        public int Buffer
        {
            get { return _buffer; }
            set
            {
                if (_buffer != value)
                {
                    _buffer = value;
                }
            }
        }

        public PlayType PlayType { get; set; }

        private string _currentUrl;

        public event EventHandler<VideoFrameData> VideoFrameReceived;

        public event EventHandler<LiveStatusData> StatusChanged;

        public Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.ScreenStatus Orientation { get; set; } = Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.ScreenStatus.Portrait;

        /// <summary>
        /// Sets the default buffer of 800 and stores the URL, then prepares the handle in a fixed
        /// order: SDK init, open, fast startup, low latency, download-speed reporting. Any failing
        /// step throws out of the constructor.
        /// </summary>
        public SmartPlayer(string url) : base(url)
        {
            Buffer = 800;
            this._currentUrl = url;
            var result = System.Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_Init(0, IntPtr.Zero) : NT.NTSmartPlayerSDK_x86.NT_SP_Init(0, IntPtr.Zero);
            if (result != 0)
            {
                throw new InvalidOperationException("Initialize SDK failed.");
            }
            // The handle comes back through the out parameter directly into the readonly field.
            result = System.Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_Open(out _playerHandle, IntPtr.Zero, 0, IntPtr.Zero) : NT.NTSmartPlayerSDK_x86.NT_SP_Open(out _playerHandle, IntPtr.Zero, 0, IntPtr.Zero);
            if (result != 0)
            {
                throw new InvalidOperationException("Open player failed.");
            }
            result = System.Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetFastStartup(_playerHandle, 1) : NT.NTSmartPlayerSDK_x86.NT_SP_SetFastStartup(_playerHandle, 1);
            if (result != 0)
            {
                throw new InvalidOperationException("Set fast startup failed.");
            }
            result = System.Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetLowLatencyMode(_playerHandle, 1) : NT.NTSmartPlayerSDK_x86.NT_SP_SetLowLatencyMode(_playerHandle, 1);
            if (result != 0)
            {
                throw new InvalidOperationException("Set low latency failed.");
            }
            result = System.Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetReportDownloadSpeed(_playerHandle, 1, 1) : NT.NTSmartPlayerSDK_x86.NT_SP_SetReportDownloadSpeed(_playerHandle, 1, 1);
            if (result != 0)
            {
                throw new InvalidOperationException("Set report download speed failed.");
            }

            // Callbacks are bound before InitPlayer hands the frame callback to native code; the
            // event callback is registered only when Play starts playback.
            this._videoDataCallback = VideoDataCallback;
            this._eventCallback = EventCallback;

            InitPlayer();
        }

        /// <summary>
        /// Finalizer safety net; Dispose suppresses it once resources are released. A failed native
        /// stop or close is logged here, since escaping the finalizer thread would end the process.
        /// </summary>
        ~SmartPlayer()
        {
            try
            {
                ReleaseResources();
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"SmartPlayer finalize error {ex}");
            }
        }

        private void InitPlayer()
        {
            var ret = System.Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetVideoFrameCallBack(_playerHandle, 1, IntPtr.Zero, _videoDataCallback) : NT.NTSmartPlayerSDK_x86.NT_SP_SetVideoFrameCallBack(_playerHandle, 1, IntPtr.Zero, _videoDataCallback);
            if (ret != 0)
            {
                throw new InvalidOperationException("Register VideoDataCallback failed.");
            }
        }

        /// <summary>
        /// Stops playback under a lock on this instance and does nothing once the handle is zero.
        /// The event callback is unregistered first so that no status events arrive while stopping.
        /// The handle stays open, and only ReleaseResources closes it.
        /// </summary>
        public void Stop()
        {
            lock (this)
            {
                if (_playerHandle != IntPtr.Zero)
                {
                    var status = System.Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetEventCallBack(_playerHandle, IntPtr.Zero, null) : NT.NTSmartPlayerSDK_x86.NT_SP_SetEventCallBack(_playerHandle, IntPtr.Zero, null);
                    if (status != 0)
                    {
                        throw new InvalidOperationException("unRegister EventCallback failed.");
                    }

                    status = System.Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_StopPullStream(_playerHandle) : NT.NTSmartPlayerSDK_x86.NT_SP_StopPullStream(_playerHandle);
                    if (status != 0)
                    {
                        throw new InvalidOperationException("NT_SP_StopPullStream failed.");
                    }

                    // A recording started through Record while EnableRecording is false keeps
                    // running here; ReleaseResources stops it regardless.
                    if (EnableRecording)
                    {
                        StopRecord();
                    }

                    Logger.WriteLineInfo($"SmartPlayer NT_SP_StopPlay !!");

                    status = System.Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_StopPlay(_playerHandle) : NT.NTSmartPlayerSDK_x86.NT_SP_StopPlay(_playerHandle);
                    if (status != 0)
                    {
                        throw new InvalidOperationException("Stop player failed.");
                    }

                    Logger.WriteLineInfo($"SmartPlayer Stop Successfully!!");
                }
            }
        }

        /// <summary>
        /// Stores the URL for the next Play and, while playing, switches the native stream to it.
        /// Unlike the other calls, a failed switch is only logged.
        /// </summary>
        public void SwitchUrl(string url)
        {
            _currentUrl = url;
            if (IsPlaying)
            {
                uint ret = System.Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SwitchURL(_playerHandle, _currentUrl, 0, 0) : NT.NTSmartPlayerSDK_x86.NT_SP_SwitchURL(_playerHandle, _currentUrl, 0, 0);
                if (ret != 0)
                {
                    Logger.WriteLineError("Player switch url failed._currentUrl:" + _currentUrl);
                }
            }
        }

        /// <summary>
        /// When autoRecord is false, EnableRecording keeps its earlier value instead of being
        /// cleared. The new config is read by the next Record that actually starts the recorder.
        /// </summary>
        public void SetRecordParameter(string recordingDirectory, int maxFileSize, string filePrefix, bool attachDateTime, bool autoRecord = true)
        {
            if (autoRecord)
            {
                EnableRecording = autoRecord;
            }
            RecorderConfig = new RecorderConfig(recordingDirectory, maxFileSize, filePrefix, attachDateTime);
        }

        /// <summary>
        /// Buffer and URL are applied before StartPlay, and the recorder, when EnableRecording is
        /// set, is started before playback. Status events are hooked only after StartPlay succeeds.
        /// IsPlaying is set only when every step passes, so a throw leaves it unchanged.
        /// </summary>
        public void Play()
        {
            if (string.IsNullOrEmpty(_currentUrl))
            {
                throw new InvalidOperationException("url is Empty.");
            }
            var status = System.Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetBuffer(_playerHandle, Buffer) : NT.NTSmartPlayerSDK_x86.NT_SP_SetBuffer(_playerHandle, Buffer);
            if (status != 0)
            {
                throw new InvalidOperationException("Set buffer failed.");
            }

            status = System.Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetURL(_playerHandle, _currentUrl) : NT.NTSmartPlayerSDK_x86.NT_SP_SetURL(_playerHandle, _currentUrl);
            if (status != 0)
            {
                throw new InvalidOperationException("Set url failed.");
            }

            if (EnableRecording)
            {
                Record();
            }

            status = System.Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_StartPlay(_playerHandle) : NT.NTSmartPlayerSDK_x86.NT_SP_StartPlay(_playerHandle);
            if (status != 0)
            {
                throw new InvalidOperationException("Start player failed.");
            }

            status = System.Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetEventCallBack(_playerHandle, IntPtr.Zero, _eventCallback) : NT.NTSmartPlayerSDK_x86.NT_SP_SetEventCallBack(_playerHandle, IntPtr.Zero, _eventCallback);
            if (status != 0)
            {
                throw new InvalidOperationException("Register EventCallback failed.");
            }

            Logger.WriteLineInfo($"Start player Successfully");

            IsPlaying = true;
        }

        /// <summary>
        /// Configures and starts the native recorder unless it is already running. Without a
        /// config, it creates a Recording folder in the application directory and uses
        /// RecorderConfig.MaxLimitFileSize, no prefix, and date and time in file names. A failing
        /// step throws with _recording still false, so the next call repeats the whole setup.
        /// </summary>
        public void Record()
        {
            if (!_recording)
            {
                if (RecorderConfig == null)
                {
                    string recordingDir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Recording");
                    if (!Directory.Exists(recordingDir))
                    {
                        Directory.CreateDirectory(recordingDir);
                    }
                    RecorderConfig = new RecorderConfig(recordingDir, RecorderConfig.MaxLimitFileSize, string.Empty, true);
                }

                uint status;
                status = System.Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetRecorderDirectory(_playerHandle, RecorderConfig.RecordingDirectory) : NT.NTSmartPlayerSDK_x86.NT_SP_SetRecorderDirectory(_playerHandle, RecorderConfig.RecordingDirectory);
                if (status != 0)
                {
                    throw new InvalidOperationException("Set recording directory failed.");
                }

                status = System.Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetRecorderFileMaxSize(_playerHandle, (uint)RecorderConfig.MaxFileSize) : NT.NTSmartPlayerSDK_x86.NT_SP_SetRecorderFileMaxSize(_playerHandle, (uint)RecorderConfig.MaxFileSize);
                if (status != 0)
                {
                    throw new InvalidOperationException("Set recording file max size failed.");
                }

                NT.NT_SP_RecorderFileNameRuler ruler = new NT.NT_SP_RecorderFileNameRuler();
                ruler.type_ = 0;
                ruler.file_name_prefix_ = RecorderConfig.FilePrefix;
                // Date and time are appended together or not at all, both following
                // AttachDateTime.
                ruler.append_date_ = RecorderConfig.AttachDateTime ? 1 : 0;
                ruler.append_time_ = RecorderConfig.AttachDateTime ? 1 : 0;
                status = System.Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetRecorderFileNameRuler(_playerHandle, ref ruler) : NT.NTSmartPlayerSDK_x86.NT_SP_SetRecorderFileNameRuler(_playerHandle, ref ruler);
                if (status != 0)
                {
                    throw new InvalidOperationException("Set recorder file name ruler failed.");
                }

                status = System.Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_StartRecorder(_playerHandle) : NT.NTSmartPlayerSDK_x86.NT_SP_StartRecorder(_playerHandle);
                if (status != 0)
                {
                    throw new InvalidOperationException("Start recorder failed.");
                }
                _recording = true;
            }
        }

        /// <summary>
        /// Tears down once: stop playback, stop the recorder, close the handle. _disposed is set
        /// only after every step succeeds, so a throw lets a later Dispose or the finalizer start
        /// over.
        /// </summary>
        private void ReleaseResources()
        {
            if (!_disposed)
            {
                if (_playerHandle != IntPtr.Zero)
                {
                    uint status = System.Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_StopPlay(_playerHandle) : NT.NTSmartPlayerSDK_x86.NT_SP_StopPlay(_playerHandle);
                    if (status != 0)
                    {
                        throw new InvalidOperationException("Stop player failed.");
                    }

                    Logger.WriteLineInfo($"");

                    StopRecord();

                    status = System.Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_Close(_playerHandle) : NT.NTSmartPlayerSDK_x86.NT_SP_Close(_playerHandle);
                    if (status != 0)
                    {
                        throw new InvalidOperationException("Close player failed.");
                    }

                    Logger.WriteLineInfo($"ReleaseResources SmartPlayer Stop Successfully!!");
                }
                _disposed = true;
            }
        }


        /// <summary>
        /// Does nothing unless recording. The flag is cleared only after the native stop succeeds,
        /// so a failure leaves it set for another attempt.
        /// </summary>
        public void StopRecord()
        {
            if (_recording)
            {
                uint status = System.Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_StopRecorder(_playerHandle) : NT.NTSmartPlayerSDK_x86.NT_SP_StopRecorder(_playerHandle);
                if (status != 0)
                {
                    throw new InvalidOperationException("Stop recorder failed.");
                }

                Logger.WriteLineInfo($"SmartPlayer Recorder Stop Successfully!!");

                _recording = false;
            }
        }

        /// <summary>
        /// Copies plane 0 of each native frame into _frameBuffer, sized as height times row stride
        /// so that row padding is included: height 720 with stride 5120 gives 3,686,400 bytes. The
        /// copy ends before the callback returns, so subscribers read managed memory only.
        /// </summary>
        private void VideoDataCallback(IntPtr handle, IntPtr userData, uint status, IntPtr frame)
        {
            NT.NT_SP_VideoFrame videoFrame = (NT.NT_SP_VideoFrame)Marshal.PtrToStructure(frame, typeof(NT.NT_SP_VideoFrame));

            int height = videoFrame.height_;
            int width = videoFrame.width_;
            int size = height * videoFrame.stride0_;

            if (_frameBuffer.Length != size)
            {
                Array.Resize(ref _frameBuffer, size);
            }
            Marshal.Copy(videoFrame.plane0_, _frameBuffer, 0, size);

            // A new payload is made only when none exists or when both width and height changed;
            // 1280x720 to 1280x800 keeps the instance because the width is the same. Data is
            // reassigned on every frame because Array.Resize replaces the array when the size
            // changes.
            if (_videoFrameData == null || (_videoFrameData != null && _videoFrameData.Width != width && _videoFrameData.Height != height))
            {
                _videoFrameData = new VideoFrameData(width, height, _frameBuffer);
            }
            else
            {
                _videoFrameData.Width = width;
                _videoFrameData.Height = height;
                _videoFrameData.Data = _frameBuffer;
            }

            VideoFrameReceived?.Invoke(this, _videoFrameData);
        }

        /// <summary>
        /// Maps native event IDs to StatusChanged on whatever thread invokes the callback. Two IDs
        /// both report Connecting, 0x01000008 reports Error with param1 as its extra value, and
        /// 0x01000006, 0x01000007 and unknown IDs are ignored.
        /// </summary>
        private void EventCallback(IntPtr handle, IntPtr userData, uint eventId, long param1, long param2, ulong param3, string param4, string param5, IntPtr param6)
        {
            switch (eventId)
            {
                case 0x01000002:
                    StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.Connecting));
                    break;
                case 0x01000003:
                    StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.Connecting));
                    break;
                case 0x01000004:
                    StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.Playing));
                    break;
                case 0x01000005:
                    StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.Stopped));
                    break;
                case 0x01000101:
                    _bufferingStarted = false;
                    // Opens a buffering period: the flag is reset and the start tick is recorded
                    // for the timeout check.
                    _bufferingStartTick = Environment.TickCount;
                    break;
                case 0x01000102:
                    // Subtracting TickCount values as ints keeps the elapsed time right across the
                    // counter's wrap in default unchecked code. If buffering starts at tick
                    // 10,000, an event at 11,500 (1,500 ms) raises nothing; one at 12,100 raises
                    // StartBuffering once and then Buffering with param1; later events raise only
                    // Buffering.
                    var elapsedMilliseconds = (Environment.TickCount - _bufferingStartTick);
                    if (elapsedMilliseconds >= _bufferingTimeout)
                    {
                        if (!_bufferingStarted)
                        {
                            StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.StartBuffering));
                            _bufferingStarted = true;
                        }
                        StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.Buffering, (int)param1));
                    }
                    break;
                case 0x01000103:
                    _bufferingStarted = false;
                    StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.BufferingComplete));
                    break;
                case 0x01000111:
                    // param1 is treated as bytes per second, so 51,200 logs as 409 kbps and 50
                    // KB/s. A line is logged at most once a minute and only at or below 100 KB/s;
                    // because _lastTime starts ten seconds back, the first line comes no earlier
                    // than 50 seconds after construction.
                    int downloadSpeed = (int)param1;
                    if ((DateTime.UtcNow - _lastTime) >= TimeSpan.FromMinutes(1) && (downloadSpeed / 1024) <= 100)
                    {
                        _lastTime = DateTime.UtcNow;
                        Logger.WriteLineInfo("DownloadSpeed: "
                                             + (downloadSpeed * 8 / 1000) + "kbps " + (downloadSpeed / 1024) + "KB/s");
                    }
                    break;
                case 0x01000008:
                    StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.Error, (int)param1));
                    break;
                case 0x01000006:
                    break;
                case 0x01000007:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// If ReleaseResources throws, SuppressFinalize is skipped and the finalizer tries the
        /// release again.
        /// </summary>
        public void Dispose()
        {
            ReleaseResources();
            GC.SuppressFinalize(this);
        }

        public void SetPublisher(ILivePusher pusher)
        {
            //doing nothing
        }
    }
}
