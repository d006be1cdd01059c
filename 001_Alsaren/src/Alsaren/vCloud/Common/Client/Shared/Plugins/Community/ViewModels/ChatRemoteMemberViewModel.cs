using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    /// <summary>
    /// Another user taking part in a live talk.
    /// </summary>
    public class ChatRemoteMemberViewModel : ChatTalkingMemberViewModel
    {
    }
}
