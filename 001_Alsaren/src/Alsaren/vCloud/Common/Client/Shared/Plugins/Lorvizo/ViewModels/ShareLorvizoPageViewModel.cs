using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    /// <summary>
    /// The share window of an exam record: shows the share link, which a click copies.
    /// </summary>
    public class ShareLorvizoPageViewModel : BasePageViewModel, IShareLorvizoPageViewModel
    {
        public ShareLorvizoPageViewModel(string shareUrl)
        {
            ShareUrl = shareUrl;
        }

        public string ShareUrl { get; }
    }
}
