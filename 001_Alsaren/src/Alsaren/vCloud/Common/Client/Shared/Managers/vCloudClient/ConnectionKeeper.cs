/*
 * Watches a ClientLeaf in the background by calling Echo on it, first five seconds after Start and
 * then about every ten seconds. When an echo fails, the leaf is closed if it still reports Online,
 * and Offlined is raised unless Stop has run. Each check runs on its own pool task and schedules
 * the next one itself. Stop sets the flag and the shared event, so a waiting check returns at once
 * without scheduling another.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient
{
    class ConnectionKeeper
    {
        ClientLeaf _clientLeaf;
        readonly ManualResetEvent _waitEvent = new ManualResetEvent(false);
        /// <summary>
        /// Written by Stop on the caller's thread and read by the check tasks, so volatile makes
        /// each check see the latest value.
        /// </summary>
        volatile bool _stopped;

        public ConnectionKeeper(ClientLeaf clientLeaf)
        {
            _clientLeaf = clientLeaf;
        }

        public void Start()
        {
            _stopped = false;
            _waitEvent.Reset();
            Task.Run(async () =>
            {
                await Task.Delay(5000);
                DoCheck();
            });
        }

        public void Stop()
        {
            _stopped = true;
            _waitEvent.Set();
        }

        void ExecuteDoCheck()
        {
            try
            {
                var onlined = _clientLeaf.Echo();
                if (!onlined)
                {
                    if (_clientLeaf.Online)
                    {
                        _clientLeaf.Close();
                    }
                    if (!_stopped)
                    {
                        OnOfflined();
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from Echo or Close is only logged, and the loop still goes on to
                // schedule the next check.
                Logger.WriteLineError(string.Format("Connect to server error:{0}", ex));
            }

            if (!_stopped)
            {
                // Stop sets the event so this wait returns at once; Start resets it, so after a
                // Stop a later Start keeps the 10 second pause.
                _waitEvent.WaitOne(TimeSpan.FromSeconds(10));
                if (!_stopped)
                {
                    DoCheck();
                }
            }
        }

        void DoCheck()
        {
            // Each check runs as a new task, so the DoCheck and ExecuteDoCheck cycle never nests
            // on one stack.
            Task.Run(ExecuteDoCheck);
        }

        public event EventHandler Offlined;

        void OnOfflined()
        {
            Offlined?.Invoke(this, EventArgs.Empty);
        }
    }
}
