/*
 * Numbers shared organization and terminal members from 100001 to 100010, the lowest block here.
 * TerminalId's 100007 differs from its number in every other enum.
 */
namespace Alsaren.vCloud.Protocol
{
    internal enum CommonTagId
    {
        Description = 100001,
        OrganizationInfo = 100002,
        OrganizationId = 100003,
        OrganizationName = 100004,
        OrganizationDescription = 100005,
        TerminalInfo = 100006,
        TerminalId = 100007,
        TerminalName = 100008,
        TerminalDescription = 100009,

        IsShared = 100010
    }
}
