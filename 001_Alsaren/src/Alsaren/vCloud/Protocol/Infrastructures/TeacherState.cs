/*
 * Teacher presence numbered by order: NotEnter 0 (the default), OnLine 1, OffLine 2.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum TeacherState
    {
        NotEnter,
        OnLine,
        OffLine,
    }
}
