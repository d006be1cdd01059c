/*
 * Runs actions through the main dispatcher blocking, queued or modal; UIInvoke holds a settable
 * invoker.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    public interface IMainDispatcher
    {
        Action<Action> UIInvoke { get; set; }

        void Invoke(Action action);

        void BeginInvoke(Action action);

        void DoModalAction(Action action, string description = null);
    }
}
