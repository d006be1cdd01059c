using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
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

        /// <summary>
        /// The share of one exam image or movie of the display: what is copied is the file's (encoded) token.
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
    }
}
