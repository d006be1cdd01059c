/*
 * Plays and tracks live video from remote terminals for one signed-in account. The constructor
 * takes its collaborators from AppManager and subscribes to the live client's VideoOpend event and
 * the account's terminal-search event. PlayTerminalVideoAsync closes any stream already playing,
 * checks that the terminal is online, starts playback and then blocks on _waitLive for up to 15
 * seconds. OnVideoOpend stores the URLs that arrive and signals _waitLive, which ends that wait.
 * CloseTerminalVideoAsync also signals it, stops the stream and clears _playingTerminalId. Both
 * subscriptions are removed on dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Utilities;
using Alsaren.vCloud.Protocol.Messages.Client.Live;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.LiveUS
{
    class LiveUSManager : ClientManager, ILiveUSManager
    {
        /// <summary>
        /// Milliseconds PlayTerminalVideoAsync waits for a VideoOpend notification before it calls
        /// the timeout callback.
        /// </summary>
        private const int OverTime = 15000;
        /// <summary>
        /// Null or empty means no stream is recorded as playing. It is set only after a successful
        /// play request and cleared by CloseTerminalVideoAsync.
        /// </summary>
        private string _playingTerminalId;
        /// <summary>
        /// Stays null until the first terminal-search event, so Terminals returns null before then.
        /// </summary>
        private List<TerminalInfo> _terminals;
        private ActivatorStatus _videoStatus;
        private readonly IvCloudClientManager _vCloudClientManager;
        private readonly IPlatformManager _platformManager;
        private readonly IAccountManager _accountManager;
        private readonly IMessageManager _messageManager;

        public IReadOnlyList<TerminalInfo> Terminals => _terminals;
        public string PlayingTerminalId => _playingTerminalId;
        public event EventHandler<IEnumerable<UrlNotification>> LiveUrlActived;
        public event EventHandler TerminalsChanged;        
        public event Action<string, string> EndRecordingAtTheEndOfLiveEventHandler;
        public string ExportFilePath { get; set; }
        /// <summary>
        /// Keyed by terminal id. Each notification for an id replaces that id's whole list, and
        /// entries are never removed.
        /// </summary>
        private readonly Dictionary<string, List<string>> _liveUrls = new Dictionary<string, List<string>>();
        
        /// <summary>
        /// Reset before each play request so that an old signal cannot end the new wait early. Set
        /// by OnVideoOpend or CloseTerminalVideoAsync, and WaitOne consumes the signal.
        /// </summary>
        private readonly AutoResetEvent _waitLive = new AutoResetEvent(false);
        public LiveUSManager()
        {            
            _vCloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            _messageManager = AppManager.Instance.GetManager<IMessageManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _vCloudClientManager.Live.VideoOpend += OnVideoOpend;            
            _accountManager.SearchLiveTerminalsChanged += OnTerminalsChanged;
        }

        private void OnVideoOpend(object sender, IEnumerable<UrlNotification> e)
        {            
            // Materialised once so the sequence is not enumerated several times. If it is empty or
            // its first item is null, the method returns without signalling, and the play wait
            // keeps running until the timeout.
            var urlNotifications = e as IList<UrlNotification> ?? e.ToList();
            if (urlNotifications.FirstOrDefault() == null)
            {
                return;
            }            

            // Null entries are skipped. Grouping by Id keeps all of a terminal's URLs, so two
            // notifications with Id "A" store both URLs, in order, under "A".
            foreach (var terminalUrls in urlNotifications.Where(u => u != null).GroupBy(u => u.Id))
            {
                _liveUrls[terminalUrls.Key] = terminalUrls.Select(u => u.LiveUrl).ToList();
            }

            // Releases the waiter in PlayTerminalVideoAsync before listeners hear about the URLs.
            _waitLive.Set();
            LiveUrlActived?.Invoke(this, urlNotifications);
        }

        private void OnTerminalsChanged(object sender, EventArgs e)
        {
            // Rebuilt on every change, keeping only the terminals whose SupportLive is true.
            _terminals = _accountManager.LiveTerminals.Where(x => x.SupportLive).ToList();
            TerminalsChanged?.Invoke(this, EventArgs.Empty);
        }

        public async Task<byte[]> GetCoverImage(string fileToken, bool isThumb)
        {
            return await _accountManager.GetCoverImageAsync(fileToken, isThumb);            
        }
       
        public async Task<bool> RefreshTerminalsAsync(string searchWord, bool changed = false)
        {
            return await _accountManager.RefreshTerminalsAsync(searchWord, changed);
        }

        public void ShareTerminalVideo(ISharedTarget sharedTarget, string text, string terminalId, string terminalDisplayName)
        {
            _messageManager.ShareMessage(new ShareContext(sharedTarget, new ShareLiveMessageParameter(text, terminalId, terminalDisplayName)));
        }
        
        public async Task<bool> PlayTerminalVideoAsync(string terminalId, Action timeoutAction)
        {            
            // Starting a new terminal first closes the current one. This also releases any wait
            // still pending on the old stream.
            if (!string.IsNullOrWhiteSpace(_playingTerminalId))
            {
                await CloseTerminalVideoAsync();
            }          
            
            _waitLive.Reset();
            // Any status other than Offline counts as playable.
            var terminalOnlineStatus = await _vCloudClientManager.Live.CheckTerminalOnlineStatusAsync(terminalId);
            if (terminalOnlineStatus != TerminalOnlineStatus.Offline)
            {
                AutoPlayAudioQueue.Instance.Start();
                if (!await _vCloudClientManager.Live.PlayLiveVideoAsync(terminalId, _platformManager.LoginSource))
                {
                    Logger.WriteLineError($"Play Terminal: {terminalId} Video Failed");
                    return false;
                }

                // Recorded before the wait so that the timeout branch can check it is still the
                // current terminal.
                _playingTerminalId = terminalId;
                // The wait runs on a pool thread, but this method does not return until a
                // notification arrives, a close signals, or 15 s pass. The timeout callback fires
                // only if this terminal is still the one recorded as playing.
                await Task.Run(() =>
                {
                    if (_waitLive != null && !_waitLive.WaitOne(OverTime))
                    {
                        if (terminalId != _playingTerminalId)
                        {
                            return;
                        }
                        Logger.WriteLineInfo($"PlayTerminalVideoAsync timeout, terminal id[{terminalId}]");
                        timeoutAction();
                    }
                });                
                return true;
            }
            
            Logger.WriteLineWarn($"Terminal Id: {terminalId} is offline");
            return false;
        }

        public async Task CloseTerminalVideoAsync()
        {
            try
            {
                // Nothing to close when no terminal is recorded, so the audio queue and the wait
                // handle are left alone.
                if (string.IsNullOrEmpty(_playingTerminalId))
                {
                    return;
                }

                AutoPlayAudioQueue.Instance.Cancel();
                if (_waitLive != null)
                {
                    // Releases a pending play wait, so that call returns true without running its
                    // timeout callback.
                    _waitLive.Set();
                }

                await _vCloudClientManager.Live.CloseLiveVideoAsync(_playingTerminalId,
                    _platformManager.LoginSource);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Close Live Video Exception:{e}");
            }
            // Cleared even when closing threw, because the exception is only logged.
            _playingTerminalId = string.Empty;
        }

        public async Task<bool> Retry(Action timecoutAction)
        {
            // The current id is passed in before PlayTerminalVideoAsync closes and clears it, so
            // the same terminal is reopened.
            return await PlayTerminalVideoAsync(_playingTerminalId, timecoutAction);            
        }

        public IEnumerable<string> GetUrlFromRequest(string userId, string terminalId)
        {
            // Looks up by terminal id only. An unknown id gives a new empty list.
            return _liveUrls.TryGetValue(terminalId, out var urls) ? urls : new List<string>();
        }

        public void EndRecordingAtTheEndOfLive(string recordFolderCachePath, string startRecordTime)
        {
            EndRecordingAtTheEndOfLiveEventHandler?.Invoke(recordFolderCachePath, startRecordTime);
        }

        protected override void OnDisposeManagedResource()
        {
            // Unsubscribes from both sources, then closes the wait handle.
            _accountManager.SearchLiveTerminalsChanged -= OnTerminalsChanged;
            _vCloudClientManager.Live.VideoOpend -= OnVideoOpend;
            if (_waitLive != null)
            {
                _waitLive.Close();
                _waitLive.Dispose();
            }          
        }
    }
}
