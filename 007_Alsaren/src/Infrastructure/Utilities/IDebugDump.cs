/*
 * Returns a string dump of the event handlers an object holds.
 */
namespace Alsaren.Infrastructure.Utilities
{
    public interface IDebugDump
    {
        string DumpEventHandlers();
    }
}
