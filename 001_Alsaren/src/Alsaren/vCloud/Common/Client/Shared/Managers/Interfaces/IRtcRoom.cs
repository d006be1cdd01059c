using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// A real-time talk room of the platform's RTC engine, as the live play manager makes one.
    /// </summary>
    public interface IRtcRoom
    {
        /// <summary>
        /// A camera frame of a user in the room.
        /// </summary>
        event EventHandler<RemoteVideoFrameData> RemoteVideoFrameArrived;

        /// <summary>
        /// A frame of the screen a user in the room shares.
        /// </summary>
        event EventHandler<RemoteVideoFrameData> RemoteVideoScreenFrameArrived;

        /// <summary>
        /// A user (id) left the room (reason).
        /// </summary>
        event Action<string, int> RemoteUserLeaveRoomArrived;
    }
}
