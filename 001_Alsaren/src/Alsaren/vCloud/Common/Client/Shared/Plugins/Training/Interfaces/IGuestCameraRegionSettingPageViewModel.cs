using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces
{
    /// <summary>
    /// Page key the UI manager shows the camera region setting of a guest's course live window under.
    /// </summary>
    public interface IGuestCameraRegionSettingPageViewModel : IPageViewModel
    {
    }
}
