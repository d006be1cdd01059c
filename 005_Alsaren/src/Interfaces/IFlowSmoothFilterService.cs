/*
 * Exposes whether flow smoothing is supported, and an event raised when that changes.
 */
using System;

namespace Alsaren.Interfaces
{
    public interface IFlowSmoothFilterService
    {
        event EventHandler IsSupportChanged;
        bool IsSupport { get; }
    }
}
