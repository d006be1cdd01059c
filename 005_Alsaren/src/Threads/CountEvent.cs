/*
 * A countdown latch that can be re-armed. The count lives in _currentCount, and a
 * ManualResetEventSlim mirrors it: set while the count is zero or below, reset otherwise. Signal
 * decrements the count atomically and sets the event when it reaches zero. AddCount raises the
 * count with a compare-and-swap loop and resets the event when it leaves zero. Wait checks the
 * count first and blocks on the event only when the count is not yet zero.
 */
using System;
using System.Threading;
using Alsaren.Gc;

namespace Alsaren.Threads
{
    public class CountEvent : IDisposable
    {
        private volatile int _currentCount;
        private volatile bool _disposed;
        private ManualResetEventSlim _event;
        private int _initialCount;

        /// <summary>
        /// A zero count starts with the event set, so Wait returns at once until a count is added.
        /// </summary>
        public CountEvent(int initialCount)
        {
            if (initialCount < 0) throw new ArgumentOutOfRangeException(nameof(initialCount));
            _initialCount = initialCount;
            _currentCount = initialCount;
            _event = new ManualResetEventSlim();
            if (initialCount == 0) _event.Set();
        }

        public void AddCount()
        {
            AddCount(1);
        }

        public void AddCount(int signalCount)
        {
            if (!TryAddCount(signalCount)) throw new InvalidOperationException("CountdownEvent_Increment_AlreadyZero");
        }

        public void Dispose()
        {
            Dispose(true);
            GcAdapter.Instance.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _event.Dispose();
                _disposed = true;
            }
        }

        public void Reset()
        {
            Reset(_initialCount);
        }

        /// <summary>
        /// Also replaces InitialCount, so a later Reset() returns to this value.
        /// </summary>
        public void Reset(int count)
        {
            ThrowIfDisposed();
            if (count < 0) throw new ArgumentOutOfRangeException(nameof(count));
            _currentCount = count;
            _initialCount = count;
            if (count == 0) _event.Set();
            else _event.Reset();
        }

        /// <summary>
        /// Returns true only for the call that brings the count to zero. Example: from a count of
        /// 2, the first Signal leaves 1 and returns false; the second leaves 0, sets the event and
        /// returns true.
        /// </summary>
        public bool Signal()
        {
            ThrowIfDisposed();
            if (_currentCount <= 0) throw new InvalidOperationException("CountdownEvent_Decrement_BelowZero");
            var num = Interlocked.Decrement(ref _currentCount);
            if (num == 0)
            {
                _event.Set();
                return true;
            }

            // The check above and the decrement are separate steps, so two threads can both pass
            // the check on a count of 1; the thread that drives the count below zero throws here.
            if (num < 0) throw new InvalidOperationException("CountdownEvent_Decrement_BelowZero");
            return false;
        }

        private void ThrowIfDisposed()
        {
            if (_disposed) throw new ObjectDisposedException("CountdownEvent");
        }

        private bool TryAddCount(int signalCount)
        {
            if (signalCount <= 0) throw new ArgumentOutOfRangeException(nameof(signalCount));
            ThrowIfDisposed();
            int initial;
            var spinWait = new SpinWait();
            while (true)
            {
                initial = _currentCount;
                // Guards against overflow: with a count of int.MaxValue - 1, adding 2 throws
                // instead of wrapping to a negative value.
                if (initial > int.MaxValue - signalCount)
                    throw new InvalidOperationException("CountdownEvent_Increment_AlreadyMax");
                // Retries if another thread changed the count between the read and the swap.
                if (Interlocked.CompareExchange(ref _currentCount, initial + signalCount, initial) == initial) break;
                spinWait.SpinOnce();
            }

            // Adding to a count of zero is allowed and blocks waiters again by resetting the
            // event.
            if (initial == 0) _event.Reset();
            return true;
        }

        public void Wait()
        {
            Wait(Timeout.Infinite, new CancellationToken());
        }

        public bool Wait(int millisecondsTimeout)
        {
            return Wait(millisecondsTimeout, new CancellationToken());
        }

        public void Wait(CancellationToken cancellationToken)
        {
            Wait(Timeout.Infinite, cancellationToken);
        }

        /// <summary>
        /// Truncates to whole milliseconds, so 1.9 ms becomes 1. The value -1 means infinite, and
        /// anything outside -1 to int.MaxValue throws.
        /// </summary>
        public bool Wait(TimeSpan timeout)
        {
            var totalMilliseconds = (long) timeout.TotalMilliseconds;
            if (totalMilliseconds < -1L || totalMilliseconds > 2147483647L)
                throw new ArgumentOutOfRangeException(nameof(timeout));
            return Wait((int) totalMilliseconds, new CancellationToken());
        }

        public bool Wait(int millisecondsTimeout, CancellationToken cancellationToken)
        {
            if (millisecondsTimeout < -1) throw new ArgumentOutOfRangeException(nameof(millisecondsTimeout));
            ThrowIfDisposed();
            cancellationToken.ThrowIfCancellationRequested();
            // A count already at zero returns true without touching the event.
            var flag = IsSet;
            if (!flag) flag = _event.Wait(millisecondsTimeout, cancellationToken);
            return flag;
        }

        public bool Wait(TimeSpan timeout, CancellationToken cancellationToken)
        {
            var totalMilliseconds = (long) timeout.TotalMilliseconds;
            if (totalMilliseconds < -1L || totalMilliseconds > 2147483647L)
                throw new ArgumentOutOfRangeException(nameof(timeout));
            return Wait((int) totalMilliseconds, cancellationToken);
        }

        /// <summary>
        /// Never reports a negative value, even after the count has been driven below zero.
        /// </summary>
        public int CurrentCount
        {
            get
            {
                var num = _currentCount;
                if (num >= 0) return num;
                return 0;
            }
        }

        public int InitialCount => _initialCount;

        public bool IsSet => _currentCount <= 0;

        public WaitHandle WaitHandle
        {
            get
            {
                ThrowIfDisposed();
                return _event.WaitHandle;
            }
        }
    }
}
