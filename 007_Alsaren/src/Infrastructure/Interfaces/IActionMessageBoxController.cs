/*
 * Describes a message box whose content comes from a controller: Info, Title, Input and ShowInput
 * each have a matching change event, Commands reports edits through CommandsChanged, and Closed is
 * its own event.
 */
using System;
using System.Windows.Threading;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;

namespace Alsaren.Infrastructure.Interfaces
{
    public interface IActionMessageBoxController
    {
        event EventHandler InfoChanged;
        event EventHandler TitleChanged;
        event EventHandler InputChanged;
        event EventHandler ShowInputChanged;
        event EventHandler Closed;
        event EventHandler<CollectionChangedArgs<ButtonCommand>> CommandsChanged;

        string Info { get; }
        string Title { get; }
        string Input { get; set; }
        bool ShowInput { get; }
        Dispatcher Dispatcher { get; set; }
        Action Action { get; }

        IReadableList<ButtonCommand> Commands { get; }
    }
}
