using System;
using System.Threading;
using Alsaren.IUS.Common.Log;

namespace vCloud.Windows.CartSystem
{
    /// <summary>
    /// What the real-time status watcher finds about the VBox's live picture.
    /// </summary>
    public enum RefreshStatus
    {
        /// <summary>
        /// The picture stopped, or never came and no retry is wanted: the VBox is gone.
        /// </summary>
        VBoxDisConnect,

        /// <summary>
        /// The first picture after a start came: local mode runs.
        /// </summary>
        LocalModeEstablished,

        /// <summary>
        /// No picture came in the wait time and auto retry is on: local mode waits again.
        /// </summary>
        IntoLocalModeWaitQueue,
    }

    /// <summary>
    /// Watches the live picture of the cart system's local mode; each frame played is a sign of life
    /// (Watch). After Start the first frame establishes local mode; no frame within the wait time
    /// queues another wait when auto retry is on, else the VBox counts as gone; once established, a
    /// picture that stops for the break time means the VBox is gone. It then rests until the next Start.
    /// </summary>
    public class RealTimeStatusWatcher
    {
        private static readonly TimeSpan WaitTime = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan BreakTime = TimeSpan.FromSeconds(5);

        private readonly object _locker = new object();
        private readonly Timer _timer;
        private bool _watching;
        private bool _established;
        private bool _autoRetry;
        private DateTime _lastSign;

        public RealTimeStatusWatcher()
        {
            _timer = new Timer(o => Check(DateTime.UtcNow), null, Timeout.Infinite, Timeout.Infinite);
        }

        public event EventHandler<RefreshStatus> RefreshCaseHappened;

        /// <summary>
        /// Starts watching; established tells whether the picture already runs (else the first frame
        /// establishes local mode).
        /// </summary>
        public void Start(bool established)
        {
            lock (_locker)
            {
                _watching = true;
                _established = established;
                _lastSign = DateTime.UtcNow;
            }

            _timer.Change(1000, 1000);
        }

        public void SetAutoRetry(bool isRetry)
        {
            _autoRetry = isRetry;
        }

        /// <summary>
        /// A frame came.
        /// </summary>
        public void Watch()
        {
            bool established;
            lock (_locker)
            {
                _lastSign = DateTime.UtcNow;
                established = _watching && !_established;
                _established |= _watching;
            }

            if (established)
            {
                RefreshCaseHappened?.Invoke(this, RefreshStatus.LocalModeEstablished);
            }
        }

        internal void Check(DateTime now)
        {
            RefreshStatus status;
            lock (_locker)
            {
                if (!_watching || now - _lastSign < (_established ? BreakTime : WaitTime))
                {
                    return;
                }

                status = !_established && _autoRetry ? RefreshStatus.IntoLocalModeWaitQueue : RefreshStatus.VBoxDisConnect;
                _watching = false;
            }

            _timer.Change(Timeout.Infinite, Timeout.Infinite);
            Logger.WriteLineInfo($"RealTimeStatusWatcher {status}");
            RefreshCaseHappened?.Invoke(this, status);
        }
    }
}
