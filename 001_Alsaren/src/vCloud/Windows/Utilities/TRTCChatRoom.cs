/*
 * Wraps the TRTC cloud SDK in one shared instance that joins a room, starts the local camera and
 * microphone, turns SDK video frames into .NET events and links the room to another room. Enter
 * gets the SDK's shared object, sets up logging and the encoder, registers this class as the
 * callback target and enters the room. It then blocks until onEnterRoom signals _joinRoomWiator or
 * 8 seconds pass. Exit reverses this, waiting on _leafRoomWiator, which onExitRoom signals, only
 * when the join succeeded. Availability callbacks start or stop remote views and register render
 * delegates that raise events chosen by stream type. ConnectRoom sets the cross-room target and
 * retry count, DisConnectRoom and Exit clear them, and the delayed retries in ReconnectOtherRoom
 * read them.
 */
namespace vCloud.Windows.Utilities
{
    using Alsaren.IUS.Common.Log;
    using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
    using Alsaren.vCloud.Protocol.Infrastructures;
    using Alsaren.vCloud.Protocol.Messages.Client.LiveTalking;
    using Alsaren.vCloud.Push.Configuration;
    using VideoFrameData = Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.VideoFrameData;
    using Alsaren.vCloud.RTC;
    using ManageLiteAV;
    using global::System;
    using global::System.IO;
    using global::System.Linq;
    using global::System.Threading;
    using global::System.Threading.Tasks;
    using global::System.Collections.Generic;
    using global::System.Text;
    using Alsaren.IUS.Common;

    /// <summary>
    /// Implements the SDK callback interface, so addCallback(this) in Enter sends room, user,
    /// device and capture events to the methods below.
    /// </summary>
    class TRTCChatRoom : ITRTCCloudCallback
    {
        /// <summary>
        /// Backing field for Instance; the constructor is private, so code outside the class
        /// reaches it only through that property.
        /// </summary>
        private static TRTCChatRoom _instance;
        /// <summary>
        /// Filled by Enter with the capture sources found at join time; ShareScreen reads entry 0
        /// from it, so Enter must run first.
        /// </summary>
        ITRTCScreenCaptureSourceList mScreenList = null;

        private string _localId;
        /// <summary>
        /// A positive value means a room is already joined: Enter takes the full join path only
        /// while this is &lt;= 0, and Exit sets it back to 0.
        /// </summary>
        private int _roomId;
        private LiveTalkingMode _chatMode;
        /// <summary>
        /// Overwritten on every Enter; when true, Enter starts local audio and, in front mode, the
        /// camera preview.
        /// </summary>
        private bool _startChat;
        /// <summary>
        /// Set by onEnterRoom on a nonnegative result and cleared at the end of Exit; Exit waits
        /// for onExitRoom only when it is true, and ReconnectOtherRoom reconnects only when it is
        /// true.
        /// </summary>
        private bool _chatUserEnterRoomSuccess=false;
        /// <summary>
        /// Auto-reset, so each Set from onEnterRoom releases exactly one WaitOne in Enter.
        /// </summary>
        private AutoResetEvent _joinRoomWiator = new AutoResetEvent(false);
        /// <summary>
        /// Signalled by onExitRoom and awaited in Exit.
        /// </summary>
        private AutoResetEvent _leafRoomWiator=new AutoResetEvent(false);
        /// <summary>
        /// 8000 ms. When Enter or Exit hits this timeout, it logs a warning and carries on instead
        /// of throwing.
        /// </summary>
        private const int JoinAndLeaveRoomTimeout = 8000;
        public static TRTCChatRoom Instance => _instance ?? (_instance = new TRTCChatRoom());

        /// <summary>
        /// Set by Enter and set to null at the end of Exit; most members call it directly and need
        /// Enter to have run.
        /// </summary>
        private ITRTCCloud _tRTCCloud;

        private Action<LiveStates> _updateState;

        /// <summary>
        /// Raised for local frames on the big (camera) stream; local frames of any other stream
        /// type go to LocalVideoScreenFrameArrived.
        /// </summary>
        public event EventHandler<VideoFrameData> LocalVideoFrameArrived;
        public event EventHandler<VideoFrameData> LocalVideoScreenFrameArrived;
      

