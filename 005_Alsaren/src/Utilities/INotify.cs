/*
 * Declares an internal contract exposing a single NotifyChanged event for change notification.
 */
using System;

namespace Alsaren.Utilities
{
    internal interface INotify
    {
        event EventHandler NotifyChanged;
    }
}
