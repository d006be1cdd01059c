/*
 * Plays the live video of the terminal chosen on the course page. ChangTerminal closes the current
 * player, asks the teaching manager to switch terminals, and then waits up to 15 seconds on a pool
 * thread for a URL notification. OnLiveUrlActived, fed by the live manager's LiveUrlActived event,
 * takes the terminal-channel URL, releases that wait, stores LiveUrl and makes the view visible.
 * RetryPlay repeats the last switch.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    class LiveUsViewModel : LiveVideoViewModelBase
    {
        private readonly ITeachingManager _teachingManager;
        private readonly ILiveUSManager _liveUsManager;
        private readonly IPlatformManager _platformManager;
        private TerminalViewModel _currentTerminal;
        /// <summary>
        /// Starts unsignalled; it is reset at the start of each switch and set by each
        /// terminal-channel notification, so only a notification that arrives after the reset ends
        /// the wait.
        /// </summary>
        private readonly AutoResetEvent _waitLive = new AutoResetEvent(false);

        public LiveUsViewModel()
        {
            _teachingManager = AppManager.Instance.GetManager<ITeachingManager>();
            _liveUsManager = AppManager.Instance.GetManager<ILiveUSManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();

            _liveUsManager.LiveUrlActived += OnLiveUrlActived;
        }


        public override void Dispose()
        {
            _liveUsManager.LiveUrlActived -= OnLiveUrlActived;
            base.Dispose();
        }

        private void OnLiveUrlActived(object sender, global::System.Collections.Generic.IEnumerable<UrlNotification> e)
        {
            // 课程大屏
            var curUrl = e.FirstOrDefault(c => c.Description == ChannelDescription.TerminalChannel);
            // Only the first terminal-channel entry is used; notifications that carry only other
            // channels are ignored.
            if (curUrl != null)
            {
                _waitLive.Set();
                Logger.WriteLineInfo($"US training terminal[{curUrl.Id}] url[{curUrl.LiveUrl}] arrived, status[{curUrl.OpenStatus}]");
                LiveUrl = curUrl.LiveUrl;
                if (!IsVisible)
                {
                    // IsVisible is changed through the main dispatcher, while LiveUrl is assigned
                    // on the thread that raised the event.
                    _platformManager.MainDispatcher.Invoke(() => { IsVisible = true; });
                }
            }
        }
        public override void RetryPlay()
        {
            // Replays the last terminal; if none was ever chosen, ChangTerminal returns at once.
            ChangTerminal(_currentTerminal);
        }
        public async void ChangTerminal(TerminalViewModel terminal)
        {
            try
            {
                if (terminal == null)
                {
                    return;
                }
                _waitLive.Reset();
                CloseVideoPlayer();
                _currentTerminal = terminal;
                VideoStatus = ActivatorStatus.Loading;
                // A refused switch sets Fail but still falls through to the wait, which can time
                // out and set Fail again.
                if (await _teachingManager.ChangeTerminalAsync(terminal.Id) == false)
                {
                    Logger.WriteLineWarn($"Play terminal Id in teaching view: {terminal.Id} is failed");
                    VideoStatus = ActivatorStatus.Fail;
                }
                await Task.Run(() =>
                {
                    // Blocks a pool thread, not the UI thread, for at most 15000 ms; a timeout
                    // sets Fail, while an arriving URL leaves VideoStatus untouched here.
                    if (_waitLive?.WaitOne(15000) == false)
                    {
                        Logger.WriteLineInfo($"US course ChangeTerminalAsync timeout, terminal id[{terminal?.Id}]");
                        VideoStatus = ActivatorStatus.Fail;
                    }
                });
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"US course ChangTerminal ex:{ex}");
            }
        }
    }
}