        public event EventHandler<RemoteVideoFrameData> RemoteVideoFrameArrived;
        public event EventHandler<RemoteVideoFrameData> RemoteVideoScreenFrameArrived;

        /// <summary>
        /// Raised by onEnterRoom only when the join result is negative.
        /// </summary>
        public event EventHandler<TRTCRoomErrorEnum> OnTRTCRoomError;

        /// <summary>
        /// Raised with the SDK's user id and leave reason passed through unchanged.
        /// </summary>
        public event Action<string,int> RemoteUserLeaveRoomArrived;
        public event Action TryToReconnect;
#region 自定义采集结构体
        /// <summary>
        /// 自定义视频采集时用到的结构体
        /// </summary>
        private TRTCVideoFrame _videoFrame;
#endregion
        /// <summary>
        /// These delegate instances are kept in fields so the same objects are handed to the SDK on
        /// each registration and stay referenced for this object's lifetime.
        /// </summary>
        private LocalVideoRenderCallback _localVideoRenderCallback;
        private RemoteVideoRenderCallback _remoteVideoRenderCallback;
        private RemoteVideoRenderCallback _remoteVideoScreenRenderCallback;

        /// <summary>
        /// Only binds the render delegates; no SDK object exists until Enter runs.
        /// </summary>
        private TRTCChatRoom()
        {
            _localVideoRenderCallback = new LocalVideoRenderCallback(this.OnLocalVideoFrameArrived);
            _remoteVideoRenderCallback = new RemoteVideoRenderCallback(this.OnRemoteVideoFrameArrived);
        }

        /// <summary>
        /// Fixed encoder settings: 640x480 resolution, 15 fps and a bitrate value of 600, applied
        /// by Enter before entering the room.
        /// </summary>
        private TRTCVideoEncParam GetVideoEncParam()
        {
            TRTCVideoEncParam param = new TRTCVideoEncParam()
            {
                videoResolution= TRTCVideoResolution.TRTCVideoResolution_640_480, 
                 videoFps = 15, 
                 videoBitrate = 600 };


            return param;
        }

        /// <summary>
        /// Maps a GUID string to a number: it reads bytes 12-15 of Guid.ToByteArray as an Int32 and
        /// takes the absolute value. A string that is not a GUID makes the Guid constructor throw
        /// FormatException.
        /// </summary>
        private static uint ParseRoomId(string roomId)
        {
            Guid guid = new Guid(roomId);

            int v = Math.Abs(BitConverter.ToInt32(guid.ToByteArray(),12));
            Logger.WriteLineInfo($"ParseRoomId {roomId} to {v}");
            return (uint)v;
        }



        /// <summary>
        /// Mutes or unmutes the local microphone stream; before Enter or after Exit the
        /// null-conditional call does nothing.
        /// </summary>
        public void Mute(string userId, bool isMute)
        {
            _tRTCCloud?.muteLocalAudio(isMute);

        }

