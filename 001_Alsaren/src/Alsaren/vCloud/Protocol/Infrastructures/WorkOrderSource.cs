/*
 * Work order origins: User is 0 and the default, Terminal is 1.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum WorkOrderSource
    {
        User,
        Terminal,
    }
}
