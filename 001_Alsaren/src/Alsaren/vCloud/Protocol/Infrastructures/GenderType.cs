/*
 * Gender values; Unassigned is 0, so an unset field reads as Unassigned.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum GenderType
    {
        Unassigned,
        Male,
        Female,
    }
}
