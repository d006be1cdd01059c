/*
 * Exposes whether ROI size can be enabled and whether it is enabled, each with its own change
 * event.
 */
using System;

namespace Alsaren.Models.Base.Roi
{
    public interface IRoiLayer
    {
        event EventHandler CanEnableRoiSizeChanged;
        event EventHandler RoiSizeEnabledChanged;

        bool CanEnableRoiSize { get; }

        bool RoiSizeEnabled { get; set; }
    }
}
