using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page
{
    /// <summary>
    /// Page key the UI manager shows this page under.
    /// </summary>
    public interface IPrintReportPageViewModel : IPageViewModel
    {
    }
}
