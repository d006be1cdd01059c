/*
 * Runs a speed test that publishes a synthetic video stream to the push URL while playing the pull
 * URL, and reports the player's download speed. StartSpeedTest builds a TestPusher, which prepares
 * two striped 1920x1080 bitmaps and one unmanaged frame buffer. It also builds a TestPlayer, then
 * starts publishing before playing. A background task posts the two bitmaps in turn until it is
 * cancelled, while the player's SDK event callback turns speed reports into KB/s for
 * DownloadSpeedChanged, which this class logs and re-raises as SpeedTestResultChanged. Every SDK
 * call picks the x64 or x86 binding from Environment.Is64BitProcess.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using System;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Threading;

namespace vCloud.Windows.Utilities
{
    //这个类主要用于推流和拉流的速度测试。
    public class RtmpLiveTester : ILiveTester
    {
        #region Private Variables

        private TestPusher _pusher;
        private TestPlayer _player;
        /// <summary>
        /// Holds both URLs; it is set only by the constructor, which accepts nothing but
        /// RtmpTestInfo.
        /// </summary>
        private RtmpTestInfo _rtmpInfo;

        #endregion

        #region Public Event

        /// <summary>
        /// Raised with the download speed in KB/s, as a boxed float, each time the player reports
        /// one.
        /// </summary>
        public event EventHandler<object> SpeedTestResultChanged;

        #endregion

        #region Constructor

        public RtmpLiveTester(ILiveTestInfo info)
        {
            // Any other ILiveTestInfo, and null, fall through to the ArgumentException branch.
            if (info is RtmpTestInfo rtmpInfo)
            {
                _rtmpInfo = rtmpInfo;
                Logger.WriteLineInfo("Rtmp pull Url:" + rtmpInfo.PullUrl);
                Logger.WriteLineInfo("Rtmp push Url:" + rtmpInfo.PushUrl);
            }
            else
            {
                throw new ArgumentException("Rtmp info is null");
            }
        }

        #endregion

        #region Public Method

        public void StartSpeedTest()
        {
            // The pusher constructor already builds both full-size bitmaps and allocates the frame
            // buffer, so this line does all the pixel work before anything is sent.
            _pusher = new TestPusher(_rtmpInfo.PushUrl);
            _player = new TestPlayer(_rtmpInfo.PullUrl);
            _player.DownloadSpeedChanged += OnDownloadSpeedChanged;
            // StartPush and StartPlay throw InvalidOperationException when their SDK handle cannot
            // be opened. On other failures they log and return, so a started test can end up with
            // only one side running.
            _pusher.StartPush();
            _player.StartPlay();
        }

        public void StopSpeedTest()
        {
            // Each side is checked for null, so calling this before StartSpeedTest, or twice, does
            // nothing.
            if (_player != null)
            {
                _player.StopPlay();
                // Unsubscribing after StopPlay means no further speed reports reach
                // SpeedTestResultChanged once the player is released.
                _player.DownloadSpeedChanged -= OnDownloadSpeedChanged;
                _player = null;
            }

            if (_pusher != null)
            {
                _pusher.StopPush();
                // Dispose comes after StopPush: the handle is closed first, then the bitmaps,
                // image descriptor and frame buffer are freed.
                _pusher.Dispose();
                _pusher = null;
            }
        }

        #endregion

        #region Event Callback

        /// <summary>
        /// e is already in KB/s, because TestPlayer.EventCallback divided the SDK's value by 1024.
        /// </summary>
        private void OnDownloadSpeedChanged(object sender, float e)
        {
            Logger.WriteLineInfo($"Rtmp download speed:{e} KB/s");
            SpeedTestResultChanged?.Invoke(this, e);
        }

        #endregion

        #region TestPusher

        //推流器，用来发送rtmp流
        private class TestPusher : IDisposable
        {
            private const string Tag = nameof(TestPusher);

            private IntPtr _pusherhandler;      //推流器的句柄
            private string _url;                //推流URL
            private NT.NT_PB_Image[] _images;   //推送图片的时候用到的图像对象
            private IntPtr _frameData;          //帧数据指针，用于填充图像对象中的plane_[0]
            /// <summary>
            /// Holds _width * _height * 4, which is 1920 * 1080 * 4 = 8,294,400 bytes.
            /// </summary>
            private int _datalength;            //图像数据字节数

            /// <summary>
            /// Passed to the SDK in SetCommonOption; the post loop's real pace comes from its own
            /// 35 ms delay.
            /// </summary>
            private uint _frameRate = 20;
            private int _width = 1920;
            private int _height = 1080;

            private CancellationTokenSource _tokenSource;
            private Task _postTask;
            private Bitmap _redBitmap;
            private Bitmap _blueBitmap;
            /// <summary>
            /// Covers the whole bitmap so that LockBits exposes every pixel.
            /// </summary>
            private Rectangle _rect;

            public TestPusher(string pushUrl)
            {
                _url = pushUrl;
                // Images and bitmaps are built before any handle exists, and Dispose frees them
                // whether or not publishing ever started.
                InitImages();
            }

            public void StartPush()
            {
                if (string.IsNullOrEmpty(_url))
                {
                    Logger.WriteLineError($"[{Tag}] Url is Empty");
                    return;
                }

                // OpenPublisherHandle returns true when a handle is already open, and it throws
                // rather than returning false when opening fails.
                if (!OpenPublisherHandle())
                {
                    Logger.WriteLineError($"[{Tag}] Open Publisher Handler Fail");
                    return;
                }

                // Options are applied to the open handle before the URL is set and publishing
                // starts.
                SetCommonOption();

               

                if (Environment.Is64BitProcess)
                {
                    NT.NTSmartPublisherSDK_x64.NT_PB_SetURL(_pusherhandler, _url, IntPtr.Zero);
                }
                else
                {
                    NT.NTSmartPublisherSDK_x86.NT_PB_SetURL(_pusherhandler, _url, IntPtr.Zero);
                }

                var ret = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_StartPublisher(_pusherhandler, IntPtr.Zero) : NT.NTSmartPublisherSDK_x86.NT_PB_StartPublisher(_pusherhandler, IntPtr.Zero);

                // A nonzero result means failure. The handle is closed and zeroed so that StopPush
                // does not stop or close it again.
                if (ret != 0)
                {
                    Logger.WriteLineError($"[{Tag}] Start Publisher Fail");
                    if (Environment.Is64BitProcess)
                    {
                        NT.NTSmartPublisherSDK_x64.NT_PB_Close(_pusherhandler);
                    }
                    else
                    {
                        NT.NTSmartPublisherSDK_x86.NT_PB_Close(_pusherhandler); 
                    }
                    _pusherhandler = IntPtr.Zero;
                    return;
                }

                // Frames are posted only after publishing has started successfully.
                StartPostThread();
                
            }


            public void StopPush()
            {
                // Cancelling lets the post loop exit at its next check, within about one 35 ms
                // delay plus one post.
                _tokenSource?.Cancel();
                try
                {
                    // Waiting ensures no frame is being posted while the handle is closed below.
                    // An AggregateException from the task, such as cancellation before it ran, is
                    // ignored.
                    _postTask?.Wait();
                }
                catch (AggregateException)
                {
                }
                _postTask = null;

                // The handle is zero when StartPush never opened one or closed it after a failed
                // start, and in both cases there is nothing to stop.
                if (_pusherhandler != IntPtr.Zero)
                {
                    if (Environment.Is64BitProcess)
                    {
                        NT.NTSmartPublisherSDK_x64.NT_PB_StopPublisher(_pusherhandler);
                    }
                    else
                    {
                        NT.NTSmartPublisherSDK_x86.NT_PB_StopPublisher(_pusherhandler);
                    }

                    if (Environment.Is64BitProcess)
                    {
                        NT.NTSmartPublisherSDK_x64.NT_PB_Close(_pusherhandler);
                    }
                    else
                    {
                        NT.NTSmartPublisherSDK_x86.NT_PB_Close(_pusherhandler);
                    }
                    _pusherhandler = IntPtr.Zero;
                }
            }


            private void InitImages()
            {
                // The SDK allocates the image descriptor, and a managed copy is edited here. That
                // copy, held in _images, is what gets posted and later handed to NT_PB_FreeImage.
                var imageOpt = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_AllocateImage() : NT.NTSmartPublisherSDK_x86.NT_PB_AllocateImage();

                NT.NT_PB_Image image = (NT.NT_PB_Image)Marshal.PtrToStructure(imageOpt, typeof(NT.NT_PB_Image));
                _datalength = _width * _height * 4;
                // Allocated once and reused for every frame; PosterLayerImage overwrites it in
                // place.
                _frameData = Marshal.AllocHGlobal(_datalength);

                image.cb_size_ = 0;
                image.format_ = 2;
                image.width_ = _width;
                image.height_ = _height;
                image.timestamp_ = 0;
                // Plane 0 points at the shared unmanaged buffer, so posting a new frame only means
                // refilling that buffer.
                image.plane_[0] = _frameData;
                // The stride is one row of 32-bit pixels: 1920 * 4 = 7680 bytes.
                image.stride_[0] = _width * 4;
                image.plane_size_[0] = _width * _height * 4;

                // cb_size_ is filled last, from the marshalled size of the finished struct.
                image.cb_size_ = (uint)Marshal.SizeOf(image);
                _images = new NT.NT_PB_Image[] { image };

                _rect = new Rectangle(0, 0, _width, _height);
                _redBitmap = new Bitmap(_width, _height);
                _blueBitmap = new Bitmap(_width, _height);

                // Every eighth column (0, 8, 16, ...) gets the stripe colour, giving 240 one-pixel
                // stripes across 1920 columns. SetPixel runs 2,073,600 times for each bitmap.
                for (var i = 0; i < _width; ++i)
                {
                    for (var j = 0; j < _height; ++j)
                    {
                        if (i % 8 == 0)
                        {
                            _redBitmap.SetPixel(i, j, Color.Green);
                            _blueBitmap.SetPixel(i, j, Color.Orange);
                        }
                        else
                        {
                            _redBitmap.SetPixel(i, j, Color.Red);
                            _blueBitmap.SetPixel(i, j, Color.Blue);
                        }
                    }
                }
            }

            private bool OpenPublisherHandle()
            {
                if (_pusherhandler != IntPtr.Zero)
                {
                    return true;
                }

                uint videoType = 3;
                uint audioType = 0;

                var ret = Environment.Is64BitProcess
                    ? NT.NTSmartPublisherSDK_x64.NT_PB_Open(ref _pusherhandler, videoType, audioType, 0,
                        IntPtr.Zero)
                    : NT.NTSmartPublisherSDK_x86.NT_PB_Open(ref _pusherhandler, videoType, audioType, 0,
                        IntPtr.Zero);
                
                // A nonzero result throws, so callers see an exception rather than a false return.
                if (ret != 0)
                {
                    throw new InvalidOperationException("Open pusher failed.");
                }

                return true;
            }


            private void SetCommonOption()
            {
                // Without an open handle no options are set.
                if (_pusherhandler == IntPtr.Zero)
                {
                    return;
                }

                // The layer covers the whole 1920x1080 frame starting at the origin.
                NT.NT_PB_ExternalVideoFrameLayerConfig config = new NT.NT_PB_ExternalVideoFrameLayerConfig
                {
                    base_ = {
                        type_ = 5,
                        index_ = 0,
                        enable_ = 1,
                        region_ = {
                            x_ = 0,
                            y_ = 0,
                            width_ = _width,
                            height_ = _height
                        }
                    }
                };

                // offset_ and cb_size_ come from the marshalled layout, so they match what
                // StructureToPtr writes below.
                config.base_.offset_ = Marshal.OffsetOf(config.GetType(), "base_").ToInt32();
                config.base_.cb_size_ = (uint)Marshal.SizeOf(config);

                // The config is copied into an unmanaged buffer because NT_PB_AddLayerConfig takes
                // a pointer to it.
                IntPtr layerConfig = Marshal.AllocHGlobal(Marshal.SizeOf(config));
                Marshal.StructureToPtr(config, layerConfig, false);

                if (Environment.Is64BitProcess)
                {
                    NT.NTSmartPublisherSDK_x64.NT_PB_SetFrameRate(_pusherhandler, _frameRate);
                    NT.NTSmartPublisherSDK_x64.NT_PB_SetVideoBitRate(_pusherhandler, 3000);
                    NT.NTSmartPublisherSDK_x64.NT_PB_SetVideoMaxBitRate(_pusherhandler, 3500);

                    NT.NTSmartPublisherSDK_x64.NT_PB_SetVideoEncoderProfile(_pusherhandler, 1);
                    NT.NTSmartPublisherSDK_x64.NT_PB_SetVideoEncoderSpeed(_pusherhandler, 3);

                    // The test stream is set to muted; only video frames are posted.
                    NT.NTSmartPublisherSDK_x64.NT_PB_SetMute(_pusherhandler, 1);
                    NT.NTSmartPublisherSDK_x64.NT_PB_AddLayerConfig(_pusherhandler, 0, layerConfig, 5, 0, IntPtr.Zero);
                }
                else
                {
                    NT.NTSmartPublisherSDK_x86.NT_PB_SetFrameRate(_pusherhandler, _frameRate);
                    NT.NTSmartPublisherSDK_x86.NT_PB_SetVideoBitRate(_pusherhandler, 3000);
                    NT.NTSmartPublisherSDK_x86.NT_PB_SetVideoMaxBitRate(_pusherhandler, 3500);

                    NT.NTSmartPublisherSDK_x86.NT_PB_SetVideoEncoderProfile(_pusherhandler, 1);
                    NT.NTSmartPublisherSDK_x86.NT_PB_SetVideoEncoderSpeed(_pusherhandler, 3);

                    NT.NTSmartPublisherSDK_x86.NT_PB_SetMute(_pusherhandler, 1);
                    NT.NTSmartPublisherSDK_x86.NT_PB_AddLayerConfig(_pusherhandler, 0, layerConfig, 5, 0, IntPtr.Zero);
                }
            }

            private void StartPostThread()
            {
                // A loop still running from an earlier start is cancelled before its source is
                // replaced.
                if (_tokenSource != null && !_tokenSource.IsCancellationRequested)
                {
                    _tokenSource.Cancel();
                }

                _tokenSource = new CancellationTokenSource();

                // count flips between 0 and 1, so frames go red, blue, red, blue and so on.
                int count = 0;   // 用于红蓝色块处理

                // With a 35 ms pause between posts, at most about 28 frames per second are posted
                // (1000 / 35 ≈ 28.6), and fewer when posting itself takes time.
                _postTask = Task.Run(async () =>
                {
                    while (!_tokenSource.IsCancellationRequested)
                    {
                        if (count == 0)
                        {
                            PosterLayerImage(_redBitmap);
                            count++;
                        }
                        else
                        {
                            PosterLayerImage(_blueBitmap);
                            count = 0;
                        }
                        await Task.Delay(35);
                    }
                }, _tokenSource.Token);
            }


            /// <summary>
            /// Copies the bitmap's pixels into the shared frame buffer, then posts the single image
            /// descriptor that points at it. SDK errors are only logged.
            /// </summary>
            private unsafe void PosterLayerImage(Bitmap bitmap)
            {
                if (_images == null || bitmap == null)
                {
                    return;
                }

                // Locking as 32bpp ARGB gives rows of width*4 bytes, the same layout that
                // stride_[0] and plane_size_[0] describe. One copy of _datalength bytes therefore
                // moves the whole frame.
                var bitmapData = bitmap.LockBits(_rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                // The copy must finish before UnlockBits, because Scan0 is valid only while the
                // bits are locked.
                Buffer.MemoryCopy(bitmapData.Scan0.ToPointer(), _frameData.ToPointer(), _datalength, _datalength);
                bitmap.UnlockBits(bitmapData);

                var ret = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_PostLayerImage(_pusherhandler, 0, 0, ref _images[0], 0, IntPtr.Zero) : NT.NTSmartPublisherSDK_x86.NT_PB_PostLayerImage(_pusherhandler, 0, 0, ref _images[0], 0, IntPtr.Zero);
                if (ret != 0)
                {
                    Logger.WriteLineError("Post Layer Image Error");
                }
            }


            /// <summary>
            /// Frees only the bitmaps, the image descriptor and the frame buffer. The publisher
            /// handle is released by StopPush, which StopSpeedTest calls first.
            /// </summary>
            public void Dispose()
            {
                _redBitmap?.Dispose();
                _blueBitmap?.Dispose();

                var result = Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_FreeImage(ref _images) : NT.NTSmartPublisherSDK_x86.NT_PB_FreeImage(ref _images);
                if (result != 0)
                {
                    Logger.WriteLineError("Free Image failed.");
                }
                _images = null;

                if (_frameData != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(_frameData);
                    // Zeroing the pointer makes a second Dispose skip FreeHGlobal.
                    _frameData = IntPtr.Zero;
                }
            }
        }

        #endregion

        #region TestPlayer

        //播放器，用来拉rtmp流
        private class TestPlayer
        {
            private const string Tag = "TesstPlayer";
            /// <summary>
            /// Handle opened by OpenPlayerHandle and set back to zero whenever the player is
            /// closed, so StartPlay and StopPlay can tell whether one is open.
            /// </summary>
            private IntPtr _playerHandle;
            private string _url;
            /// <summary>
            /// Kept in a field so the delegate handed to the SDK stays referenced, and is not
            /// collected, for as long as the player may call it.
            /// </summary>
            private NT.SP_SDKEventCallBack _eventCallback;

            public event EventHandler<float> DownloadSpeedChanged;

            public TestPlayer(string pullUrl)
            {
                _url = pullUrl;
            }

            public void StartPlay()
            {
                if (string.IsNullOrEmpty(_url))
                {
                    Logger.WriteLineError($"[{Tag}] Url is Empty");
                    return;
                }

                if (!OpenPlayerHandle())
                {
                    Logger.WriteLineError($"[{Tag}] Open Publisher Handler Fail");
                    return;
                }

                // The options, including the event callback, are set before the URL and before
                // playback starts.
                SetCommonOption();

                var setUrlRet = Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetURL(_playerHandle, _url) : NT.NTSmartPlayerSDK_x86.NT_SP_SetURL(_playerHandle, _url);

                var ret = Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_StartPlay(_playerHandle) : NT.NTSmartPlayerSDK_x86.NT_SP_StartPlay(_playerHandle);

                // On failure the handle is closed and zeroed so StopPlay skips it.
                if (ret != 0)
                {
                    Logger.WriteLineError($"[{Tag}] Start Player Fail");
                    var closeRet = Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_Close(_playerHandle) : NT.NTSmartPlayerSDK_x86.NT_SP_Close(_playerHandle);
                    if (closeRet != 0)
                    {
                        Logger.WriteLineError("Close player failed.");
                    }
                    _playerHandle = IntPtr.Zero;
                }
            }


            public void StopPlay()
            {
                if (_playerHandle != IntPtr.Zero)
                {
                    var stopResult = Environment.Is64BitProcess
                        ? NT.NTSmartPlayerSDK_x64.NT_SP_StopPlay(_playerHandle)
                        : NT.NTSmartPlayerSDK_x86.NT_SP_StopPlay(_playerHandle);
                    // The handle is zeroed even when closing fails, so a later StopPlay or
                    // StartPlay treats the player as closed.
                    var closeResult = Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_Close(_playerHandle) : NT.NTSmartPlayerSDK_x86.NT_SP_Close(_playerHandle);
                    if (closeResult != 0)
                    {
                        Logger.WriteLineError("Close player failed.");
                    }
                    _playerHandle = IntPtr.Zero;
                }
            }


            /// <summary>
            /// Returns true at once when a handle is already open; a failed open throws instead of
            /// returning false.
            /// </summary>
            private bool OpenPlayerHandle()
            {
                if (_playerHandle != IntPtr.Zero)
                {
                    return true;
                }

                var ret = Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_Open(out _playerHandle, IntPtr.Zero, 0, IntPtr.Zero) : NT.NTSmartPlayerSDK_x86.NT_SP_Open(out _playerHandle, IntPtr.Zero, 0, IntPtr.Zero);
                if (ret != 0)
                {
                    throw new InvalidOperationException("Open player failed.");
                }

                return true;
            }


            private void SetCommonOption()
            {
                // The field is assigned before registration, so the SDK receives the same delegate
                // instance that the field keeps alive.
                _eventCallback = EventCallback;

                if (Environment.Is64BitProcess)
                {
                    NT.NTSmartPlayerSDK_x64.NT_SP_SetFastStartup(_playerHandle, 1);                           // 秒开设置
                    NT.NTSmartPlayerSDK_x64.NT_SP_SetLowLatencyMode(_playerHandle, 1);                        // 超低延时播放模式
                    NT.NTSmartPlayerSDK_x64.NT_SP_SetBuffer(_playerHandle, 800);
                    // Turns on download speed reporting, which reaches EventCallback.
                    NT.NTSmartPlayerSDK_x64.NT_SP_SetReportDownloadSpeed(_playerHandle, 1, 1);
                    NT.NTSmartPlayerSDK_x64.NT_SP_SetEventCallBack(_playerHandle, IntPtr.Zero, _eventCallback);
                }
                else
                {
                    NT.NTSmartPlayerSDK_x86.NT_SP_SetFastStartup(_playerHandle, 1);                           // 秒开设置
                    NT.NTSmartPlayerSDK_x86.NT_SP_SetLowLatencyMode(_playerHandle, 1);                        // 超低延时播放模式
                    NT.NTSmartPlayerSDK_x86.NT_SP_SetBuffer(_playerHandle, 800);
                    NT.NTSmartPlayerSDK_x86.NT_SP_SetReportDownloadSpeed(_playerHandle, 1, 1);
                    NT.NTSmartPlayerSDK_x86.NT_SP_SetEventCallBack(_playerHandle, IntPtr.Zero, _eventCallback);
                }
            }

            private void EventCallback(IntPtr handle, IntPtr userData, uint eventId, long param1, long param2, ulong param3, string param4, string param5, IntPtr param6)
            {
                // Only this one event id is acted on; every other event is ignored.
                if (eventId == 16777361u)
                {
                    // param1 is truncated to int and divided by 1024 to give the KB/s value logged
                    // upstream; 524288 becomes 512.
                    int downloadSpeed = (int)param1;
                    DownloadSpeedChanged?.Invoke(this, downloadSpeed / 1024f);
                }
            }
        } 
           
        #endregion
    }
}
