using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// A frame of another user's video in a real-time talk room.
    /// </summary>
    public class RemoteVideoFrameData : VideoFrameData
    {
        public RemoteVideoFrameData(string userId, int width, int height, byte[] data) : base(width, height, data)
        {
            UserId = userId;
            Key = userId;
        }

        public string UserId { get; }
    }
}
