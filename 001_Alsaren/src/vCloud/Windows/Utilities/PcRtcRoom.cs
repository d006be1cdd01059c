/*
 * Adapts the shared TRTCChatRoom instance to the IRtcRoom interface. Enter subscribes handlers to
 * the instance's events and then enters, and each handler re-raises the matching public event.
 * Exit removes those same handlers before leaving. Screen sharing, ConnectRoom, DisConnectRoom and
 * Mute pass straight through to the instance. Because the instance is shared, Enter and Exit must
 * come in pairs: a second Enter without Exit adds every handler again, and each event is then
 * forwarded twice.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Push.Configuration;
using VideoFrameData = Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.VideoFrameData;
using Alsaren.vCloud.Protocol.Messages.Client.LiveTalking;

namespace vCloud.Windows.Utilities
{
    class PcRtcRoom : IRtcRoom
    {
        public event EventHandler<VideoFrameData> LocalVideoFrameArrived;

        public event EventHandler<VideoFrameData> LocalVideoScreenFrameArrived;

        public event EventHandler<RemoteVideoFrameData> RemoteVideoFrameArrived;

        public event EventHandler<RemoteVideoFrameData> RemoteVideoScreenFrameArrived;

        public event EventHandler<TRTCRoomErrorEnum> OnTRTCRoomEnterError;

        public event Action<string, int> RemoteUserLeaveRoomArrived;

        public event Action TryToReconnect;
        public void Enter(string accountId, bool isChat, int integerRoomId, LiveTalkingMode mode, string userSign,
            int appId)
        {
            TRTCChatRoom.Instance.LocalVideoFrameArrived += OnLocalVideoFrameArrived;
            TRTCChatRoom.Instance.LocalVideoScreenFrameArrived += OnLocalVideoScreenFrameArrived;
            TRTCChatRoom.Instance.RemoteVideoFrameArrived += OnRemoteVideoFrameArrived;
            TRTCChatRoom.Instance.RemoteVideoScreenFrameArrived += OnRemoteVideoScreenFrameArrived;
            TRTCChatRoom.Instance.OnTRTCRoomError += OnEnterTRTCRoomError;
            TRTCChatRoom.Instance.RemoteUserLeaveRoomArrived += OnRemoteUserLeaveRoomArrived;
            TRTCChatRoom.Instance.TryToReconnect += OnTryToReconnect;
            // The subscriptions above are added before this call so that frames, errors and
            // reconnect requests raised while entering already reach this object's listeners.
            TRTCChatRoom.Instance.Enter(accountId, true, integerRoomId, mode, userSign, appId);
        }

        private void OnLocalVideoScreenFrameArrived(object sender, VideoFrameData e)
        {
            // Frame events are re-raised with this adapter as the sender, not the instance's
            // sender.
            LocalVideoScreenFrameArrived?.Invoke(this, e);
        }

        public void ShareScreen()
        {
            TRTCChatRoom.Instance.ShareScreen();
        }

        public void EndShareScreen()
        {
            TRTCChatRoom.Instance.ExitShareScreen();
        }

        private void OnRemoteVideoScreenFrameArrived(object sender, RemoteVideoFrameData e)
        {
            RemoteVideoScreenFrameArrived?.Invoke(this, e);
        }

        private void OnTryToReconnect()
        {
            TryToReconnect?.Invoke();
        }

        private void OnRemoteUserLeaveRoomArrived(string userId, int reason)
        {
           // Remote-leave notices are dropped while the client manager reports IsExisting as true;
           // they are forwarded only when it is false.
           if(AppManager.Instance.GetManager<IvCloudClientManager>().IsExisting == false)
            {
                RemoteUserLeaveRoomArrived?.Invoke(userId, reason);
            }
        }

        private void OnEnterTRTCRoomError(object sender, TRTCRoomErrorEnum e)
        {
            // Unlike the frame events, the error is passed on with the instance's original sender.
            OnTRTCRoomEnterError?.Invoke(sender, e);
        }

        private void OnRemoteVideoFrameArrived(object sender, RemoteVideoFrameData e)
        {
            RemoteVideoFrameArrived?.Invoke(this, e);
        }

        private void OnLocalVideoFrameArrived(object sender, VideoFrameData e)
        {
            LocalVideoFrameArrived?.Invoke(this, e);
        }

        public void Exit()
        {
            // Handlers come off before Exit, so nothing raised while leaving reaches listeners,
            // and a later Enter starts with a single set of subscriptions.
            TRTCChatRoom.Instance.LocalVideoFrameArrived -= OnLocalVideoFrameArrived;
            TRTCChatRoom.Instance.LocalVideoScreenFrameArrived -= OnLocalVideoScreenFrameArrived;
            TRTCChatRoom.Instance.RemoteVideoFrameArrived -= OnRemoteVideoFrameArrived;
            TRTCChatRoom.Instance.RemoteVideoScreenFrameArrived -= OnRemoteVideoScreenFrameArrived;
            TRTCChatRoom.Instance.OnTRTCRoomError -= OnEnterTRTCRoomError;
            TRTCChatRoom.Instance.RemoteUserLeaveRoomArrived -= OnRemoteUserLeaveRoomArrived;
            TRTCChatRoom.Instance.TryToReconnect -= OnTryToReconnect;

            TRTCChatRoom.Instance.Exit();
        }

        public void ConnectRoom(uint roomId, string terminalId)
        {
            TRTCChatRoom.Instance.ConnectRoom(roomId,terminalId);
        }

        public void DisConnectRoom()
        {
            TRTCChatRoom.Instance.DisConnectRoom();
        }

        public void SwitchCamera()
        {
        }

        public void Mute(string userId, bool isMute)
        {
            TRTCChatRoom.Instance.Mute(userId,isMute);
        }
    }
}
