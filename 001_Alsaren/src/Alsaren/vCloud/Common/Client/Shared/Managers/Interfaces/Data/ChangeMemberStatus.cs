/*
 * Result of changing a group's members, with separate cases for a missing group and missing
 * accounts.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public enum ChangeMemberStatus
    {
        GroupNotExist,
        AccountsNotExisting,
        Success,
        Fail
    }
}
