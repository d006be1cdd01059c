using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces
{
    /// <summary>
    /// Page key the UI manager shows this page under.
    /// </summary>
    public interface ICarotidDisplayPageViewModel : IPageViewModel
    {
    }
}
