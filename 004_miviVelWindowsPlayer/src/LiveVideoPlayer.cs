/*
 * Wraps a native live-video player library behind a .NET object that raises events. The static
 * constructor initializes the library once, `Start` creates a native player and hands it three
 * callbacks, and the native side then reports status codes, raw frames and its own release through
 * those callbacks. `Stop` asks the library to destroy the player and blocks until the release
 * callback signals `_stopEvent` or three seconds pass. `Dispose` and the finalizer both route
 * through `DoDispose`, which stops a player that still has a handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace miviVel.WindowsPlayer {
    internal class LiveVideoPlayer:IDisposable {
        //回调声明
        private delegate void LiveVideoFrameCallback(int width, int height, IntPtr frameData);

        private delegate void PlayerReleasedCallback();

        private delegate void PlayerStatusChangedCallback(int status);

        /// <summary>
        /// Runs the native `Initialize` once for the type, before any instance is created or any
        /// static member is used.
        /// </summary>
        static LiveVideoPlayer() {
            Initialize();
        }

        private IntPtr _playerHandle;
        private bool _disposed;
        private PlayerStatus _status;
        /// <summary>
        /// Holding the callback delegates in fields keeps them reachable for as long as this
        /// instance lives, while native code may still call them.
        /// </summary>
        private readonly PlayerStatusChangedCallback _playerStatusChangedCallback;
        private readonly LiveVideoFrameCallback _liveVideoFrameCallback;
        private readonly PlayerReleasedCallback _playerReleasedCallback;
        private readonly string _liveVideoUrl;
        /// <summary>
        /// One buffer is reused for every frame and resized only when the frame size changes, so
        /// each `VideoFrameData` raised shares this array and its contents are overwritten by the
        /// next frame.
        /// </summary>
        private byte[] _framDataCache = new byte[0];
        /// <summary>
        /// Starts signaled; `Stop` resets it and `OnPlayerReleased` sets it, which lets `Stop` wait
        /// for the native release.
        /// </summary>
        private readonly ManualResetEvent _stopEvent=new ManualResetEvent(true);

        //事件声明 
        public event EventHandler StatusChanged;
        public event EventHandler<VideoFrameData> FrameReceived;
        public event EventHandler Released;

        //C/C++方法声明
        [DllImport("miviVel.WindowsPlayerLibrary.dll", SetLastError=false, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall)]
        private static extern void Initialize();
        
        [DllImport("miviVel.WindowsPlayerLibrary.dll", SetLastError=false, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall)]
        private static extern void CreatePlayer(out IntPtr hPlayer, int index, string logPath, string liveVideoUrl, PlayerStatusChangedCallback cb1, LiveVideoFrameCallback cb2, PlayerReleasedCallback cb3);

        [DllImport("miviVel.WindowsPlayerLibrary.dll", SetLastError=false, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall)]
        private static extern void DestroyPlayer(IntPtr hPlayer);

        //构造函数
        public LiveVideoPlayer(string liveVideoUrl) {
            _liveVideoUrl = liveVideoUrl;
            _playerHandle = IntPtr.Zero;
            _playerStatusChangedCallback=OnPlayerStatusChanged;
            _liveVideoFrameCallback=OnLiveVideoFrameReceived;
            _playerReleasedCallback=OnPlayerReleased;
        }

        //析构函数
        ~LiveVideoPlayer() {
            DoDispose();
        }

        //属性方法
        public PlayerStatus Status {
            get { return _status; }
            // Raises `StatusChanged` only when the value actually differs, so a repeated status
            // code from native code produces no event.
            private set {
                if (_status != value) {
                    _status = value;
                    if (StatusChanged != null) {
                        StatusChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        //公共方法
        public void Start() {
            CreatePlayer(out _playerHandle, 0, AppDomain.CurrentDomain.BaseDirectory, _liveVideoUrl, _playerStatusChangedCallback, _liveVideoFrameCallback, _playerReleasedCallback);
            // A zero handle after `CreatePlayer` means the native side did not create a player.
            if (_playerHandle == IntPtr.Zero) {
                throw new InvalidOperationException("Create player fail.");
            }
        }

        public void Stop() {
            // Reset before destroying, so a release callback that arrives during `DestroyPlayer`
            // is still observed by the wait below.
            _stopEvent.Reset();
            if (_playerHandle != IntPtr.Zero) {
                DestroyPlayer(_playerHandle);
            }
            // Waits at most three seconds for `OnPlayerReleased`; when there is no handle, nothing
            // sets the event, so the call waits the full three seconds.
            _stopEvent.WaitOne(TimeSpan.FromSeconds(3));
            // Leaves the event signaled again whether or not the release callback arrived.
            _stopEvent.Set();
        }


        //回调方法
        private void OnPlayerStatusChanged(int status) {
            Status = (PlayerStatus)status;
        }

        private void OnLiveVideoFrameReceived(int width, int height, IntPtr frameData) {
            // Frames are taken as three bytes per pixel; for example, 640×480 gives 921600 bytes.
            int frameDataSize = width*height*3;
            if (_framDataCache.Length != frameDataSize) {
                Array.Resize(ref _framDataCache,frameDataSize);
            }
            Marshal.Copy(frameData,_framDataCache,0,frameDataSize);
            if (FrameReceived != null) {
                FrameReceived(this, new VideoFrameData(width, height, _framDataCache));
            }
        }

        private void OnPlayerReleased() {
            if (Released != null) {
                Released(this, EventArgs.Empty);
            }
            // Clearing the handle here stops `DoDispose` from destroying an already released
            // player.
            _playerHandle = IntPtr.Zero;
            
            _stopEvent.Set();
        }


        //释放方法
        private void DoDispose() {
            // `_disposed` makes repeated calls, including the finalizer after an explicit
            // `Dispose`, do nothing.
            if (!_disposed) {
                if (_playerHandle != IntPtr.Zero) {
                    Stop();
                    _playerHandle = IntPtr.Zero;
                }
                _disposed = true;
            }
        }
        
        public void Dispose() {
            DoDispose();
            GC.SuppressFinalize(this);
        }
    }
}
