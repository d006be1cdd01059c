/*
 * A settable IsChecked flag, with an IsCheckedChanged event for listeners.
 */
using System;

namespace Alsaren.Infrastructure.ViewModels
{
    public interface IIsCheckedAware
    {
        event EventHandler IsCheckedChanged;
        bool IsChecked { get; set; }
    }
}
