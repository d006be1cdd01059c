/*
 * Posting states by order: UnDo 0 (the default), Successful 1, Failed 2.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum ReportPosterState
    {
        UnDo,
        Successful,
        Failed
    }
}
