/*
 * Holds a status text with a change event; StatusKey is write-only, and FixedStatusText is a flag.
 */
using System;

namespace Alsaren.Infrastructure.Interfaces
{
    public interface IStatusInfoDisplay
    {
        event EventHandler StatusTextChanged;
        String StatusText { get; set; }

        String StatusKey { set; }
        bool FixedStatusText { get; set; }
    }
}
