/*
 * Manages a local live-video link. It starts a local RtmpServer.exe process, locates a VBox
 * device, asks the VBox over HTTP to push an RTMP stream to this machine's IP, and plays that
 * stream through a live player bound to a local RTMP URL. Each received frame is passed to
 * RealTimeStatusWatcher and raised again as VideoFrameReceived; the watcher's refresh cases stop
 * playback or report the local-mode state through LocalMiningModeStateReceived. StartRtmpServer
 * runs its steps in order and returns false at the first one that fails. Logoff and connection
 * replacement both end in CloseRtmpServer, and _cacheUrl carries the VBox address from one start
 * request to the next stop request.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Client;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Community;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo;
using Alsaren.vCloud.Push.Configuration;

namespace vCloud.Windows.CartSystem
{
    public class RealTimeVideoManager : IRealTimeVideoManager
    {
        private readonly IVBoxControlManager _vBoxControlManager;
        private readonly ILiveVideoPlayer _livePlayer;

        private readonly ILoginManager _loginManager;
        private IPlatformManager PlatformManager;
        private ISystemManager _systemManager;
        /// <summary>
        /// Address the VBox is told to push to. GetLocalIp sets it, and a non-empty "RtmpIp"
        /// parameter takes priority over the address reported by the network.
        /// </summary>
        private string _ip;
        private string _url;
        private string _storageFolder;
        private HttpClient _httpClient = null;
        private IvCloudClientManager _vCloudClientManager;
        /// <summary>
        /// VBox base URL of the last start request. A stop request is sent only while this is
        /// non-empty, and it is cleared once the VBox answers 200 OK.
        /// </summary>
        private string _cacheUrl;

        /// <summary>
        /// 用于实时状态各种事件处理
        /// </summary>
        public RealTimeStatusWatcher RealTimeStatusWatcher { get; }

        public event EventHandler<VideoFrameData> VideoFrameReceived;

        public event EventHandler<bool> LocalMiningModeStateReceived;

        public event Action OnLocalMiningClose;

        private string realTimeVideo = "realtimevideo";

        /// <summary>
        /// Managers are resolved from AppManager here, so they must already be registered when this
        /// manager is created.
        /// </summary>
        public RealTimeVideoManager()
        {
            _vBoxControlManager = AppManager.Instance.GetManager<IVBoxControlManager>();
            _systemManager = AppManager.Instance.GetManager<ISystemManager>();
            PlatformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _loginManager = AppManager.Instance.GetManager<ILoginManager>();
            _httpClient = new HttpClient();

            _loginManager.Logoff += OnLogoff;
            _url = "rtmp://127.0.0.1/live/" + realTimeVideo;
            _livePlayer = PlatformManager.LivePlayManager.ApplyPlayer(_url);
            _livePlayer.VideoFrameReceived += OnVideoFrameReceived;

            RealTimeStatusWatcher = new RealTimeStatusWatcher();
            RealTimeStatusWatcher.RefreshCaseHappened += OnRefreshCaseHappened;
            _vCloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            _vCloudClientManager.ConnectionReplaced += OnConnectionReplacing;
        }

        /// <summary>
        /// CloseRtmpServer catches its own exceptions and returns false, so this handler discards
        /// that result.
        /// </summary>
        private async void OnConnectionReplacing(object sender, EventArgs e)
        {
            await CloseRtmpServer();
        }

        private void OnRefreshCaseHappened(object sender, RefreshStatus e)
        {
            switch (e)
            {
                // A disconnected VBox stops playback if it is running and reports local mode as
                // off. Refresh cases not listed here are ignored.
                case RefreshStatus.VBoxDisConnect:// vbox掉线
                    if (_livePlayer.IsPlaying)
                    {
                        _livePlayer.Stop();
                    }
                    OnLocalMiningModeState(false);
                    break;

                case RefreshStatus.LocalModeEstablished: // 进入本地模式成功
                    OnLocalMiningModeState(true);
                    break;

                case RefreshStatus.IntoLocalModeWaitQueue:
                    Logger.WriteLineError($"调用API");
                    // Restarts the watcher with the same false argument that StartRtmpServer
                    // passes.
                    RealTimeStatusWatcher.Start(false);
                    break;
            }
        }

        /// <summary>
        /// 设置是否开启自动重试
        /// </summary>
        /// <param name="isRetry"></param>
        public void SetAutoRetry(bool isRetry)
        {
            RealTimeStatusWatcher.SetAutoRetry(isRetry);
        }

        private async void OnLogoff(object sender, LogOffArgs e)
        {
            await CloseRtmpServer();
        }

        private void GetLocalIp()
        {
            var internetManager = AppManager.Instance.GetManager<IInternetConnectManager>();
            // The null-conditional chain leaves _ip null when there is no outside network or no
            // address. The parameter check below can still fill it.
            _ip = internetManager.OutSideNetwork?.IpAddress?.Value;
            Logger.WriteLineInfo($"GetLocalIp iInternetConnectManager.OutSideNetwork.IpAddress.Value:{_ip} ");
            var paramter = _systemManager.GetParameter<StringParameter>("RtmpIp");
            if (paramter != null && !string.IsNullOrEmpty(paramter.Value))
            {
                _ip = paramter.Value;
                Logger.WriteLineInfo($"GetLocalIp ParameterConstant.RtmpIp:{_ip} ");
            }
        }

        public void LoadDataBeforeShowMainPage()
        {
            try
            {
                Logger.WriteLineInfo("Begin CreateNewExamManager OnLogin ");
                // Only the account-specific folder path is computed here. Any exception is logged
                // and not rethrown.
                _storageFolder = Path.Combine(PlatformManager.AccountIdFolder, "RealTimeVideo");

                Logger.WriteLineInfo("End CreateNewExamManager OnLogin ");
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"CreateNewExamManager LoadDataBeforeShowMainPage ex:{ex}.");
            }
        }

        ~RealTimeVideoManager()
        {
            // Detaches from the player's frame event when this object is finalized.
            _livePlayer.VideoFrameReceived -= OnVideoFrameReceived;
        }

        private void OnVideoFrameReceived(object sender, VideoFrameData e)
        {
            // Every frame notifies the watcher first, then forwards the same frame data to
            // subscribers with this manager as the sender.
            RealTimeStatusWatcher.Watch();
            VideoFrameReceived?.Invoke(this,e);
        }
        

        /// <summary>
        /// 启动RTMP服务器
        /// </summary>
        /// <returns></returns>
        public async Task<bool> StartRtmpServer()
        {
            try
            {
                // The server is expected in an RtmpServer subfolder of the application base
                // directory. A missing file fails before any device search.
                var rtmpServerPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"RtmpServer\RtmpServer.exe");
                if (!File.Exists(rtmpServerPath))
                {
                    Logger.WriteLineError($"RTMP Server Not Found!");
                    OnLocalMiningModeState(false);
                    return false;
                }

                var searchResult = await BeginSearchVBoxDevices();
                if (!searchResult)
                {
                    Logger.WriteLineError($"BeginSearchVBoxDevices fail!");
                    OnLocalMiningModeState(false);
                    return false;
                }

                Process process = new Process();
                process.StartInfo = new ProcessStartInfo()
                {
                    FileName = rtmpServerPath,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = false,
                    RedirectStandardError = false,
                    WindowStyle = ProcessWindowStyle.Normal
                };

                // A new process is started only when no process named RtmpServer is running, so an
                // instance that is already running is reused.
                if (!IsExistRtmpApp())
                {
                    var rev = process.Start();

                    if (!rev)
                    {
                        Logger.WriteLineInfo("RealTimeVideoManager StartRtmpServer Start RtmpServer.exe fail");
                        OnLocalMiningModeState(false);
                        return false;
                    }
                }

                // The push is requested only after the device search and the server step have both
                // succeeded.
                if (!await StartRtmpPush())
                {
                    Logger.WriteLineError($"StartRtmpPush fail!");
                    OnLocalMiningModeState(false);
                    return false;
                }

                // Status watching starts only once the push request has succeeded.
                RealTimeStatusWatcher.Start(false);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception reports local mode as off and returns false, the same as each
                // explicit failure step above.
                Logger.WriteLineError($"RealTimeVideoManager StartRtmpServer error:{ex}");
                OnLocalMiningModeState(false);
                return false;
            }
        }

        /// <summary>
        /// 处理开启推送状态
        /// </summary>
        /// <param name="e"></param>
        public void OnLocalMiningModeState(bool e)
        {
            LocalMiningModeStateReceived?.Invoke(this, e);
        }

        public void OnLocalMiningCloseNotice()
        {
            OnLocalMiningClose?.Invoke();
        }

        public bool IsExistRtmpApp()
        {
            // Matches by process name only, so any process called RtmpServer counts, not just one
            // started by this class.
            var existProcess = Process.GetProcessesByName("RtmpServer");
            if (existProcess.Any())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 停止RTMP服务器
        /// </summary>
        /// <returns></returns>
        public async Task<bool> CloseRtmpServer()
        {
            try
            {
                // Each pass queries the processes again, stops the push, kills every match and
                // waits 500 ms. The loop repeats until none are left. It returns true at once when
                // nothing is running, and an exception from Kill ends it with false.
                while (true)
                {
                    var existApp = Process.GetProcessesByName("RtmpServer");
                    if (!existApp.Any())
                    {
                        break;
                    }

                    // Playback and the VBox push are stopped before the server processes are
                    // killed.
                    await StopRtmpPush();

                    foreach (var app in existApp)
                    {
                        app.Kill();
                    }

                    Thread.Sleep(500);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Close RtmpServer error:{ex}");
                return false;
            }

            return true;
        }


        void IDisposable.Dispose()
        {
        }


        public async Task<bool> BeginSearchVBoxDevices()
        {
            // When the VBox URL and IP are both already known, the search is skipped and this
            // counts as success.
            if (!string.IsNullOrEmpty(_vBoxControlManager.VBoxUrl) &&
                !string.IsNullOrEmpty(_vBoxControlManager.VBoxIp))
            {
                return true;
            }

            var localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            localDataManager.Get<Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.VBoxNetWork.VBoxNetWorkData>();
            // The saved network data supplies the search mode and the address passed to the
            // search.
            var vBoxNetWorkData = localDataManager
                .Get<Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.VBoxNetWork.VBoxNetWorkData>();

            var cancellationTokenSource = new CancellationTokenSource();
            bool isTimoutHappend = false;
            var cancelToken = cancellationTokenSource.Token;
            await Task.Run(() =>
            {
                try
                {
                    // If the search throws, the flag stays false and the method returns false.
                    isTimoutHappend = _vBoxControlManager.SearchvBox(vBoxNetWorkData.VBoxSearchMode,
                        cancelToken, vBoxNetWorkData.VBoxIpAddress);
                    Logger.WriteLineError(
                        $"RealTimeVideoManager BeginSearchVBoxDevices  Udp isTimoutHappend:{isTimoutHappend}");
                }
                catch (Exception e)
                {
                    Logger.WriteLineError($"BeginSearchVBoxDevices error:{e}");
                }
            }, cancelToken);
            // Only when SearchvBox returned true is the unique-id lookup run. Success then also
            // needs a non-empty UserName.
            if (isTimoutHappend)
            {
                var result = await _vBoxControlManager.GetUltrasoundUniqueIdAsync();
                if (!string.IsNullOrEmpty(result?.UserName))
                {
                    Logger.WriteLineInfo($"Search VBox Success,VBox:{result.UserName}");
                    return true;
                }

                Logger.WriteLineInfo("Search VBox Fial,VBox UserName is null.");

                return false;
            }
            else
            {
                return false;
            }
        }

        public async Task<bool> StartRtmpPush()
        {
            // Any push still recorded in _cacheUrl is stopped before a new one is requested from
            // the current VBoxUrl.
            await NoticeVBoxStopRtmpPush();
            var vboxRs = await NoticeVBoxStartRtmpPush(_vBoxControlManager.VBoxUrl);
            if (vboxRs)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 通知 VBox 开始推送
        /// </summary>
        /// <returns></returns>
        private async Task<bool> NoticeVBoxStartRtmpPush(string vBoxUrl)
        {
            try
            {
                // The frame rate defaults to 20 unless a "FrameRate" parameter exists.
                int fameRate = 20;
                var frameRateParameter =
                    _systemManager.GetParameter<IntParameter>("FrameRate");
                // The URL is cached before the IP check and the request, so a later stop is sent
                // to it even if this start fails.
                _cacheUrl = vBoxUrl;
                if (frameRateParameter != null)
                {
                    fameRate = frameRateParameter.Value;
                }

                GetLocalIp();
                if (string.IsNullOrEmpty(_ip))
                {
                    Logger.WriteLineInfo($"NoticeVBoxStartRtmpPush ip  is null,frameRate:{fameRate}");
                    return false;
                }

                Logger.WriteLineInfo($"NoticeVBoxStartRtmpPush ip :{_ip},frameRate:{fameRate}");

                // The query carries the push target and rate, for example
                // "{vBoxUrl}/api/RtmpControl/StartRtmpPush?ip={_ip}&frameRate=20".
                var result = await _httpClient.GetAsync($"{vBoxUrl}/api/RtmpControl/StartRtmpPush?ip={_ip}&frameRate={fameRate}");
                // Only 200 OK counts as success. The player is then stopped if needed and started
                // again so it picks up the new stream; any other status returns false and leaves
                // the player as it was.
                if (result != null && result.StatusCode == HttpStatusCode.OK)
                {
                    if (_livePlayer.IsPlaying)
                    {
                        _livePlayer.Stop();
                    }
                    _livePlayer.Play();
                    Logger.WriteLineInfo($"NoticeVBoxStartRtmpPush Success");
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"NoticeVBoxStartRtmpPush Error: {e}");
            }

            return false;
        }

        /// <summary>
        /// 通知 VBox 停止推送
        /// </summary>
        /// <returns></returns>
        private async Task NoticeVBoxStopRtmpPush()
        {
            // With no cached URL there is no known push to stop, so no request is sent.
            if (string.IsNullOrEmpty(_cacheUrl))
            {
                return;
            }
            try
            {
                var result = await _httpClient.GetAsync($"{_cacheUrl}/api/RtmpControl/StopRtmpPush");
                if (result != null && result.StatusCode == HttpStatusCode.OK)
                {
                    // Clearing the URL prevents a repeated stop request. On failure it is kept, so
                    // a later call retries against the same VBox.
                    _cacheUrl = "";
                    Logger.WriteLineInfo($"NoticeVBoxStopRtmpPush Success");
                    return;
                }

                Logger.WriteLineInfo($"NoticeVBoxStopRtmpPush fail");
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"NoticeVBoxStopRtmpPush Error: {e}");
            }
        }


        /// <summary>
        /// 停止推送
        /// </summary>
        /// <returns></returns>
        public async Task<bool> StopRtmpPush()
        {
            try
            {
                if (_livePlayer.IsPlaying)
                {
                    _livePlayer.Stop();
                }

                await NoticeVBoxStopRtmpPush();
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"StopRtmpPush Error:{e}");
                return false;
            }

            Logger.WriteLineError($"RealTimeVideoManager StopRtmpPush success");
            return true;
        }
    }
}
