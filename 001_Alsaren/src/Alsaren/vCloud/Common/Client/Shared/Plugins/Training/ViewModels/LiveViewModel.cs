using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    /// <summary>
    /// Written from its caller (the training PlayerView): a live picture, its frames and its end.
    /// Nothing in the client creates or feeds one yet.
    /// </summary>
    public class LiveViewModel : ViewModel
    {
        public event EventHandler LiveStopped;

        public event EventHandler<VideoFrameData> PreviewImageReceived;

        public bool IsLive { get; set; }
    }
}
