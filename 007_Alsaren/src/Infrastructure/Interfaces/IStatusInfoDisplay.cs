/*
 * A settable status text, plus an event listeners use to follow its changes.
 */
using System;

namespace Alsaren.Infrastructure.Interfaces
{
    public interface IStatusInfoDisplay
    {
        string StatusText { get; set; }
        event EventHandler StatusTextChanged;
    }
}
