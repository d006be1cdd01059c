/*
 * Generic holder exposing its raw elements as an array of T through Items.
 */
namespace Alsaren.ScanHq.Utilities
{
    public interface IRawData<T>
    {
        T[] Items { get; }
    }
}