        /// <summary>
        /// 进入频道
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="isChat"></param>
        /// <param name="integerRoomId"></param>
        /// <param name="mode">指定（前台、后台）模式</param>
        /// <param name="userSign"></param>
        /// <param name="appId"></param>
        public void Enter(string accountId, bool isChat, int integerRoomId, LiveTalkingMode mode, string userSign, int appId)
        {
            Logger.WriteLineInfo($"RtcChatRoom {integerRoomId} Enter begin");
            _startChat = isChat;
            // A first call, or a call after Exit, does the full setup and join. A later call while
            // in a room only restarts local media, and only if isChat is true.
            if (_roomId <= 0)
            {
                _roomId = integerRoomId;
                _localId = accountId;
                _chatMode = mode;

                // Shared SDK instance; Exit drops this reference but does not destroy the shared
                // object.
                _tRTCCloud = ITRTCCloud.getTRTCShareInstance();

                

                // Asks for 120x70 thumbnails and 20x20 icons when listing capture sources for
                // ShareScreen.
                SIZE screenSize = new SIZE();
                screenSize.cx = 120;
                screenSize.cy = 70;
                SIZE size = new SIZE();
                size.cx = 20;
                size.cy = 20;
                mScreenList = _tRTCCloud.getScreenCaptureSources(ref screenSize, ref size);


                Logger.WriteLineInfo("_tRTCCloud version:" + _tRTCCloud.getSDKVersion());

                // SDK logs go under the data folder in Logs/TRTC; the folder is created if
                // missing, before setLogDirPath is called.
                string logPath = Path.Combine(CommonParameters.DataFolder, "Logs", "TRTC");
                if (!Directory.Exists(logPath))
                {
                    Directory.CreateDirectory(logPath);
                }

                _tRTCCloud.setLogCompressEnabled(false);

                _tRTCCloud.setLogDirPath(logPath);
                _tRTCCloud.setLogLevel(TRTCLogLevel.TRTCLogLevelError);
                _tRTCCloud.setLocalViewRotation(TRTCVideoRotation.TRTCVideoRotation270);

                TRTCVideoEncParam param = GetVideoEncParam();
                _tRTCCloud.setVideoEncoderParam(ref param);

                TRTCParams roomParam = new TRTCParams();
                roomParam.sdkAppId = (uint)appId;
                roomParam.roomId = (uint)integerRoomId;
                roomParam.userId = accountId;
                roomParam.userSig = userSign;
                roomParam.privateMapKey = "";
                roomParam.businessInfo = "";


                // The callback is registered before enterRoom so that onEnterRoom can reach this
                // object and release the wait below.
                _tRTCCloud.addCallback(this);
                _tRTCCloud.enterRoom(ref roomParam, TRTCAppScene.TRTCAppSceneVideoCall);
                Logger.WriteLineInfo("RtcChatRoom JoinRoom exectuted");

                // Local capture starts right after enterRoom is issued, before the join is
                // confirmed.
                if (_startChat)
                {
                    if (_chatMode==LiveTalkingMode.MODE_FRONT)
                    {
                        _tRTCCloud.startLocalPreview(IntPtr.Zero);

                        // Local frames arrive as BGRA32 buffers through _localVideoRenderCallback,
                        // which runs OnLocalVideoFrameArrived.
                        int ret = _tRTCCloud.setLocalVideoRenderCallback(TRTCVideoPixelFormat.TRTCVideoPixelFormat_BGRA32
                            , TRTCVideoBufferType.TRTCVideoBufferType_Buffer, _localVideoRenderCallback);
                        TRTCRenderParams renderParam = new TRTCRenderParams { fillMode = TRTCVideoFillMode.TRTCVideoFillMode_Fit };
                        _tRTCCloud.setLocalRenderParams(ref renderParam);
                        Logger.WriteLineInfo($"RtcChatRoom new room RegLocalVideo (1) - retValue{ret}");
                    
                    }

                    _tRTCCloud.startLocalAudio();
                }

                // Blocks the calling thread for up to 8 s. After a timeout or a failed join Enter
                // still returns normally, so callers must check state through OnTRTCRoomError or
                // later events.
                if (!_joinRoomWiator.WaitOne(JoinAndLeaveRoomTimeout))
                {
                    Logger.WriteLineWarn("RtcChatRoom Joint Room timeout");
                }
            }
            else
            {
                // Already in a room: no new join and no callback registration. The mode is updated
                // only when chatting, and unlike the first path the local render params are not
                // set again.
                if (_startChat)
                {
                    _chatMode = mode;
                    if (_chatMode == LiveTalkingMode.MODE_FRONT)
                    {
                        _tRTCCloud.startLocalPreview(IntPtr.Zero);
                        int ret = _tRTCCloud.setLocalVideoRenderCallback(TRTCVideoPixelFormat.TRTCVideoPixelFormat_BGRA32
                            , TRTCVideoBufferType.TRTCVideoBufferType_Buffer, _localVideoRenderCallback);
                        Logger.WriteLineInfo($"RtcChatRoom old room  RegLocalVideo (1)- retValue{ret}");
                    }

                    _tRTCCloud.startLocalAudio();
                }
            }

            Logger.WriteLineInfo($"RtcChatRoom {_roomId} Enter end");
        }

        /// <summary>
        /// 开启分享屏幕
        /// </summary>
        public void ShareScreen()
        {
            // Always shares the first source found when Enter ran. The all-zero rect and the sub
            // stream type mean the capture goes out as the auxiliary stream rather than the camera
            // stream.
            TRTCScreenCaptureSourceInfo info = mScreenList.getSourceInfo(0);
            RECT rect = new RECT();
            rect.top = 0;
            rect.left = 0;
            rect.right = 0;
            rect.bottom = 0;
            TRTCScreenCaptureProperty property = new TRTCScreenCaptureProperty();
            property.enableHighLight = false;
            _tRTCCloud.selectScreenCaptureTarget(ref info, ref rect, ref property);
            _tRTCCloud.startScreenCapture(
             new IntPtr(), TRTCVideoStreamType.TRTCVideoStreamTypeSub, null);
        }

