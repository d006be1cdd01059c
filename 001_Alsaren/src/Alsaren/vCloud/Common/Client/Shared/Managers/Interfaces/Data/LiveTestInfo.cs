namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    /// <summary>
    /// An RTMP speed test: the stream pushed to PushUrl and pulled back from PullUrl.
    /// </summary>
    public class RtmpTestInfo : ILiveTestInfo
    {
        public string PushUrl { get; set; }

        public string PullUrl { get; set; }
    }

    /// <summary>
    /// An RTC speed test under the application and the user's signature.
    /// </summary>
    public class RtcTestInfo : ILiveTestInfo
    {
        public int AppId { get; set; }

        public string UserId { get; set; }

        public string UserSign { get; set; }
    }
}
