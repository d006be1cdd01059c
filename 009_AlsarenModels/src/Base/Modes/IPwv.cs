/*
 * Exposes one event that carries a bool payload for changes of a running flag.
 */
using System;
using Alsaren.Infrastructure.CustomEventArgs;

namespace Alsaren.Models.Base.Modes
{
    public interface IPwv
    {
        event EventHandler<NotifyEventArgs<bool>> IsRunningChanged;
    }
}
