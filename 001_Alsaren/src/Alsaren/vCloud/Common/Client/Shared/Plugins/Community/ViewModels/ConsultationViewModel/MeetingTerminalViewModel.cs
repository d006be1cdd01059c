using System;
using Alsaren.vCloud.Push.Configuration;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.ConsultationViewModel
{
    /// <summary>
    /// The terminal of a consultation meeting (ChatLiveRoomView): its ultrasound and camera lives,
    /// as a live talk's terminal, and the state of its camera live and of the meeting's board.
    /// </summary>
    public class MeetingTerminalViewModel : ChatTerminalViewModel
    {
        /// <summary>
        /// The state of the terminal's camera live changed.
        /// </summary>
        public event EventHandler<LiveStatusData> CameraLiveStatusChanged;

        /// <summary>
        /// True while the camera live is shown in the big terminal player.
        /// </summary>
        public bool IsCameraInBigTerminalPlayer { get; set; }

        /// <summary>
        /// True while this client shows its interactive board over the terminal's live.
        /// </summary>
        public bool IsShowMyInteractiveBoard { get; set; }

        public void OnCameraLiveStatusChanged(LiveStatusData liveStatus)
        {
            CameraLiveStatusChanged?.Invoke(this, liveStatus);
        }
    }
}
