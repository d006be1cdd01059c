/*
 * A settable IsActive flag, with an IsActiveChanged event for listeners.
 */
using System;

namespace Alsaren.Infrastructure.ViewModels
{
    public interface IActiveAware
    {
        event EventHandler IsActiveChanged;
        bool IsActive { get; set; }
    }
}