        /// <summary>
        /// 退出屏幕分享
        /// </summary>
        public void ExitShareScreen()
        {
           _tRTCCloud?.stopScreenCapture();
        }

        // Usage: 发送自定义视频数据
        private void SendCustomData(int width, int height, byte[] frameBuffer)
        {
            // The frame object is created once and reused for every call; its format is fixed to
            // I420 buffers.
            if (_videoFrame == null)
            {
                _videoFrame = new TRTCVideoFrame();
                _videoFrame.videoFormat = TRTCVideoPixelFormat.TRTCVideoPixelFormat_I420;
                _videoFrame.bufferType = TRTCVideoBufferType.TRTCVideoBufferType_Buffer;
            }
            
            _videoFrame.width = (uint)width;
            _videoFrame.height = (uint)height;
            _videoFrame.data = frameBuffer;
            // A null buffer gives length 0; the timestamp is always sent as 0.
            _videoFrame.length = (uint)(frameBuffer?.Length ?? 0);
            _videoFrame.timestamp = 0;

            _tRTCCloud?.sendCustomVideoData(_videoFrame);
        }

        /// <summary>
        /// 退出房间
        /// </summary>
        public void Exit()
        {
            Logger.WriteLineInfo($"RtcChatRoom {_roomId} Exit begin");
            // With no SDK object (never entered, or already exited), Exit only logs and returns,
            // so repeated calls are harmless.
            if (_tRTCCloud == null)
            {
                Logger.WriteLineInfo($"RtcChatRoom exit failed since instance is null. ");
                return;
            }
            
            // All local and remote media is stopped and muted before exitRoom is called.
            _tRTCCloud.stopAllRemoteView();
            _tRTCCloud.stopLocalPreview();
            _tRTCCloud.stopLocalAudio();
            _tRTCCloud.muteLocalAudio(true);
            _tRTCCloud.muteLocalVideo(true);
            _tRTCCloud.stopScreenCapture();
            // Resets the room and cross-room state, so the next Enter takes the full join path and
            // callbacks that trigger reconnects see an empty target.
            _roomId = 0;
            _localId = string.Empty;
            _connectRoomId = 0;
            _connectUserId = string.Empty;
            _tRTCCloud.exitRoom();
            // Waits for onExitRoom only if the join had succeeded; otherwise it goes straight to
            // cleanup.
            if (_chatUserEnterRoomSuccess && !_leafRoomWiator.WaitOne(JoinAndLeaveRoomTimeout))
            {
                Logger.WriteLineWarn("RtcChatRoom exit Room timeout");
            }
            _chatUserEnterRoomSuccess = false;

            // The callback is removed only after the wait, so onExitRoom can still arrive and
            // signal during it.
            _tRTCCloud.removeCallback(this);
            _tRTCCloud.setLogCallback(null);
            _tRTCCloud = null;
            Logger.WriteLineInfo($"RtcChatRoom {_roomId} Exit and destroy tRTCCloud  end ");
        }

        #region callback
        private void OnLocalVideoFrameArrived(VideoFrameData data, TRTCVideoStreamType streamType)
        {
            // Only the big stream counts as camera video; every other stream type is treated as
            // screen share.
            if (streamType== TRTCVideoStreamType.TRTCVideoStreamTypeBig)
                LocalVideoFrameArrived?.Invoke(this, data);
            else
                LocalVideoScreenFrameArrived?.Invoke(this, data);
        }

        private void OnRemoteVideoFrameArrived(RemoteVideoFrameData data, TRTCVideoStreamType streamType)
        {
            if (streamType == TRTCVideoStreamType.TRTCVideoStreamTypeBig)
                RemoteVideoFrameArrived?.Invoke(this, data);
            else
                RemoteVideoScreenFrameArrived?.Invoke(this, data);
        }

