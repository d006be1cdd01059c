/*
 * Permission levels: High is 0 and the default, Low is 1.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum UserPermissions
    {
        High,
        Low,
    }
}
