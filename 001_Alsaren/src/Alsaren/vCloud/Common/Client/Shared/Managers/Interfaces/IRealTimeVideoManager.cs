using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// The cart system's live picture from its ultrasound, prepared before the main page shows.
    /// </summary>
    public interface IRealTimeVideoManager : IClientManager, ILoadDataBeforeShowMainPageManager
    {
        /// <summary>
        /// The VBox entered (true) or left (false) its local acquisition mode.
        /// </summary>
        event EventHandler<bool> LocalMiningModeStateReceived;

        /// <summary>
        /// A frame of the live picture.
        /// </summary>
        event EventHandler<VideoFrameData> VideoFrameReceived;

        /// <summary>
        /// The local acquisition is being closed.
        /// </summary>
        event Action OnLocalMiningClose;
    }
}
