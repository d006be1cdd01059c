/*
 * Wraps Monitor.Enter and Monitor.Exit in disposable scopes, so a using block holds a lock for its
 * body. MutexWait holds one object and can switch to another or let go early. MutexWaits holds a
 * set of MutexObject instances, taking them in array order and freeing them in reverse.
 * MutexRelease lets go of a lock the caller already holds and takes it back on Dispose. When
 * _debugMutexObject is on, a MutexObject records the managed id of the thread that last entered
 * it, or 0 once exited; when _debugPerformance is on, lock waits over 30 ms are logged.
 */
using System;
using System.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Times;

namespace Alsaren.DataManager.Process
{
    /// <summary>
    /// Lock target that carries the debug thread id; other objects can be locked too, but no id is
    /// recorded for them.
    /// </summary>
    public class MutexObject
    {
        public int LastThreadId 
        {
            get;
            internal set;
        }

        /// <summary>
        /// For example "T:7" after thread 7 entered, or "T:0" once it has been exited.
        /// </summary>
        public override string ToString()
        {
            return string.Format("T:{0}", this.LastThreadId); 
        }
    }

    public class MutexWait : IDisposable
    {
        #region Flags
        /// <summary>
        /// Internal so MutexRelease reads this same switch; MutexWaits has its own separate flag.
        /// </summary>
        internal static bool _debugMutexObject = false;
        private static bool _debugPerformance = false;
        #endregion

        /// <summary>
        /// Object currently held; null after Release, which turns Dispose into a no-op.
        /// </summary>
        private object _syncObj;
        private readonly string _context;
        /// <summary>
        /// Created before the lock is taken; its reading right after Monitor.Enter is compared
        /// against 30 ms.
        /// </summary>
        CpuClock _clock;

        /// <summary>
        /// 持有线程共享数据锁的上下文
        /// </summary>
        /// <param name="syncObj"></param>
        /// <param name="context"></param>
        public MutexWait(object syncObj, string context = null)
        {
            _clock = new CpuClock();
            _syncObj = syncObj;
            _context = context;
            var lastThreadId = 0;
            if (_debugMutexObject)
            {
                MutexObject _mutexObj = _syncObj as MutexObject; 
                if (_mutexObj != null)
                {
                    lastThreadId = _mutexObj.LastThreadId;
                }
            }
            // Blocks until the lock is free. A thread that already holds it re-enters at once,
            // because Monitor locks are reentrant, and then needs one Exit per Enter.
            Monitor.Enter(_syncObj);
            // With _debugPerformance on, a 45 ms wait is logged with the context text; a wait of
            // 30 ms or less is not.
            if (_clock.TotalMilliSeconds > 30 && _debugPerformance)
            {
                Logger.WriteLineError("MutexWait {0} - {1} ms", _context, _clock.TotalMilliSeconds);
            }
            if (_debugMutexObject)
            {
                MutexObject _mutexObj = _syncObj as MutexObject;
                if (_mutexObj != null)
                {
                    _mutexObj.LastThreadId = Thread.CurrentThread.ManagedThreadId;
                }
            }
        }

        public void Dispose()
        {
            // Skipped after Release has cleared the field, so a scope ended early does not exit a
            // second time.
            if (this._syncObj != null)
            {
                Monitor.Exit(_syncObj);
                if (_debugMutexObject)
                {
                    MutexObject _mutexObj = _syncObj as MutexObject;
                    if (_mutexObj != null)
                    {
                        _mutexObj.LastThreadId = 0;
                    }
                }
            }
        }

        /// <summary>
        /// 重新等待数据锁
        /// </summary>
        /// <param name="syncObj"></param>
        public void Wait(object syncObj)
        {
            // Moves the scope to another lock. The current one is exited first, so the two are
            // never held together. After Release, this takes a lock again, and Dispose will then
            // exit it.
            if (this._syncObj != null)
            {
                Monitor.Exit(_syncObj);
                if (_debugMutexObject)
                {
                    MutexObject _mutexObj = _syncObj as MutexObject;
                    if (_mutexObj != null)
                    {
                        _mutexObj.LastThreadId = 0;
                    }
                }
            }
            var lastThreadId = 0;
            this._syncObj = syncObj;
            if (_debugMutexObject)
            {
                MutexObject _mutexObj = _syncObj as MutexObject;
                if (_mutexObj != null)
                {
                    lastThreadId = _mutexObj.LastThreadId;
                }
            }
            Monitor.Enter(_syncObj);
            if (_debugMutexObject)
            {
                MutexObject _mutexObj = _syncObj as MutexObject;
                if (_mutexObj != null)
                {
                    _mutexObj.LastThreadId = Thread.CurrentThread.ManagedThreadId;
                }
            }
        }

