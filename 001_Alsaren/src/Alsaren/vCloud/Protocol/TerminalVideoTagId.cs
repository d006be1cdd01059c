/*
 * Numbers the push-stream and video channel members from 180001 to 180020 consecutively.
 * UserSource and TerminalSource close the block.
 */
namespace Alsaren.vCloud.Protocol
{
    internal enum TerminalVideoTagId
    {
        StartPushStreamResult = 180001,
        StopPushStreamResult = 180002,
        StopPushStreamNotification = 180003,
        StartPushStreamNotification = 180004,
        UserId = 180005,
        TerminalId = 180006,
        ChannelId = 180007,
        OpenVideoStatus = 180008,
        StartPushStreamStatus = 180009,
        StopPushStreamStatus = 180010,
        Terminals = 180011,
        Url = 180012,
        Description = 180013,
        ChannelInformationMessage = 180014,
        ChannelDescription = 180015,
        Channels = 180016,
        PushStreamStatus = 180017,

        /// <summary>
        /// StartPushStreamStatusList takes 180018 after the blank line.
        /// </summary>
        StartPushStreamStatusList = 180018,
        UserSource =180019,
        TerminalSource = 180020
    }
}
