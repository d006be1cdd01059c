/*
 * Internal tag enum whose only member is Dummy, set explicitly to 100000.
 */
namespace Alsaren.vCloud.Protocol
{
    internal enum vCloudTagId
    {
        Dummy = 100000,
    }
}
