/*
 * Read-only notice that a student's sign-up for a course changed, with the new state as a flag. It
 * does not derive from EventArgs.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training
{
    public class SignUpStateChangedArgs
    {
        public string CourseId { get; }

        public string StudentId { get; }

        public bool IsSignedUp { get; }

        public SignUpStateChangedArgs(string courseId, string studentId, bool isSignedUp)
        {
            CourseId = courseId;
            StudentId = studentId;
            IsSignedUp = isSignedUp;
        }
    }
}
