/*
 * Paging filter with a settable start index and a read-only count.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    public interface ILimitCountFilter : IFilter
    {
        int StartIndex { get; set; }

        int Count { get; }
    }
}
