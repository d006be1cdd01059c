/*
 * File kinds: Any is 0 and the default, Vid is 1.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum FileType
    {
        Any,
        Vid,
    }
}