        /// <summary>
        /// 终止持有锁的并批上下文
        /// </summary>
        public void Release()
        {
            if (this._syncObj != null)
            {
                Monitor.Exit(_syncObj);
                if (_debugMutexObject)
                {
                    MutexObject _mutexObj = _syncObj as MutexObject;
                    if (_mutexObj != null)
                    {
                        _mutexObj.LastThreadId = 0;
                    }
                }
            }
            // Clearing the field keeps Dispose and a later Wait from exiting a lock this scope no
            // longer holds.
            this._syncObj = null;
        }
    }

    public class MutexWaits : IDisposable
    {
        #region Flags
        internal static bool _debugMutexObject = false;
        private static bool _debugPerformance = false;
        #endregion

        private MutexObject[] _syncObj;
        CpuClock _clock;
        string _context;
        public MutexWaits(MutexObject[] syncObjs, string context = null)
        {
            // A null or empty array throws before any lock is taken.
            if (syncObjs == null || syncObjs.Length < 1)
                throw new InvalidOperationException();
            this._syncObj = syncObjs;
            _context = context;
            _clock = new CpuClock();
            int lastThreadId = 0;
            if (_debugMutexObject)
            {
                // Only the first element's thread id is tracked; the others are locked but not
                // recorded.
                lastThreadId = syncObjs[0].LastThreadId;
            }
            var last = _clock.TotalMilliSeconds;
            // Entered one at a time in array order, so callers passing shared objects in the same
            // order cannot deadlock each other on them. Each step is timed on its own, so a log
            // line names the slow index.
            for (int i = 0; i < _syncObj.Length; i++)
            {
                Monitor.Enter(_syncObj[i]);
                var now = _clock.TotalMilliSeconds;
                if (now - last > 30 && _debugPerformance)
                {
                    Logger.WriteLineError("MutexWaits -{0}, {1} ms", i, now - last);
                }
                last = now; 
            }
            if (_debugMutexObject)
            {
                syncObjs[0].LastThreadId = Thread.CurrentThread.ManagedThreadId;
            }
        }

        public void Dispose()
        {
            if (this._syncObj != null)
            {
                // Exits in reverse of entry order, last taken first, then clears the array so a
                // second Dispose exits nothing.
                for (int i = _syncObj.Length - 1; i >= 0; i--)
                {
                    Monitor.Exit(_syncObj[i]);
                }
                if (_debugMutexObject)
                {
                    _syncObj[0].LastThreadId = 0;
                }
                this._syncObj = null;
            }
        }
    }

    /// <summary>
    /// Inverse scope: it gives up a lock the current thread holds and retakes it when disposed. The
    /// internal constructor releases nothing until Release is called.
    /// </summary>
    public class MutexRelease : IDisposable
    {
        private object _syncObj; 
        internal MutexRelease()
        {
        }

        public MutexRelease(object syncObj)
        {
            Release(syncObj); 
        }

        public void Dispose()
        {
            Wait();
        }

        internal void Wait()
        {
            // Blocks until the released lock is free again, then forgets it so a second Dispose
            // takes nothing.
            if (this._syncObj != null)
            {
                var lastThreadId = 0;
                if (MutexWait._debugMutexObject)
                {
                    MutexObject _mutexObj = _syncObj as MutexObject;
                    if (_mutexObj != null)
                    {
                        lastThreadId = _mutexObj.LastThreadId;
                    }
                }
                Monitor.Enter(_syncObj);
                if (MutexWait._debugMutexObject)
                {
                    MutexObject _mutexObj = _syncObj as MutexObject;
                    if (_mutexObj != null)
                    {
                        _mutexObj.LastThreadId = Thread.CurrentThread.ManagedThreadId;
                    }
                }
            }
            this._syncObj = null;
        }

        internal void Release(object syncObj)
        {
            // An object still released from an earlier call is entered again first, so at most one
            // lock is given up at a time.
            if (_syncObj != null)
            {
                Monitor.Enter(_syncObj);
                if (MutexWait._debugMutexObject)
                {
                    MutexObject _mutexObj = _syncObj as MutexObject;
                    if (_mutexObj != null)
                    {
                        _mutexObj.LastThreadId = Thread.CurrentThread.ManagedThreadId;
                    }
                }
            }
            _syncObj = syncObj;
            // Monitor.Exit requires the calling thread to hold syncObj, or it throws
            // SynchronizationLockException.
            Monitor.Exit(_syncObj);
            if (MutexWait._debugMutexObject)
            {
                MutexObject _mutexObj = _syncObj as MutexObject;
                if (_mutexObj != null)
                {
                    _mutexObj.LastThreadId = 0;
                }
            }
        }
    }
}
