/*
 * Exposes a settable WPF Rect region and an event raised when it changes.
 */
using System;
using System.Windows;

namespace Alsaren.Models.Img.Replay.Modes
{
    public interface IImg
    {
        event EventHandler RegionChanged;
        Rect Region { get; set; }
    }
}
