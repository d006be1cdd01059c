using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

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
        }

        public event EventHandler<VideoFrameData> TerminalFrameDataReceived;

        private void OnRemoteVideoScreenFrameArrived(object sender, RemoteVideoFrameData e)
        {
            if (e.UserId == _terminalUserId)
            {
                TerminalFrameDataReceived?.Invoke(this, e);
            }
        }

        protected override void DoDispose()
        {
            _rtcRoom.RemoteVideoScreenFrameArrived -= OnRemoteVideoScreenFrameArrived;
            base.DoDispose();
        }
    }
}
