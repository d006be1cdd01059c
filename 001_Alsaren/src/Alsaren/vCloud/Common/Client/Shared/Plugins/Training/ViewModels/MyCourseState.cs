/*
 * Internal states for a signed-up course: started, canceled, ended or overdue.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    internal enum MyCourseState
    {
        SignUpSuccess,
        CourseStarted,
        CourseCanceled,
        CourseEnded,
        Overdue
    }
}
