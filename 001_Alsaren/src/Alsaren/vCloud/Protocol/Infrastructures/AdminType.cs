/*
 * Two administrator kinds with implicit values: SystemAdmin is 0 and the default, ResoureAdmin is
 * 1.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum AdminType
    {
        SystemAdmin,
        ResoureAdmin,
    }
}
