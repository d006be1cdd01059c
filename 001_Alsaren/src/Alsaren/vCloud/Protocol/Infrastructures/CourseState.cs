/*
 * Course lifecycle states numbered 0 to 4 by order, with NotStarted first and the default.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum CourseState
    {
        NotStarted,
        Started,
        HasEnded,
        HasCanceled,
        Overdue,
    }
}
