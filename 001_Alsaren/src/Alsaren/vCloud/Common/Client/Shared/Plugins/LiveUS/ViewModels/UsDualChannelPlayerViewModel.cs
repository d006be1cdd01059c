using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels
{
    /// <summary>
    /// The player of a terminal in a real-time talk room: the terminal's ultrasound picture is the
    /// screen it shares in the room, handed on frame by frame until the player is disposed.
    /// </summary>
    public class UsDualChannelPlayerViewModel : ViewModel
    {
        private readonly IRtcRoom _rtcRoom;
        private readonly string _terminalUserId;

        public UsDualChannelPlayerViewModel(IRtcRoom rtcRoom, string terminalUserId)
        {
            _rtcRoom = rtcRoom;
            _terminalUserId = terminalUserId;
            _rtcRoom.RemoteVideoScreenFrameArrived += OnRemoteVideoScreenFrameArrived;
            _rtcRoom.RemoteVideoFrameArrived += OnRemoteVideoFrameArrived;
        }

        public event EventHandler<VideoFrameData> TerminalFrameDataReceived;

        /// <summary>
        /// A frame of the terminal's camera, shown in the small player beside its ultrasound.
        /// </summary>
        public event EventHandler<VideoFrameData> CameraFrameDataReceived;

        /// <summary>
        /// What the terminal publishes (ultrasound live, camera live).
        /// </summary>
        public TerminalInfo Terminal { get; set; }

        /// <summary>
        /// Where the player stands among the room's players, "column:count" (e.g. "1:2").
        /// </summary>
        public string PositionOnCollection { get; set; }

        /// <summary>
        /// True while the room shows the terminal's live.
        /// </summary>
        public bool IsInTerminalLive { get; set; }

        /// <summary>
        /// True while the camera is shown beside the ultrasound, so the two can be exchanged.
        /// </summary>
        public bool IsExchangeShow { get; set; }

        private void OnRemoteVideoScreenFrameArrived(object sender, RemoteVideoFrameData e)
        {
            if (e.UserId == _terminalUserId)
            {
                TerminalFrameDataReceived?.Invoke(this, e);
            }
        }

        private void OnRemoteVideoFrameArrived(object sender, RemoteVideoFrameData e)
        {
            if (e.UserId == _terminalUserId)
            {
                CameraFrameDataReceived?.Invoke(this, e);
            }
        }

        protected override void DoDispose()
        {
            _rtcRoom.RemoteVideoScreenFrameArrived -= OnRemoteVideoScreenFrameArrived;
            _rtcRoom.RemoteVideoFrameArrived -= OnRemoteVideoFrameArrived;
            base.DoDispose();
        }
    }
}
