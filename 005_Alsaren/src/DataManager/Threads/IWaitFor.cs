/*
 * Declares the wait kinds, a hook that hands a ReadWriteLock to a write wait, and a disposable
 * wait object that reports its kind.
 */
using System;

namespace Alsaren.DataManager.Threads {
    public enum WaitKindEnum {
        Default,
        Read,
        Write,
    }

    public interface IWriteWait {
        void SetLock(ReadWriteLock locker);
    }

    public interface IWaitFor: IDisposable {
        WaitKindEnum Kind { get; }
    }
}