        /// <summary>
        /// SDK errors are only logged here; they are not raised through OnTRTCRoomError.
        /// </summary>
        public void onError(TXLiteAVError errCode, string errMsg, IntPtr arg)
        {
            Logger.WriteLineInfo($"onError errCode:{errCode}, msg:{errMsg}, arg:{arg}");

        }
        public void onWarning(TXLiteAVWarning warningCode, string warningMsg, IntPtr arg)
        {
            Logger.WriteLineInfo($"onWarning errCode: {warningCode}, msg:{warningMsg}, arg:{arg}");
        }
        public void onEnterRoom(int result)
        {
            Logger.WriteLineInfo($"onEnterRoom result: {result}");

            // Signals before checking the result, so Enter is released on both success and
            // failure.
            _joinRoomWiator.Set();
            if (result >= 0)
            {
                _chatUserEnterRoomSuccess = true;

               
            }
            else
            {
                // A negative result is passed to the error event together with
                // TRTCRoomErrorEnum.Enter.
                OnTRTCRoomError?.Invoke(result, TRTCRoomErrorEnum.Enter);
            }
        }

        public void onExitRoom(int reason)
        {
            Logger.WriteLineInfo($"onExitRoom reason: {reason}");
            _leafRoomWiator.Set();

        }

        public void onSwitchRole(TXLiteAVError errCode, string errMsg)
        {
            Logger.WriteLineInfo("onSwitchRole errCode: " +  errCode.ToString() + ", errMsg: " + errMsg);
        }
        #region 主插副

        private  uint _connectRoomId;
        private  int _reconnectTryCount;
        private  string _connectUserId;
        /// <summary>
        /// Builds the cross-room request as JSON and stores the target for retries; for example
        /// roomId 1234 and terminal "t1" give {"roomId":1234,"userId":"t1"}. The outcome comes back
        /// in onConnectOtherRoom.
        /// </summary>
        internal  void ConnectRoom(uint roomId, string terminalId)
        {
            dynamic jobj = new Newtonsoft.Json.Linq.JObject();
            
            jobj["roomId"] = roomId;
            jobj["userId"] = terminalId;
            _connectRoomId = roomId;
            _connectUserId = terminalId;

            var jsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(jobj);
            Logger.WriteLineInfo($"TRTC ConnectRoom Room id {roomId} - terminal id: {terminalId}");
            _tRTCCloud.connectOtherRoom(jsonStr);
        }
        /// <summary>
        /// Only clears the stored target and retry count, which stops later automatic retries; it
        /// makes no SDK call.
        /// </summary>
        internal  void DisConnectRoom()
        {
            Logger.WriteLineInfo($"TRTC DisConnectRoom _connectRoomId {_connectRoomId}-_connectUserId:{_connectUserId},_reconnectTryCount:{_reconnectTryCount}");
            _connectRoomId = 0;
            _connectUserId = "";
            _reconnectTryCount = 0;
        }

        public void onConnectOtherRoom(string userId, TXLiteAVError errCode, string errMsg)
        {
            Logger.WriteLineInfo($"onConnectOtherRoom userId :{userId}, errCode: {errCode.ToString()}, errMsg: {errMsg},_connectRoomId:{_connectRoomId},_connectUserId:{_connectUserId},_reconnectTryCount:{_reconnectTryCount}");

            // Retries only while the count is <= 5 and a target is stored. The count rises inside
            // ReconnectOtherRoom after its delay, so counts 0 through 5 each allow a retry. A
            // success resets the count to 0.
            if (errCode != TXLiteAVError.TXLiteAVOK && _reconnectTryCount <= 5 && _connectRoomId != 0 && _connectUserId != "")
            {
                ReconnectOtherRoom("onConnectOtherRoom failed");
            }
            if (errCode == TXLiteAVError.TXLiteAVOK)
                _reconnectTryCount = 0;

        }

        public void onDisconnectOtherRoom(TXLiteAVError errCode, string errMsg)
        {
            Logger.WriteLineInfo("onDisconnectOtherRoom errCode: " + errCode.ToString() + ", errMsg: " + errMsg);
        }
#endregion

        public void onRemoteUserEnterRoom(string userId)
        {
      
        }

        /// <summary>
        /// Passes the leave straight on to subscribers without changing any local state.
        /// </summary>
        public void onRemoteUserLeaveRoom(string userId, int reason)//5 UDP超时 4被提出房间
        {
            RemoteUserLeaveRoomArrived?.Invoke( userId, reason);

        }



