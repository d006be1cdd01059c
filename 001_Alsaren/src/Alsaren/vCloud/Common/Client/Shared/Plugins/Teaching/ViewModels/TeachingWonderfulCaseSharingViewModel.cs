using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.BastCase;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    /// <summary>
    /// Tab showing the case sharing site inside teaching (the view adds "&amp;isTeaching=1" to its address).
    /// </summary>
    public class TeachingWonderfulCaseSharingViewModel : ViewModel
    {
        public WonderfulCaseListViewModel WonderfulCaseListViewModel { get; } = new WonderfulCaseListViewModel();
    }
}
