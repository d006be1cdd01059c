/*
 * Read-only AccFactor as a float and AccIntervals as an int.
 */
namespace Alsaren.Infrastructure.ViewModelAdapters
{
    public interface IAccAdapter
    {
        float AccFactor { get; }
        int AccIntervals { get; }
    }
}
