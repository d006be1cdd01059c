/*
 * Event data telling listeners which display mode was entered and whether the current clip matched
 * the model's AI points.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Manager
{
    public class DisplayModeArgs : EventArgs
    {
        public DisplayMode DisplayMode { get; }

        public bool IsAiClip { get; }

        public DisplayModeArgs(DisplayMode displayMode, bool isAiClip)
        {
            DisplayMode = displayMode;
            IsAiClip = isAiClip;
        }
    }
}
