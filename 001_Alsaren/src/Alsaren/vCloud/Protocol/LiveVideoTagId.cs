/*
 * Numbers the live video members from 150001 to 150046, rising by one per member with no gaps.
 * Terminal, channel, status and organization fields share the block with requests and
 * notifications. Several names, such as ChannelId and the three status members, also exist in
 * TerminalVideoTagId under 180000-block numbers, so the two enums cannot be cast into each other.
 */
namespace Alsaren.vCloud.Protocol
{
    internal enum LiveVideoTagId
    {
        FindTerminalsRequest = 150001,
        FindTerminalsResult = 150002,
        TerminalInfoMessage = 150003,
        ChannelInfoMessage = 150004,
        OpenVideo = 150005,
        VideoInfoNotification = 150006,
        CloseVideo = 150007,
        CloseVideoResult = 150008,
        UserId = 150009,
        FindString = 150010,
        TerminalId = 150011,
        /// <summary>
        /// ChannelId, OpenVideoStatus, StartPushStreamStatus and StopPushStreamStatus are 150012 to
        /// 150015 here and 180007 to 180010 in TerminalVideoTagId.
        /// </summary>
        ChannelId = 150012,
        OpenVideoStatus = 150013,
        StartPushStreamStatus = 150014,
        StopPushStreamStatus = 150015,
        Terminals = 150016,
        Id = 150017,
        CreateTime = 150018,
        IsDeleted = 150019,
        Url = 150020,
        SerialNumber = 150021,
        Description = 150022,
        TerminalIsOnline = 150023,
        CheckTerminalOnlineStatusRequest = 150024,
        CheckTerminalOnlineStatusResult = 150025,
        TerminalOnlineStatus = 150026,
        PushOpenVideoFailedNotification = 150027,
        FindTerminalDetailRequest = 150028,
        FindTerminalDetailResult = 150029,
        FileToken = 150030,
        CreatorUserId = 150031,
        TerminalName = 150032,
        TerminalModel = 150033,
        TerminalDescription = 150034,
        OrganizationDescription = 150035,
        OrganizationName = 150036,
        OrganizationId = 150037,
        CityName = 150038,
        ProvinceName = 150039,
        SupportLive = 150040,
        CameraHasOpenedNotification = 150041,
        ChannelDescription = 150042,
        Channels = 150043,
        VideoStatusMessage = 150044,
        VideoStatusMessages = 150045,

        /// <summary>
        /// LoginSource takes 150046 after the blank line, while LoginTagId has its own LoginSource
        /// at 160003.
        /// </summary>
        LoginSource = 150046
    }
}
