using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces
{
    /// <summary>
    /// Page key the UI manager shows the teacher's live settings (TeacherConfigWindow, owned by the teacher's course live window) under.
    /// </summary>
    public interface ITeacherConfigPageViewModel : IPageViewModel
    {
    }
}
