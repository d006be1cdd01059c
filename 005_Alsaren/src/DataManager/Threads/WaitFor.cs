using System.Threading;

namespace Alsaren.DataManager.Threads
{
    /// <summary>
    /// There are 3 kinds of wait and thread does go in different way
    /// 1) mutex wait, only equal operation is allowed
    /// 2) read lock wait, no body want to write so all operation is allowed
    /// 3) write lock wait, let the writer lock to release the updation is the only way to go.
    /// </summary>
    public class WaitFor
    {
        /// <summary>
        /// Create a wait for mutext
        /// </summary>
        /// <param name="mutex">mutex</param>
        /// <returns>waitfor instance</returns>
        public static IWaitFor Create(Mutex mutex)
        {
            // The mutex is acquired in the constructor, so the returned object must be disposed
            // exactly once to release it.
            return new MutexWait(mutex);
        }

        /// <summary>
        /// wait to access mode protected data.
        /// </summary>
        /// <param name="locker">locker</param>
        /// <param name="waitKind">specify if this is a write lock. only 1 write lock is enought</param>
        /// <returns>waitFor instance</returns>
        public static IWaitFor Create(ReadWriteLock locker, WaitKindEnum waitKind)
        {
            // Acquires the lock immediately and registers itself as the lock's current waiter.
            return new ReadWriteWait(locker, waitKind);
        }

        /// <summary>
        /// Mutex object hold
        /// </summary>
        internal class MutexWait : IWaitFor
        {
            private Mutex _waitHandle;

            internal MutexWait(Mutex waitHandle)
            {
                _waitHandle = waitHandle;
                waitHandle.WaitOne();
            }

            public void Dispose()
            {
                _waitHandle.ReleaseMutex();
            }

            public WaitKindEnum Kind
            {
                get { return WaitKindEnum.Default; }
            }
        }

        /// <summary>
        /// read write lock hold
        /// </summary>
        internal class ReadWriteWait : IWaitFor, IWriteWait
        {
            private readonly WaitKindEnum _waitKind;
            private ReadWriteLock _waitHandle;

            internal ReadWriteWait(ReadWriteLock waitHandle, WaitKindEnum waitKind)
            {
                _waitHandle = waitHandle;
                _waitKind = waitKind;
                // A null lock gives a waiter that holds nothing and whose Dispose does nothing.
                if (_waitHandle != null)
                {
                    _waitHandle.Wait(_waitKind);
                    _waitHandle.SetWaiter(this);
                }
            }

            public void Dispose()
            {
                if (_waitHandle != null)
                {
                    // Clears the lock's waiter only if it is still this one, so a waiter pushed in
                    // between is not dropped.
                    if (_waitHandle.Waiter == this)
                    {
                        _waitHandle.SetWaiter(null);
                    }
                    _waitHandle.Release(_waitKind);
                    // Cleared so a second Dispose does not release the mutex twice.
                    _waitHandle = null;
                }
            }

            public void SetLock(ReadWriteLock locker)
            {
                _waitHandle = locker;
            }

            public WaitKindEnum Kind
            {
                get { return _waitKind; }
            }
        }
    }
}
