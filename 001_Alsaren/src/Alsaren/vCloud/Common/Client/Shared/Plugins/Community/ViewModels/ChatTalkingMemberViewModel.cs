using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    /// <summary>
    /// A user taking part in a live talk (this client or another one): the member player views draw its preview frames.
    /// </summary>
    public class ChatTalkingMemberViewModel : ViewModel
    {
        public event EventHandler<VideoFrameData> PreviewImageReceived;
    }
}
