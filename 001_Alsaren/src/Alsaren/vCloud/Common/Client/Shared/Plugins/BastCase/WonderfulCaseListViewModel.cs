using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.BastCase
{
    /// <summary>
    /// The case sharing site's list page: its address, to which the pages add their query
    /// parameters ("&amp;my=1", "&amp;audit=1", "&amp;isTeaching=1"). Nothing in the sources names the
    /// site's address, so it is empty until set.
    /// </summary>
    public class WonderfulCaseListViewModel : ViewModel
    {
        public string Url { get; set; }
    }
}
