/*
 * Drives the live page of a terminal: a main video for the device stream, a deputy video for its
 * camera, and a LiveArea that holds one player for the terminal shown. The constructor prepares
 * both videos for the given terminal and subscribes to the live-US manager's LiveUrlActived event.
 * Selecting a different online terminal tears down the current players and asks the manager to
 * play that terminal's video. Stream URLs then arrive through the event, which routes each one to
 * the main or deputy video by channel description and makes that video visible. Closing or
 * disposing unsubscribes and releases both players, the LiveArea players and the terminal video.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels
{
    /// <summary>
    /// 终端视频页Model
    /// </summary>
    public class LivePageViewModel : TerminalsBaseViewModel, ITerminalVideoPageViewModel
    {
        private readonly ILiveUSManager _liveUsManager;
        private readonly IPlatformManager _platformManager;
        private TerminalViewModel _selectedTerminal;
        private bool _isExpander;
        private bool _isRecording;

        /// <summary>
        /// 主视频, 即是设备视频
        /// </summary>
        public LiveVideoViewModel MainVideoViewModel { get; }

        /// <summary>
        /// 辅视频, 即是摄像头视频
        /// </summary>
        public LiveCameraViewModel DeputyVideoViewModel { get; }

        /// <summary>
        /// The player of the terminal being shown, live once its addresses arrive.
        /// </summary>
        public LiveAreaViewModel LiveArea { get; } = new LiveAreaViewModel();

        /// <summary>
        /// Whether the window is recording the live picture.
        /// </summary>
        public bool IsRecording
        {
            get => _isRecording;
            set
            {
                // Change notification is raised on every set, even when the value is unchanged.
                _isRecording = value;
                this.OnPropertyChanged(() => IsRecording);
            }
        }

        /// <summary>
        /// 当前选中的终端
        /// </summary>
        public TerminalViewModel SelectedTerminal
        {
            get => _selectedTerminal;
            set
            {
                // Reselecting the same terminal, a null value or an offline terminal is ignored,
                // leaving both the selection and the playing video unchanged.
                if (_selectedTerminal == value)
                    return;

                if (value == null)
                    return;

                if (value.IsTerminalOnline == false)
                    return;


                _selectedTerminal = value;
                OnPropertyChanged(nameof(SelectedTerminal));
                // The field is assigned first because SwitchTerminalVideo builds the new LiveArea
                // player from _selectedTerminal. The call is async void and is not awaited.
                SwitchTerminalVideo(value.CurrentTerminalInfo.Id, value.CurrentTerminalInfo.TerminalDisplayName);
            }
        }

        /// <summary>
        /// 展开终端列表Command
        /// </summary>
        public ICommand ExpandLiveListCommand { get; }

        /// <summary>
        /// 折叠终端列表Command
        /// </summary>
        public ICommand CollapseLiveListCommand { get; }

        /// <summary>
        /// 终端列表是否展开
        /// </summary>
        public bool IsExpander
        {
            get => _isExpander;
            set
            {
                _isExpander = value;
                this.OnPropertyChanged(() => IsExpander);
            }
        }

        /// <summary>
        /// 切换终端和摄像头
        /// </summary>
        public ICommand SwitchTerminalAndCameraCommand { get; }

        /// <summary>
        /// ctor
        /// </summary>
        public LivePageViewModel(string terminalId, string description)
        {
            this.IsExpander = true;
            this.Description = description;

            this.ExpandLiveListCommand = new RelayCommand(() => { this.IsExpander = true; });
            this.CollapseLiveListCommand = new RelayCommand(() => { this.IsExpander = false; });
            // Only the main video offers a retry button, and the camera video starts with an empty
            // description.
            this.MainVideoViewModel = new LiveVideoViewModel(terminalId, description, ChannelDescription.TerminalChannel) { IsShowRetryButton = true };
            this.DeputyVideoViewModel = new LiveCameraViewModel(terminalId, "", ChannelDescription.CameraChannel);                       

            // The field is set directly, bypassing the setter, so no video switch starts here and
            // no online check is made. If the id is not in Terminals, the field is null.
            this._selectedTerminal = Terminals.FirstOrDefault(t => t.CurrentTerminalInfo.Id == terminalId);
            this._liveUsManager = AppManager.Instance.GetManager<ILiveUSManager>();
            // When the terminal is not in the list, the player gets a TerminalInfo built from only
            // the id and description passed in.
            this.LiveArea.LivePlayers.Add(new TerminalPlayerViewModel(this._selectedTerminal?.CurrentTerminalInfo ?? new TerminalInfo { Id = terminalId, Description = description }));
            // This handler is removed again in ClearPlayerResources.
            this._liveUsManager.LiveUrlActived += OnLiveUrlActived;

            this._platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            // On mobile logins neither video starts full screen and SwitchTerminalAndCameraCommand
            // stays null. Any other login source gets the command.
            if (this._platformManager.LoginSource == LoginSource.MobileDevice) {
                this.MainVideoViewModel.IsFullScreen = false;
                this.DeputyVideoViewModel.IsFullScreen = false;
            }
            else {
                this.SwitchTerminalAndCameraCommand = new RelayCommand(this.SwitchTerminalAndCameraLive);
            }
        }

        /// <summary>
        /// 切换终端视频
        /// </summary>
        private async void SwitchTerminalVideo(string terminalId, string description)
        {
            try
            {
                // stop video
                this.DeputyVideoViewModel.IsVisible = false;
                // The old streams are stopped and their players disposed before a player for the
                // new terminal is added, so LiveArea holds exactly one player afterwards.
                this.DeputyVideoViewModel.CloseVideoPlayer();
                this.MainVideoViewModel.CloseVideoPlayer();
                this.LiveArea.LivePlayers.ForEach(p => p.Dispose());
                this.LiveArea.LivePlayers.Clear();
                this.LiveArea.LivePlayers.Add(new TerminalPlayerViewModel(this._selectedTerminal.CurrentTerminalInfo));

                // begin show new terminal livevideo loading...
                this.MainVideoViewModel.VideoStatus = ActivatorStatus.Loading;
                // Any login source other than PersonalComputer, mobile included, puts the camera
                // video full screen on a switch.
                if (this._platformManager.LoginSource != LoginSource.PersonalComputer) {
                    this.DeputyVideoViewModel.IsFullScreen = true;
                }

                // The timeout callback marks the main video as failed. A false result shows the
                // main video in Fail state so the failure is visible, and true only updates its
                // description, because the URL itself arrives later through OnLiveUrlActived.
                if (await this._liveUsManager.PlayTerminalVideoAsync(terminalId, timeoutAction: () => { this.MainVideoViewModel.VideoStatus = ActivatorStatus.Fail; }))
                {
                    this.MainVideoViewModel.Description = description;
                }
                else
                {
                    this.MainVideoViewModel.IsVisible = true;
                    this.MainVideoViewModel.VideoStatus = ActivatorStatus.Fail;
                }
            }
            catch (Exception ex)
            {
                // As an async void method it cannot pass errors to a caller, so exceptions end
                // here and are logged.
                Logger.WriteLineInfo($"SwitchTerminalVideo ex:{ex}");
            }
        }

        /// <summary>
        /// 实时视频数据返回, 通知UI播放
        /// </summary>
        private void OnLiveUrlActived(object sender, IEnumerable<UrlNotification> e)
        {
            // Only the first notification for each channel is used, and either, both or neither
            // may be present in one batch.
            UrlNotification terminalNotification = e.FirstOrDefault(c => c.Description == ChannelDescription.TerminalChannel);
            if (terminalNotification != null)
            {
                Logger.WriteLineInfo($"terminal[{terminalNotification.Id}] url[{terminalNotification.LiveUrl}] arrived, status[{terminalNotification.OpenStatus}]");

                // The URL is set on the thread that raised the event, while the change in
                // visibility is run through MainDispatcher.Invoke.
                this.MainVideoViewModel.LiveUrl = terminalNotification.LiveUrl;

                if (this.MainVideoViewModel.IsVisible == false)
                {
                    this._platformManager.MainDispatcher.Invoke(() =>
                    {
                        this.MainVideoViewModel.IsVisible = true;
                    });
                }
            }

            UrlNotification cammeraNotification = e.FirstOrDefault(c => c.Description == ChannelDescription.CameraChannel);
            if (cammeraNotification != null)
            {
                Logger.WriteLineInfo($"cammera[{cammeraNotification.Id}] url[{cammeraNotification.LiveUrl}] arrived, status[{cammeraNotification.OpenStatus}]");

                this.DeputyVideoViewModel.LiveUrl = cammeraNotification.LiveUrl;

                if (this.DeputyVideoViewModel.IsVisible == false)
                {
                    this._platformManager.MainDispatcher.Invoke(() =>
                    {
                        // Unlike the main video, the camera video is put into Loading state as it
                        // becomes visible.
                        this.DeputyVideoViewModel.VideoStatus = ActivatorStatus.Loading;
                        this.DeputyVideoViewModel.IsVisible = true;
                    });
                }
            }
        }

        /// <summary>
        /// 切换终端和摄像头
        /// </summary>
        private void SwitchTerminalAndCameraLive(object args)
        {
            // Swaps which video is full screen only when the clicked one is not already full
            // screen. For example, clicking the camera video while it is not full screen gives
            // deputy true and main false, and a second click changes nothing.
            if (args is LiveVideoViewModel && !MainVideoViewModel.IsFullScreen)
            {
                MainVideoViewModel.IsFullScreen = true;
                DeputyVideoViewModel.IsFullScreen = false;
            }
            else if (args is LiveCameraViewModel && !DeputyVideoViewModel.IsFullScreen)
            {
                DeputyVideoViewModel.IsFullScreen = true;
                MainVideoViewModel.IsFullScreen = false;
            }
        }

        /// <summary>
        /// 关闭页面
        /// </summary>
        protected override async void OnClosedRequest()
        {
            // Cleanup is awaited before the base class handles the close.
            await ClearPlayerResources();
            base.OnClosedRequest();
        }

        /// <summary>
        /// 关闭播放器, 清理资源
        /// </summary>
        private async Task ClearPlayerResources()
        {
            // The event handler is removed first so that URLs arriving late are not pushed into
            // players that are being closed.
            this._liveUsManager.LiveUrlActived -= OnLiveUrlActived;
            MainVideoViewModel.CloseVideoPlayer();
            DeputyVideoViewModel.CloseVideoPlayer();
            LiveArea.LivePlayers.ForEach(p => p.Dispose());
            // The manager's terminal video is closed last, after the local players are released.
            await this._liveUsManager.CloseTerminalVideoAsync();
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public override async void Dispose()
        {
            // Runs the same cleanup as OnClosedRequest before the base class disposes.
            await ClearPlayerResources();
            base.Dispose();
        }
    }
}