        /// <summary>
        /// create callback event which tell ourself user video available
        /// and invoke this function
        /// </summary>
        /// <param name="userId">userId</param>
        /// <param name="available">true：视频可用；false：视频不可用</param>
        public void onUserVideoAvailable(string userId, bool available)
        {
            // When video becomes available, the remote view is started with no window handle and a
            // BGRA32 buffer callback is registered, so frames reach RemoteVideoFrameArrived.
            if (available)
            {
                _tRTCCloud.startRemoteView(userId, IntPtr.Zero);
                _tRTCCloud.setRemoteVideoRenderCallback(userId, TRTCVideoPixelFormat.TRTCVideoPixelFormat_BGRA32, TRTCVideoBufferType.TRTCVideoBufferType_Buffer, _remoteVideoRenderCallback);
            }
            else
            {
                _tRTCCloud.stopRemoteView(userId);
                // Registering null removes this user's render callback after the view stops.
                _tRTCCloud.setRemoteVideoRenderCallback(userId, TRTCVideoPixelFormat.TRTCVideoPixelFormat_BGRA32, TRTCVideoBufferType.TRTCVideoBufferType_Buffer, null);
                // When the linked room's user loses video, a reconnect is scheduled on the thread
                // pool while the count is <= 3, a lower limit than onConnectOtherRoom's 5.
                if (!string.IsNullOrEmpty(_connectUserId)&&_connectUserId==userId&&_reconnectTryCount<=3)
                {
                    Task.Run((Action)(() =>
                    {
                       ReconnectOtherRoom("onUserVideoAvailable false");
                    }));
                }
                
            }
            Logger.WriteLineInfo($"onUserVideoAvailable userId: {userId}, available: {available}");
        }

        /// <summary>
        /// 屏幕分享流可用设计为会议室消息通知
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="available"></param>
        public void onUserSubStreamAvailable(string userId, bool available)
        {
            if (available)
            {
                // Sets fit render params before starting the sub-stream view so they apply from
                // the first frame.
                TRTCRenderParams param = new TRTCRenderParams { fillMode = TRTCVideoFillMode.TRTCVideoFillMode_Fit };
                _tRTCCloud.setRemoteRenderParams(userId, TRTCVideoStreamType.TRTCVideoStreamTypeSub, ref param);
                _tRTCCloud.startRemoteView(userId, TRTCVideoStreamType.TRTCVideoStreamTypeSub, IntPtr.Zero);
            }
            else
            {
                _tRTCCloud.stopRemoteView(userId, TRTCVideoStreamType.TRTCVideoStreamTypeSub);
            }

            Logger.WriteLineInfo($"onUserVideoAvailable userId: {userId}, available: {available}");
        }

        /// <summary>
        /// Waits one second, then reconnects only if this client is still in its own room. It
        /// increments the count either way, so skipped attempts also count toward the limit; for
        /// example, a count of 3 becomes 4, which stops the onUserVideoAvailable path while
        /// onConnectOtherRoom can still retry.
        /// </summary>
        private async void ReconnectOtherRoom(string reason)
        {
            await Task.Delay(1000);
            if (_chatUserEnterRoomSuccess)
            {
                Logger.WriteLineInfo($"Reason:{reason}, OnReconnect Other Room userId: {_connectUserId}, roomId {_connectRoomId}");
                ConnectRoom(_connectRoomId, _connectUserId);
            }
            _reconnectTryCount++;
        }
        public void onUserAudioAvailable(string userId, bool available)
        {
            Logger.WriteLineInfo($"onUserAudioAvailable userId: {userId}, available: {available}");
        }
   

        public void onFirstVideoFrame(string userId, TRTCVideoStreamType streamType, int width, int height)
        {
            Logger.WriteLineInfo($"onFirstVideoFrame userId: {userId}, streamType: {streamType.ToString()}, width:{width}, height:{height}");
        }

        public void onFirstAudioFrame(string userId)
        {
            Logger.WriteLineInfo($"onFirstAudioFrame userId: {userId}");
        }

        public void onSendFirstLocalVideoFrame(TRTCVideoStreamType streamType)
        {
        }

        public void onSendFirstLocalAudioFrame()
        {
        }

