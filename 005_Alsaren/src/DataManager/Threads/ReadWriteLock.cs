using System.Threading;
using Alsaren.Infrastructure;

namespace Alsaren.DataManager.Threads
{
    public class ReadWriteLock
    {
        private readonly string _name;
        private Mutex _internalLocker;
        private Thread _writerThread;
        private int _writerThreadId = -1;
        private IWaitFor _waitingFor;

        private const string DefaultName = "NoName";

        public ReadWriteLock(string name = DefaultName, bool useMutex = true)
        {
            _name = name;

            // Unnamed mutex: each lock object owns its own mutex, local to this process.
            _internalLocker = new Mutex(false);
        }

        /// <summary>
        /// Is the current thread holding the lock ?
        /// </summary>
        /// <returns></returns>
        public bool WriterTakenInThisThread()
        {
            var currentThread = Thread.CurrentThread;
            // Holds only after a Write wait; read waits leave the id at -1, so this returns false
            // for them.
            return currentThread.ManagedThreadId == _writerThreadId;
        }

        /// <summary>
        /// Takes the pending waiter off the lock; a write waiter is disposed here, which releases
        /// the mutex, while other kinds are returned still held.
        /// </summary>
        public IWaitFor PopWrite()
        {
            var oldWaitFor = _waitingFor;
            _waitingFor = null;
            if (oldWaitFor != null && oldWaitFor.Kind == WaitKindEnum.Write)
            {
                oldWaitFor.Dispose();
            }
            return oldWaitFor;
        }

        /// <summary>
        /// Caught writer and redirect time sensitive access in this thread to the new one.
        /// Used in rendering thread to caught timer event thread.
        /// Do not intercept if waitFor is NullWait
        /// </summary>
        /// <param name="waitFor"></param>
        public void PushWrite(IWaitFor waitFor)
        {
            // Only write waits are taken over: the waiter is rebound to this lock and the mutex is
            // taken again in this thread before it becomes the current waiter.
            if (waitFor is IWriteWait)
            {
                if (waitFor.Kind == WaitKindEnum.Write)
                {
                    ((IWriteWait)waitFor).SetLock(this);
                    Wait(waitFor.Kind);
                    _waitingFor = waitFor;
                }
            }
        }

        /// <summary>
        /// Release internal mutex and write lock flag.
        /// </summary>
        public void Release(WaitKindEnum waitKind)
        {
            if (waitKind == WaitKindEnum.Write)
            {
                Thread currentThread = Thread.CurrentThread;
                // Releasing a write with no recorded writer only logs; the mutex release still
                // runs and throws if this thread does not own it.
                if (_writerThread == null)
                {
                    Logger.WriteLineWarning("Try to release locker in thread which is not writter.{0}:{1}", currentThread.ManagedThreadId, currentThread.Name);
                }
                _writerThread = null;
                _writerThreadId = -1;
                _waitingFor = null;
            }
            else
            {
                _waitingFor = null;
            }
            // Must run on the thread that called Wait, because a Mutex is owned by its acquiring
            // thread.
            _internalLocker.ReleaseMutex();
        }

        /// <summary>
        /// Lock the internal mutex and setup write lock flag.
        /// </summary>
        /// <param name="waitKind"></param>
        public void Wait(WaitKindEnum waitKind)
        {
            // Mutex is reentrant, so a thread already holding it passes through; each Wait then
            // needs its own Release.
            _internalLocker.WaitOne();
            if (waitKind == WaitKindEnum.Write)
            {
                Thread currentThread = Thread.CurrentThread;
                // Reaching here with a writer still set means the same thread re-entered, because
                // other threads block on the mutex; it is logged and overwritten.
                if (_writerThread != null)
                {
                    Logger.WriteLineWarning("An thread {0}:{1} has already taken in write. New writer thread:{2}:{3}",
                        _writerThread.ManagedThreadId, _writerThread.Name,
                        currentThread.ManagedThreadId, currentThread.Name);
                }
                _writerThread = currentThread;
                _writerThreadId = currentThread.ManagedThreadId;
            }
        }

        public IWaitFor Waiter
        {
            get { return _waitingFor; }
        }

        public void SetWaiter(IWaitFor waitFor)
        {
            _waitingFor = waitFor;
        }
    }
}
