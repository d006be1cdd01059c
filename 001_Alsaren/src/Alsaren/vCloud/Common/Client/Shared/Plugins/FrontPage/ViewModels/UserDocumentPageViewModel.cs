using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.FrontPage.ViewModels
{
    /// <summary>
    /// A user document (agreement, manual) shown in a browser window at its link.
    /// </summary>
    public class UserDocumentPageViewModel : BasePageViewModel, IUserDocumentPageViewModel
    {
        public UserDocumentPageViewModel(string link)
        {
            Link = link;
        }

        /// <summary>
        /// The document's absolute address.
        /// </summary>
        public string Link { get; }
    }
}