        public void onUserEnter(string userId)
        {
        }

        public void onUserExit(string userId, int reason)
        {
        }

        public void onNetworkQuality(TRTCQualityInfo localQuality, TRTCQualityInfo[] remoteQuality, uint remoteQualityCount)
        {
        }


        public void onStatistics(TRTCStatistics statis)
        {
        }

        public void onConnectionLost()
        {
            Logger.WriteLineInfo($"onConnectionLost");
        }
        public void onTryToReconnect()
        {
            // Subscribers are notified before the log line is written.
            TryToReconnect?.Invoke();

            Logger.WriteLineInfo($"onTryToReconnect");
        }


        public void onConnectionRecovery()
        {
            Logger.WriteLineInfo($"onConnectionRecovery");
        }

        public void onSpeedTest(TRTCSpeedTestResult currentResult, uint finishedCount, uint totalCount)
        {
        }

        public void onCameraDidReady()
        {
            Logger.WriteLineInfo($"onCameraDidReady");
        }

        public void onMicDidReady()
        {
            Logger.WriteLineInfo($"onMicDidReady");
        }

        public void onUserVoiceVolume(TRTCVolumeInfo[] userVolumes, uint userVolumesCount, uint totalVolume)
        {
        }

        public void onDeviceChange(string deviceId, TRTCDeviceType type, TRTCDeviceState state)
        {
        }

        public void onTestMicVolume(uint volume)
        {
        }

        public void onTestSpeakerVolume(uint volume)
        {
        }

        // 收到自定义消息回调
        public void onRecvCustomCmdMsg(string userId, int cmdID, uint seq, Byte[] msg, uint msgSize)
        {
        }

        // 自定义消息丢失回调
        public void onMissCustomCmdMsg(string userId, int cmdId, int errCode, int missed)
        {
        }

        // 收到SEI消息回调
        public void onRecvSEIMsg(string userId, Byte[] message, uint msgSize)
        {
        }


        public void onStartPublishCDNStream(int errCode, string errMsg)
        {
            // no impl
        }

        public void onStopPublishCDNStream(int errCode, string errMsg)
        {
            // no impl
        }

        // 设置云端的混流转码参数结果的回调
        public void onSetMixTranscodingConfig(int errCode, string errMsg)
        {
            //no impl
        }

        public void onAudioEffectFinished(int effectId, int code)
        {
        }

        // 伴音开始播放的回调
        public void onPlayBGMBegin(TXLiteAVError errCode)
        {
            //no impl
        }

        public void onPlayBGMProgress(uint progressMS, uint durationMS)
        {
            //no impl
        }

        public void onPlayBGMComplete(TXLiteAVError errCode)
        {
            //no impl
        }

        public void onStartPublishing(int errCode, string errMsg)
        {
            Logger.WriteLineInfo($"onStartPublishing errCode: " + errCode.ToString() + ", errMsg: " + errMsg);
        }

        public void onStopPublishing(int errCode, string errMsg)
        {
            Logger.WriteLineInfo($"onStopPublishing errCode: " + errCode.ToString() + ", errMsg: " + errMsg);
        }

        public void onSwitchRoom(TXLiteAVError errCode, string errMsg)
        {
            Logger.WriteLineInfo($"onSwitchRoom: " + errCode.ToString() + ", errMsg: " + errMsg);
        }

        public void onAudioDeviceCaptureVolumeChanged(uint volume, bool muted)
        {
            // Logs the capture device's volume and mute flag.
            Logger.WriteLineInfo($"onAudioDeviceCaptureVolumeChanged: " + volume.ToString() + ", errMsg: " + muted.ToString());
        }

        public void onAudioDevicePlayoutVolumeChanged(uint volume, bool muted)
        {
            // Logs the playout device's volume and mute flag.
            Logger.WriteLineInfo($"onAudioDevicePlayoutVolumeChanged: " + volume.ToString() + ", errMsg: " + muted.ToString());
        }
        #region 辅助流分享
        public void onScreenCaptureCovered()
        {
            
        }

        public void onScreenCaptureStarted()
        {
        }

        public void onScreenCapturePaused(int reason)
        {
            
        }

        public void onScreenCaptureResumed(int reason)
        {
            
        }

        public void onScreenCaptureStoped(int reason)
        {
        }


        #endregion


        #endregion
    }
}
