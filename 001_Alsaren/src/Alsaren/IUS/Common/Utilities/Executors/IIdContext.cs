/*
 * Exposes a read-only string identifier for a context.
 */
namespace Alsaren.IUS.Common.Utilities.Executors
{
    public interface IIdContext
    {
        string Id
        {
            get;
        }
    }
}
