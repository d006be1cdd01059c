using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    /// <summary>
    /// The share window of an exam image or movie of the display: shows the share link, which a click copies, and
    /// sends the share to each checked friend or group as a share message.
    /// </summary>
    public class ShareLorvizoPageViewModel : ShareBasePageViewModel, IShareLorvizoPageViewModel
    {
        public ShareLorvizoPageViewModel(string shareUrl)
        {
            ShareUrl = shareUrl;
        }

        /// <summary>
        /// The share of one exam image or movie of the display: the link is the file's (URL-encoded) token.
        /// </summary>
        public ShareLorvizoPageViewModel(ShareType shareType, string fileId) : this(fileId)
        {
            ShareType = shareType;
        }

        public string ShareUrl { get; }

        public ShareType ShareType { get; }

        public Task ShowSharePopupAsync()
        {
            return AppManager.Instance.GetManager<IUIManager>().ShowPageAsync<IShareLorvizoPageViewModel>(this, false, false);
        }

        protected override void OnExecuteSend(object o)
        {
            var manager = AppManager.Instance.GetManager<IMessageManager>();
            foreach (var address in CheckedAddresses.ToList())
            {
                manager.ShareMessage(new ShareContext(address.GetAddress(), new ShareFileMessageParameter(LeaveMessage, ShareType, WebUtility.UrlDecode(ShareUrl))));
            }

            OnClosedRequest();
        }
    }
}
