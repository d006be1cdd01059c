/*
 * Holds the parsed push request, a process-wide daily file logger, and the wrapper around the
 * native PushCore.dll pusher. Pusher.StartPush creates a native handle, sets the sample callback
 * and any device paths, registers the status callback and starts the live stream. Native video
 * samples are copied into a reused managed buffer and raised as SampleReceived, and status reports
 * become PushStatusChanged. StopPush unregisters the status callback, stops the stream and
 * destroys the handle, and Dispose or the finalizer destroys any handle still open. PushLogger
 * must be initialized before any Log call.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace PushApp
{
    public class PushContext
    {
        public string PushUrl { get; }

        public PushArgument PushArgument { get; }

        public PushContext(string pushUrl, PushArgument pushArgument)
        {
            this.PushUrl = pushUrl;
            this.PushArgument = pushArgument;
        }
    }

    internal class PushLogger
    {
        private static PushLoggerEngine _engine;

        public static void Initialize()
        {
            _engine = new PushLoggerEngine();
        }

        /// <summary>
        /// Initialize must have run first; otherwise _engine is null and this call throws.
        /// </summary>
        public static void Log(string content)
        {
            _engine.Write(content);
        }
    }

    internal class PushLoggerEngine : IDisposable
    {
        private readonly object _mutex = new object();

        private StreamWriter _logWriter;

        /// <summary>
        /// The day the current file was opened for. Write compares it with today to roll over to a
        /// new file.
        /// </summary>
        private DateTime _date;

        private bool _disposed;

        ~PushLoggerEngine()
        {
            this.DoDispose();
        }

        public PushLoggerEngine()
        {
            this.InitializeLogger();
        }

        /// <summary>
        /// Opens Logs/Log_&lt;yyyyMMdd&gt;.log under the base directory in append mode, creating
        /// the folder and the file when missing. FileShare.ReadWrite lets other processes open the
        /// file while it is being written. The previous writer is disposed only when today's file
        /// does not exist yet.
        /// </summary>
        private void InitializeLogger()
        {
            string logDir = Path.Combine(AppContext.BaseDirectory, "Logs");
            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }

            string timeStr = DateTime.Now.ToString("yyyyMMdd");

            string logFileName = $"Log_{timeStr}.log";
            string logFilePath = Path.Combine(logDir, logFileName);
            if (!File.Exists(logFilePath))
            {
                _logWriter?.Dispose();
            }

            _date = DateTime.Today;
            var fs = new FileStream(logFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            _logWriter = new StreamWriter(fs);
        }

        /// <summary>
        /// Serialized by _mutex, so callers on different threads write whole lines. Each line gets
        /// a "[yyyyMMddHHmmss,mmm]-" prefix, with milliseconds padded to three digits, so 7 ms
        /// becomes "007". Each line is flushed at once, so lines written before a Process.Kill are
        /// already in the file. Exceptions from formatting or writing are swallowed.
        /// </summary>
        public void Write(string msg)
        {
            lock (_mutex)
            {
                if (DateTime.Today != _date)
                {
                    this.InitializeLogger();
                }

                try
                {
                    DateTime now = DateTime.Now;
                    var timeFormat = new StringBuilder();
                    timeFormat.Append($"[{now:yyyyMMddHHmmss},{now.Millisecond:d3}]-");
                    string msg2 = msg;

                    timeFormat.Append(msg2);
                    _logWriter.WriteLine(timeFormat.ToString());
                    _logWriter.Flush();
                }
                catch (Exception)
                {
                }
            }
        }

        public void Dispose()
        {
            this.DoDispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// _disposed makes repeated calls a no-op.
        /// </summary>
        private void DoDispose()
        {
            if (!this._disposed)
            {
                this._logWriter?.Dispose();
                this._disposed = true;
            }
        }
    }

    public class DevicePath
    {
        public string AudioDevicePath { get; }
        public string VideoDevicePath { get; }

        /// <summary>
        /// The empty defaults make StartPush skip the matching native setter, because it only sends
        /// non-blank paths.
        /// </summary>
        public DevicePath(string audioDevicePath = "", string videoDevicePath = "")
        {
            this.AudioDevicePath = audioDevicePath;
            this.VideoDevicePath = videoDevicePath;
        }
    }

    /// <summary>
    /// Carries the status and error code that SdkStatusCallback receives out through
    /// PushStatusChanged.
    /// </summary>
    public class PushStatusEventArgs : EventArgs
    {
        public PushStatus Status { get; }
        public ErrorCode ErrorCode { get; }

        public PushStatusEventArgs(PushStatus status, ErrorCode errorCode)
        {
            this.Status = status;
            this.ErrorCode = errorCode;
        }
    }

    /// <summary>
    /// For samples raised by Pusher, Data is its reused cache array, three bytes per pixel, and
    /// stays valid only until the next sample arrives.
    /// </summary>
    internal class VideoSampleData
    {
        public int Width { get; }

        public int Height { get; }

        public byte[] Data { get; }

        public VideoSampleData(int width, int height, byte[] data)
        {
            this.Width = width;
            this.Height = height;
            this.Data = data;
        }
    }

    internal class Pusher
    {
        private IntPtr _pusher = IntPtr.Zero;

        private bool _disposed;

        private string _audioDevicePath = null;

        private string _videoDevicePath = null;

        /// <summary>
        /// Kept in a field so the delegate passed to SetVideoSampleCallback stays reachable; the
        /// function pointer native code holds is valid only while the delegate is alive. Callback
        /// does the same for the status callback.
        /// </summary>
        private readonly VideoSampleCallback _videoSampleCallback;

        /// <summary>
        /// All imports use stdcall and marshal strings as ANSI. Bool results use the default 4-byte
        /// Win32 BOOL marshaling.
        /// </summary>
        [DllImport("PushCore.dll", CharSet = CharSet.Ansi, SetLastError = true,
            CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr CreatePusher(PushVideoSource pushVideoSource);

        [DllImport("PushCore.dll", CharSet = CharSet.Ansi, SetLastError = true,
            CallingConvention = CallingConvention.StdCall)]
        private static extern void DestroyPusher(IntPtr pusher);

        [DllImport("PushCore.dll", CharSet = CharSet.Ansi, SetLastError = true,
            CallingConvention = CallingConvention.StdCall)]
        private static extern bool IsPusherAvailable(IntPtr pusher);

        [DllImport("PushCore.dll", CharSet = CharSet.Ansi, SetLastError = true,
            CallingConvention = CallingConvention.StdCall)]
        private static extern void RegisterStatusCallback(IntPtr pusher, StatusCallback callback);

        [DllImport("PushCore.dll", CharSet = CharSet.Ansi, SetLastError = true,
            CallingConvention = CallingConvention.StdCall)]
        private static extern void UnRegisterStatusCallback(IntPtr pusher);

        [DllImport("PushCore.dll", CharSet = CharSet.Ansi, SetLastError = true,
            CallingConvention = CallingConvention.StdCall)]
        private static extern bool StartLiveStream(IntPtr pusher, string url, int width, int height);

        [DllImport("PushCore.dll", CharSet = CharSet.Ansi, SetLastError = true,
            CallingConvention = CallingConvention.StdCall)]
        private static extern void StopLiveStream(IntPtr pusher);

        [DllImport("PushCore.dll", CharSet = CharSet.Ansi, SetLastError = true,
            CallingConvention = CallingConvention.StdCall)]
        public static extern void GetAudioDevices(AudioDeviceInfo[] deviceInfo);

        [DllImport("PushCore.dll", CharSet = CharSet.Ansi, SetLastError = true,
            CallingConvention = CallingConvention.StdCall)]
        public static extern int GetAudioDeviceCount();

        [DllImport("PushCore.dll", CharSet = CharSet.Ansi, SetLastError = true,
            CallingConvention = CallingConvention.StdCall)]
        private static extern void SetVideoDevicePath(IntPtr pusher, string videoDevicePath);

        [DllImport("PushCore.dll", CharSet = CharSet.Ansi, SetLastError = true,
            CallingConvention = CallingConvention.StdCall)]
        private static extern void SetAudioDevicePath(IntPtr pusher, string audioDevicePath);

        [DllImport("PushCore.dll", CharSet = CharSet.Ansi, SetLastError = true,
            CallingConvention = CallingConvention.StdCall)]
        private static extern void SetVideoSampleCallback(IntPtr pusher, VideoSampleCallback sampleCallback);


        /// <summary>
        /// Becomes true only when StartLiveStream reports success; StopPush and ClosePusher set it
        /// back to false.
        /// </summary>
        public bool IsRunning { get; private set; }

        public StatusCallback Callback { get; }

        public Pusher()
        {
            this._videoSampleCallback = OnVideoSampleReceived;
            _pusher = IntPtr.Zero;
            this.Callback = this.SdkStatusCallback;
        }

        ~Pusher()
        {
            this.DoDispose();
        }

        /// <summary>
        /// Each call creates a new handle and stores it in _pusher. If IsPusherAvailable fails, the
        /// handle is destroyed and false is returned without starting. Otherwise the sample
        /// callback and device paths are set on the handle before RegisterStatusCallback and
        /// StartLiveStream run.
        /// </summary>
        public bool StartPush(string url, int width, int height, PushVideoSource videoSource, DevicePath devicePath)
        {
            this._pusher = CreatePusher(videoSource);
            if (!IsPusherAvailable(_pusher))
            {
                this.ClosePusher();
                return false;
            }

            SetVideoSampleCallback(_pusher, _videoSampleCallback);

            if (!string.IsNullOrWhiteSpace(devicePath.AudioDevicePath))
            {
                this._audioDevicePath = devicePath.AudioDevicePath;
                SetAudioDevicePath(_pusher, this._audioDevicePath);
            }

            if (!string.IsNullOrWhiteSpace(devicePath.VideoDevicePath))
            {
                this._videoDevicePath = devicePath.VideoDevicePath;
                SetVideoDevicePath(_pusher, this._videoDevicePath);
            }

            RegisterStatusCallback(this._pusher, this.Callback);
            this.IsRunning = StartLiveStream(this._pusher, url, width, height);
            return this.IsRunning;
        }

        /// <summary>
        /// IsRunning is cleared before ClosePusher, so ClosePusher does not call StopLiveStream a
        /// second time. With a zero handle, this method does nothing.
        /// </summary>
        public void StopPush()
        {
            if (this._pusher != IntPtr.Zero)
            {
                UnRegisterStatusCallback(_pusher);
                StopLiveStream(_pusher);
                this.IsRunning = false;
                this.ClosePusher();
            }
        }

        public event EventHandler<PushStatusEventArgs> PushStatusChanged;

        public event EventHandler<VideoSampleData> SampleReceived;

        /// <summary>
        /// Starts empty, so the first sample of nonzero size always resizes it.
        /// </summary>
        private byte[] _sampleDataCache = new byte[0];

        public delegate void StatusCallback(PushStatus status, ErrorCode errorCode);

        public delegate void VideoSampleCallback(int width, int height, IntPtr sampleData);

        public void Dispose()
        {
            this.DoDispose();
            GC.SuppressFinalize(this);
        }

        private void DoDispose()
        {
            if (this._disposed)
            {
                return;
            }


            if (this._pusher != IntPtr.Zero)
            {
                ClosePusher();
            }


            this._disposed = true;
        }

        private void SdkStatusCallback(PushStatus status, ErrorCode errorCode)
        {
            this.OnPushStatusChanged(new PushStatusEventArgs(status, errorCode));
        }

        private void OnVideoSampleReceived(int width, int height, IntPtr sampleData)
        {
            // The size assumes three bytes per pixel, so a 1920×1080 sample needs 6,220,800 bytes.
            // The buffer is resized only when the size changes, so every subscriber gets the same
            // array, and the next sample overwrites it. A handler that keeps the data must copy
            // it.
            int size = width * height * 3;
            if (this._sampleDataCache.Length != size)
            {
                Array.Resize(ref _sampleDataCache, size);
            }

            // Copies exactly size bytes, so the native buffer must hold at least width × height ×
            // 3 bytes.
            Marshal.Copy(sampleData, _sampleDataCache, 0, size);

            this.SampleReceived?.Invoke(this, new VideoSampleData(width, height, this._sampleDataCache));
        }

        /// <summary>
        /// On the .NET Framework this attribute lets the catch below receive corrupted-state
        /// exceptions, such as access violations from the native calls. The error is written only
        /// to the console.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        private void ClosePusher()
        {
            try
            {
                if (this._pusher != IntPtr.Zero)
                {
                    if (this.IsRunning)
                    {
                        StopLiveStream(this._pusher);
                    }

                    DestroyPusher(this._pusher);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"Destroy NSDK error:{e}");
            }
            finally
            {
                IsRunning = false;
            }

            // The handle is cleared even after a failed destroy, so it is never passed to native
            // code again.
            this._pusher = IntPtr.Zero;
        }

        protected virtual void OnPushStatusChanged(PushStatusEventArgs e)
        {
            this.PushStatusChanged?.Invoke(this, e);
        }
    }
}
