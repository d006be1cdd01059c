using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces
{
    /// <summary>
    /// Page key the UI manager shows the live settings of a participant's course live window (TeacherConfigWindow) under.
    /// </summary>
    public interface IParticipantTeacherConfigPageViewModel : IPageViewModel
    {
    }
}
