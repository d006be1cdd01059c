/*
 * Report server kinds: DefaultStorageServer is 0 and the default, ReportUrl is 1.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum ReportServerType
    {
        DefaultStorageServer,
        ReportUrl,
    }
}
