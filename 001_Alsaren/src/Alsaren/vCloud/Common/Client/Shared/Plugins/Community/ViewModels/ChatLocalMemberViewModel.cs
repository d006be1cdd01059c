using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    /// <summary>
    /// This client in a live talk.
    /// </summary>
    public class ChatLocalMemberViewModel : ChatTalkingMemberViewModel
    {
    }
}
