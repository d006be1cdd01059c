using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces
{
    /// <summary>
    /// Page key the UI manager shows the background picture setting of a guest's course live window under.
    /// </summary>
    public interface IGuestBackgroundSettingPageViewModel : IPageViewModel
    {
    }
}
