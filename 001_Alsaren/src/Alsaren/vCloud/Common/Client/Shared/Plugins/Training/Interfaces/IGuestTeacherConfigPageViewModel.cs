using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces
{
    /// <summary>
    /// Page key the UI manager shows the live settings of a guest's course live window (TeacherConfigWindow) under.
    /// </summary>
    public interface IGuestTeacherConfigPageViewModel : IPageViewModel
    {
    }
}
