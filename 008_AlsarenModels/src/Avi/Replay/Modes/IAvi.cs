/*
 * A rectangle region that can be read and set, paired with a RegionChanged event.
 */
using System.Windows;
using System;

namespace Alsaren.Models.Avi.Replay.Modes
{
    public interface IAvi
    {
        event EventHandler RegionChanged;

        Rect Region { get; set; }
    }
}
