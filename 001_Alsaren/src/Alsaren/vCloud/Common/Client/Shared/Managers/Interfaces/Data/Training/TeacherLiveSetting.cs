namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training
{
    /// <summary>
    /// The settings of the teacher's course live: while the course picture fills the screen, a new message
    /// is noted by the chat area's indicator when EnableNewMessageNote is on.
    /// </summary>
    public class TeacherLiveSetting
    {
        public bool EnableNewMessageNote { get; set; } = true;
    }
}
