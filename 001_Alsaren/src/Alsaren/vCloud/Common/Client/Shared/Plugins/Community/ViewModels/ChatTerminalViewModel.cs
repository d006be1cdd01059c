using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    /// <summary>
    /// A terminal taking part in a live talk: its ultrasound live and its camera live, one shown
    /// large and the other in the small player.
    /// </summary>
    public class ChatTerminalViewModel : ViewModel
    {
        private readonly IRtcRoom _rtcRoom;
        private TerminalInfo _terminalInfo;

        public ChatTerminalViewModel()
        {
        }

        /// <summary>
        /// The terminal's lives in the room: its shared screen is the ultrasound live, its video
        /// the camera live.
        /// </summary>
        public ChatTerminalViewModel(IRtcRoom rtcRoom, TerminalInfo terminalInfo)
        {
            _rtcRoom = rtcRoom;
            TerminalInfo = terminalInfo;
            RefreshTerminalLive(false);
        }

        /// <summary>
        /// A frame of the terminal's ultrasound live.
        /// </summary>
        public event EventHandler<VideoFrameData> TerminalFrameDataReceived;

        /// <summary>
        /// A frame of the terminal's camera live.
        /// </summary>
        public event EventHandler<VideoFrameData> CameraFrameDataReceived;

        /// <summary>
        /// Raised when the terminal's publishing (TerminalInfo) is set anew while the talk goes on.
        /// </summary>
        public event EventHandler<TerminalInfo> TerminalInfoChangedWhileLiving;

        /// <summary>
        /// Raised with true when the small player moves to the left edge, false when it goes to the right.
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
        public TerminalInfo TerminalInfo
        {
            get => _terminalInfo;
            set
            {
                _terminalInfo = value;
                TerminalInfoChangedWhileLiving?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Where the terminal stands among the talk's players, "column:count" (e.g. "1:2").
        /// </summary>
        public string PositionOnCollection { get; set; }

        /// <summary>
        /// True when the talk is an appointment's (consultation) talk.
        /// </summary>
        public bool IsAppointment { get; set; }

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

        public void OnSmallPlayerPositionChanged(bool isLeft)
        {
            SmallPlayerPositionChanged?.Invoke(this, isLeft);
        }

        /// <summary>
        /// Takes the terminal's frames from the room again (isRefresh: a player asks after it cleared
        /// its pictures, and waits for the next frames) and gives what the terminal publishes.
        /// </summary>
        public TerminalInfo RefreshTerminalLive(bool isRefresh)
        {
            if (_rtcRoom != null)
            {
                _rtcRoom.RemoteVideoScreenFrameArrived -= OnRemoteVideoScreenFrameArrived;
                _rtcRoom.RemoteVideoFrameArrived -= OnRemoteVideoFrameArrived;
                _rtcRoom.RemoteVideoScreenFrameArrived += OnRemoteVideoScreenFrameArrived;
                _rtcRoom.RemoteVideoFrameArrived += OnRemoteVideoFrameArrived;
            }
            return TerminalInfo;
        }

        private void OnRemoteVideoScreenFrameArrived(object sender, RemoteVideoFrameData e)
        {
            if (e.UserId == TerminalInfo?.Id)
            {
                TerminalFrameDataReceived?.Invoke(this, e);
            }
        }

        private void OnRemoteVideoFrameArrived(object sender, RemoteVideoFrameData e)
        {
            if (e.UserId == TerminalInfo?.Id)
            {
                CameraFrameDataReceived?.Invoke(this, e);
            }
        }

        protected override void DoDispose()
        {
            if (_rtcRoom != null)
            {
                _rtcRoom.RemoteVideoScreenFrameArrived -= OnRemoteVideoScreenFrameArrived;
                _rtcRoom.RemoteVideoFrameArrived -= OnRemoteVideoFrameArrived;
            }
            base.DoDispose();
        }
    }
}
