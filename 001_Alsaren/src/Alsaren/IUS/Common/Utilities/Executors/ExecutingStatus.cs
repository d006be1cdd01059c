using System;
using System.Threading;

namespace Alsaren.IUS.Common.Utilities.Executors
{
    /// <summary>
    /// Whether an executor's run is going on: Reset marks it running, Set marks it idle and releases
    /// anyone waiting for it.
    /// </summary>
    internal class ExecutingStatus
    {
        private readonly ManualResetEvent _idleEvent = new ManualResetEvent(true);

        public bool Executing => !_idleEvent.WaitOne(0);

        public void Reset()
        {
            _idleEvent.Reset();
        }

        public void Set()
        {
            _idleEvent.Set();
        }

        public void Wait()
        {
            _idleEvent.WaitOne();
        }

        public void Wait(int timeoutSeconds)
        {
            _idleEvent.WaitOne(TimeSpan.FromSeconds(timeoutSeconds));
        }
    }
}
