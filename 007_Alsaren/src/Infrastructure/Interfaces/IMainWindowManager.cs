/*
 * A settable Maximum flag for the main window, with an event for its changes.
 */
using System;

namespace Alsaren.Infrastructure.Interfaces
{
    public interface IMainWindowManager
    {
        bool Maximum { get; set; }
        event EventHandler MaximumStateChanged;
    }
}
