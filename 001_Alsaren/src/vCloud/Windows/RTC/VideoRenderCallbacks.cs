// Stand-in for the RTC library's frame callbacks (Alsaren.vCloud.RTC, not in the sources): the
// engine's rendered frames are handed on as the client's frames with their stream.
using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using ManageLiteAV;

namespace Alsaren.vCloud.RTC
{
    /// <summary>
    /// This client's own video (camera or shared screen) as the engine renders it.
    /// </summary>
    public class LocalVideoRenderCallback : ITRTCVideoRenderCallback
    {
        private readonly Action<VideoFrameData, TRTCVideoStreamType> _frameArrived;

        public LocalVideoRenderCallback(Action<VideoFrameData, TRTCVideoStreamType> frameArrived)
        {
            _frameArrived = frameArrived;
        }

        public void onRenderVideoFrame(string userId, TRTCVideoStreamType streamType, TRTCVideoFrame frame)
        {
            _frameArrived(new VideoFrameData((int)frame.width, (int)frame.height, frame.data), streamType);
        }
    }

    /// <summary>
    /// Another user's video as the engine renders it.
    /// </summary>
    public class RemoteVideoRenderCallback : ITRTCVideoRenderCallback
    {
        private readonly Action<RemoteVideoFrameData, TRTCVideoStreamType> _frameArrived;

        public RemoteVideoRenderCallback(Action<RemoteVideoFrameData, TRTCVideoStreamType> frameArrived)
        {
            _frameArrived = frameArrived;
        }

        public void onRenderVideoFrame(string userId, TRTCVideoStreamType streamType, TRTCVideoFrame frame)
        {
            _frameArrived(new RemoteVideoFrameData(userId, (int)frame.width, (int)frame.height, frame.data), streamType);
        }
    }
}
