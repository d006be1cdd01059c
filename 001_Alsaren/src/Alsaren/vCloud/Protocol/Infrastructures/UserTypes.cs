/*
 * User kinds with explicit codes, running from Normal 0 to Vistor 6 without gaps.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum UserTypes
    {
        Normal = 0,
        Expert = 1,
        Reviewer = 2,
        WorkOrder = 3,
        Service = 4,
        SalesAgent = 5,
        Vistor = 6,
    }
}
