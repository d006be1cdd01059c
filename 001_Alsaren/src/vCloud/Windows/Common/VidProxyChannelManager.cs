using System;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using DisplayPlugin.Managers.Interfaces;

namespace vCloud.Windows.Common
{
    /// <summary>
    /// The client's display channels as a display plugin sees them; Share shares an image or movie
    /// the way the client's own display does.
    /// </summary>
    public class VidProxyChannelManager : IVidChannelManager
    {
        private readonly IDisplayChannelManager _displayChannelManager;

        public VidProxyChannelManager(IDisplayChannelManager displayChannelManager)
        {
            _displayChannelManager = displayChannelManager;
        }

        public Action<string, bool> Share { get; set; }
    }
}
