using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    /// <summary>
    /// Page playing a video shared in a chat, from its address.
    /// </summary>
    public class ChatPlayVideoViewModel : BasePageViewModel, IChatPlayVideoViewModel
    {
        public ChatPlayVideoViewModel(string url)
        {
            Url = url;
        }

        public string Url { get; }
    }
}
