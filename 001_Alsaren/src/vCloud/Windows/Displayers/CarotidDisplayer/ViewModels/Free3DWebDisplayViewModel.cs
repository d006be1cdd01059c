/*
 * Shows a browser-hosted 3D carotid model while IParse3DModelManager moves through its parse
 * states. Description tracks progress, and the surface and MDL load actions registered by the view
 * run once the browser reports it has loaded. Requests that arrive earlier are queued under
 * _locker and replayed by BrowserLoaded in arrival order. RegistLoadSurfaceFile must be called
 * before the LoadModel and LoadMDLModel states arrive, because each state passes the action
 * field's value at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;
using vCloud.Windows.Displayers.CarotidDisplayer.Manager;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels
{
    public class Free3DWebDisplayViewModel : ViewModel
    {
        private readonly IParse3DModelManager _parse3DModelManager;
        /// <summary>
        /// Actions requested before BrowserLoaded; guarded by _locker together with
        /// _isBrowserInitialized.
        /// </summary>
        private readonly List<Action> _delayExecute;
        private bool _isBrowserInitialized;
        private Action _loadSurface;
        private Action _loadMdl;
        public bool _canMeasure;
        /// <summary>
        /// Raises a change notification only when the value actually changes.
        /// </summary>
        public bool CanMeasure
        {
            get => _canMeasure;
            set
            {
                if(_canMeasure != value)
                {
                    _canMeasure =value;
                    OnPropertyChanged(() => CanMeasure);
                }
            }
        }

        private readonly object _locker = new object();
        public Free3DWebDisplayViewModel()
        {
            IsEnabled = false;
            CanMeasure = false;
            Description = "Loading";
            _parse3DModelManager = AppManager.Instance.GetManager<IParse3DModelManager>();
            _parse3DModelManager.OnCarotid3DParseStateChanged += Carotid3DParseStateChanged;

            _delayExecute = new List<Action>();
        }

        /// <summary>
        /// The only place in this class that enables the view; the Init parse state disables it
        /// again.
        /// </summary>
        public void IsReady()
        {
            IsEnabled = true;
        }

        public void RegistLoadSurfaceFile(Action loadSurface, Action loadMdl)
        {
            _loadSurface = loadSurface;
            _loadMdl = loadMdl;
        }

        public void BrowserLoaded()
        {
            lock (_locker)
            {
                // Set before the queue is replayed and inside the same lock, so any ExecuteOrDelay
                // call waiting on the lock runs its action directly instead of queuing it. The
                // list is cleared after the replay, so each queued action runs once and a second
                // BrowserLoaded call finds the list empty.
                _isBrowserInitialized = true;
                if (_delayExecute.Any())
                {
                    _delayExecute.ForEach(m => { m.Invoke(); });
                    _delayExecute.Clear();
                }
            }
        }

        /// <summary>
        /// Runs under the lock in both branches, so an action never runs at the same time as the
        /// replay.
        /// </summary>
        private void ExecuteOrDelay(Action action)
        {
            lock (_locker)
            {
                if (!_isBrowserInitialized)
                {
                    _delayExecute.Add(action);
                }
                else
                {
                    action.Invoke();
                }
            }
        }

        private void Carotid3DParseStateChanged(object sender, Carotid3DParseArgs e)
        {
            //测量有限状态机
            switch (e.ParseState)
            {
                case Carotid3DParseState.Init:
                    IsEnabled = false;
                    Description = "Loading";
                    break;
                case Carotid3DParseState.LoadModel:
                    // Example: a LoadModel state arriving before the browser is ready queues the
                    // surface loader, and BrowserLoaded runs it later.
                    ExecuteOrDelay(_loadSurface);
                    Description = "LoadingMdl";
                    break;
                case Carotid3DParseState.LoadMDLModel:
                    ExecuteOrDelay(_loadMdl);
                    Description = "LoadSuccess";
                    break;
                case Carotid3DParseState.DownloadingError:
                    // The error text from the manager replaces the progress description.
                    Description = e.Message;
                    break;
                default:
                    // Unmatched states only log a warning; IsEnabled and Description stay as they
                    // were.
                    Logger.WriteLineWarn($" No matches Carotid3DParseArgs:{e}");
                    break;
            }
        }

        protected override void DoDispose()
        {
            base.DoDispose();
            _parse3DModelManager.OnCarotid3DParseStateChanged -= Carotid3DParseStateChanged;
        }
    }
}
