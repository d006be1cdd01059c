using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page
{
    /// <summary>
    /// Written for the build (declared nowhere; the carotid display panel's view model names it): the view model
    /// of the carotid display window's panel.
    /// </summary>
    public interface ICarotid3DDisplayPanelViewModel : IViewModel
    {
    }
}
