using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training
{
    /// <summary>
    /// Immutable pair of a student id and that student's speaking state, used when reporting
    /// speaking states.
    /// </summary>
    public class StudentSpeakingState
    {
        public string StudentId { get; }

        public StudentState StudentState { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="studentId">Id of Student.</param>
        /// <param name="studentState">Speaking state of Student.</param>
        public StudentSpeakingState(string studentId, StudentState studentState)
        {
            StudentId = studentId;
            StudentState = studentState;
        }
    }
}
