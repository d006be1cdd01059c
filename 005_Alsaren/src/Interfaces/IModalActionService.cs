/*
 * Declares running actions in a modal context. Overloads take zero to two typed arguments or a
 * delegate with parameters, and there are events for entering and exiting.
 */
using System;

namespace Alsaren.Interfaces
{
    public interface IModalActionService
    {
        void DoModalAction(Action action);
        void DoModalAction<T>(Action<T> action, T arg);
        void DoModalAction<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2);
        void DoModalAction(Delegate method, params object[] args);

        bool IsInModalAction { get; }

        event EventHandler EnterModal;
        event EventHandler ExitModal;

        void ContinueWith(Action action, string description);
    }
}
