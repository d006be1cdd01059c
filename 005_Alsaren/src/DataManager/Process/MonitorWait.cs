/*
 * Disposable wrappers around Monitor. MonitorWait and MonitorWaits hold one or several locks for a
 * using block. MonitorRelease does the opposite: it gives up a lock the caller holds and takes it
 * back on Dispose. Each acquisition first tries for one second, then logs a timeout, can break
 * into the debugger, and waits without limit. When _debugMutexObject is set, each MutexObject
 * keeps a stack of thread ids; the wrappers push after entering and pop before exiting, which
 * shows who holds each lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Times;

namespace Alsaren.DataManager.Process
{
    public class MonitorWait:IDisposable
    {
        /// <summary>
        /// Must be set before MutexObjects are created, because LastThreadId exists only on objects
        /// built while it is on.
        /// </summary>
        internal static bool _debugMutexObject;
        private static bool _debugPerformance = false;

        private object _syncObj;
        private readonly string _context;
        private CpuClock _clock;
        private Stack<int> _pendingThreads;
        internal static bool _logEnterExit = false;

        /// <summary>
        /// A null syncObj makes the wrapper inert: nothing is entered, and Dispose and Release do
        /// nothing.
        /// </summary>
        public MonitorWait(object syncObj, string context=null)
        {
		    if (syncObj == null)
			    return;
    	
		    _clock = new CpuClock();
    	
		    _syncObj = syncObj;
			    _context = context;

            if (_debugMutexObject)
            {
                if (syncObj is MutexObject)
                {
                    _pendingThreads = (syncObj as MutexObject).LastThreadId;
                }
            }

		    // The timeout only reports a slow lock. The following Enter still blocks until the
		    // lock is free, so the constructor returns only while holding it.
		    if(!Monitor.TryEnter(_syncObj, 1000))
		    {
                Logger.WriteLineError("MonitorWait {0} timeout", context);
                if (ResourceManager.GetValue<bool>("DebugBreaks", "DMCriticalError", false))
                {
                    Debugger.Break();
                }
                Monitor.Enter(_syncObj);
		    }

            // The clock covers the whole wait, timed-out part included. This is reported only when
            // _debugPerformance is on.
            if (_clock.TotalMilliSeconds > 30 && _debugPerformance)
            {
                Logger.WriteLineError("MutexWait {0} - {1} ms", _context, _clock.TotalMilliSeconds);
            }

            if (_debugMutexObject)
            {
                if (_syncObj is MutexObject)
                {
                    _pendingThreads.Push(Thread.CurrentThread.ManagedThreadId);
                }
            }
        }

	    public void Dispose()
	    {
		    if (_syncObj != null)
		    {
                if (_debugMutexObject)
                {
                    if (_syncObj is MutexObject)
                    {
                        var pendingThreads = (_syncObj as MutexObject).LastThreadId;
                        pendingThreads.Pop();
                    }
                }
			    Monitor.Exit(_syncObj);
		    }
	    }

	    /// <summary>
	    /// Exits early and clears _syncObj, so the Dispose at the end of a using block then does
	    /// nothing.
	    /// </summary>
	    public void Release()
	    {
		    if (_syncObj != null)
		    {
                if (_debugMutexObject)
                {
                    if (_syncObj is MutexObject)
                    {
                        var pendingThreads = (_syncObj as MutexObject).LastThreadId;
                        pendingThreads.Pop();
                    }
                }
			    Monitor.Exit(_syncObj);
		    }
		    _syncObj = null;
	    }
    }

    public class MonitorWaits:IDisposable
    {
        private MutexObject[] _syncObj;
        private CpuClock _clock;
        private string _context;
        private static bool _debugPerformance = false;
        private Stack<int>[] _pendingThreads = null;
        
        /// <summary>
        /// Throws on a null or empty array. Locks are entered in array order and exited in reverse
        /// order by Dispose, so code sharing these locks should pass them in the same order.
        /// </summary>
        public MonitorWaits(MutexObject[] syncObjs, string context = null)
        {
            if (syncObjs == null || syncObjs.Length < 1)
            {
                throw new InvalidOperationException();
            }

            _syncObj = syncObjs;
            _context = context;
            _clock = new CpuClock();

            if (MonitorWait._debugMutexObject)
            {
                _pendingThreads = new Stack<int>[syncObjs.Length];
                for (int i = 0; i < _syncObj.Length; i++)
                {
                    _pendingThreads[i] = _syncObj[i].LastThreadId;
                }
            }

            double tol0 = _clock.TotalMilliSeconds;

            for (int i = 0; i < _syncObj.Length; i++)
            {
                if (!Monitor.TryEnter(_syncObj[i], 1000))
                {
                    Logger.WriteLineError("MonitorWait {0} timeout at {1}", context, i);
                    if (ResourceManager.GetValue<bool>("DebugBreaks", "DMCriticalError", false))
                    {
                        Debugger.Break();
                    }
                    Monitor.Enter(_syncObj[i]);
                }
                // Wait time per lock, measured from the moment the previous lock was acquired.
                double tol1 = _clock.TotalMilliSeconds;
                if (tol1 - tol0 > 30 && _debugPerformance)
                {
                    Logger.WriteLineError("MutexWaits -{0}, {1} ms", i, tol1 - tol0);
                }
                tol0 = tol1;
            }

            if (MonitorWait._debugMutexObject)
            {
                for (int i = 0; i < _syncObj.Length; i++)
                {
                    _pendingThreads[i].Push(Thread.CurrentThread.ManagedThreadId);
                }
            }
        }

        public void Dispose()
        {
            if (_syncObj != null)
            {
                if (MonitorWait._debugMutexObject)
                {
                    for (int i = 0; i < _syncObj.Length; i++)
                    {
                        _syncObj[i].LastThreadId.Pop();
                    }

                }
                for (int i = _syncObj.Length - 1; i >= 0; i--)
                {
                    Monitor.Exit(_syncObj[i]);
                }
                // Cleared so a second Dispose does nothing.
                _syncObj = null;

            }
        }
    }

    /// <summary>
    /// Temporarily lets go of a lock the calling thread already holds and re-enters it on Dispose.
    /// Monitor.Exit throws SynchronizationLockException if the thread does not hold that lock.
    /// </summary>
    public class MonitorRelease : IDisposable
    {
        private object _syncObj;
        internal MonitorRelease() 
        { 
        }
        
        public MonitorRelease(object syncObj)
        {
            Release(syncObj);
        }

        public void Dispose()
        {
            Wait();
        }

        /// <summary>
        /// Re-enters the released lock and pushes the thread id. Clearing _syncObj makes further
        /// calls do nothing.
        /// </summary>
        internal void Wait()
        {
            if (_syncObj != null)
            {
                Monitor.Enter(_syncObj);
                if (MonitorWait._debugMutexObject)
                {
                    if (_syncObj is MutexObject)
                    {
                        (_syncObj as MutexObject).LastThreadId.Push(Thread.CurrentThread.ManagedThreadId);
                    }
                }
            }
            _syncObj = null;
        }

        /// <summary>
        /// If this instance still has another lock released, that lock is re-entered first, so each
        /// instance has at most one lock let go at a time.
        /// </summary>
        internal void Release(object syncObj)
        {
            if (_syncObj != null)
            {
                Monitor.Enter(_syncObj);
                if (MonitorWait._debugMutexObject)
                {
                    if (_syncObj is MutexObject)
                    {
                        (_syncObj as MutexObject).LastThreadId.Push(Thread.CurrentThread.ManagedThreadId);
                    }
                }
            }

            _syncObj = syncObj;
            if (MonitorWait._debugMutexObject)
            {
                if (_syncObj is MutexObject)
                {
                    var pendingThreads = (_syncObj as MutexObject).LastThreadId;
                    pendingThreads.Pop();
                }
            }

            Monitor.Exit(_syncObj);
        }
    }

    /// <summary>
    /// Lock object for the wrappers. LastThreadId is created only when debug tracking was on at
    /// construction; otherwise it stays null. ToString formats the stack object itself, not its
    /// contents.
    /// </summary>
    public class MutexObject
    {
        public MutexObject()
        {
            if (MonitorWait._debugMutexObject)
            {
                LastThreadId = new Stack<int>();
            }
        }
        public Stack<int> LastThreadId { get; private set; }

        public override string ToString()
        {
            return string.Format("T:{0}",LastThreadId);
        }
    }
}
