/*
 * Numbers the server time members from 300001 to 300003, the highest block here.
 */
namespace Alsaren.vCloud.Protocol
{
    internal enum TimeTagId
    {
        GetServerTime = 300001,
        GetServerTimeSuccess = 300002,
        CurrentServerDateTime = 300003
    }
}
