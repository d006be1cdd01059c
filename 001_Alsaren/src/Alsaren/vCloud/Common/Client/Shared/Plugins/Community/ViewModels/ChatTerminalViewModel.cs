using System;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    /// <summary>
    /// A terminal taking part in a live talk: its ultrasound live and its camera live, one shown
    /// large and the other in the small player.
    /// </summary>
    public class ChatTerminalViewModel : ViewModel
    {
        /// <summary>
        /// Raised with true when the small player moves to the right edge, false when it goes back.
        /// </summary>
        public event EventHandler<bool> SmallPlayerPositionChanged;

        /// <summary>
        /// Raised with true when the terminal's live is shown large and the camera small, false
        /// when the camera takes the large player.
        /// </summary>
        public event EventHandler<bool> CameraPositionChanged;

        /// <summary>
        /// What the terminal publishes in the talk.
        /// </summary>
        public ChatTerminalLiveInfo TerminalInfo { get; set; }

        /// <summary>
        /// True while the terminal's live is shown on another screen.
        /// </summary>
        public bool IsFenPing { get; set; }

        /// <summary>
        /// True while a click on the terminal's entry must not switch the players.
        /// </summary>
        public bool IsBlockSelectedItemPreviewMouseDown { get; set; }

        public void OnCameraPositionChanged(bool isTerminalLiveLarge)
        {
            CameraPositionChanged?.Invoke(this, isTerminalLiveLarge);
        }
    }

    /// <summary>
    /// The lives a terminal publishes in a live talk.
    /// </summary>
    public class ChatTerminalLiveInfo
    {
        public bool TerminalLiveEnabled { get; set; }

        public bool CameraLiveEnabled { get; set; }
    }
}
