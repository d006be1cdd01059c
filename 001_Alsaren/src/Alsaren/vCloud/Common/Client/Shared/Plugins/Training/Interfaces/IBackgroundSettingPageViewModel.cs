using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces
{
    /// <summary>
    /// Page key the UI manager shows the background picture setting of the teacher's course live window under.
    /// </summary>
    public interface IBackgroundSettingPageViewModel : IPageViewModel
    {
    }
}
