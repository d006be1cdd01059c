/*
 * Adapts the ILiveTester contract to the TrtcTester singleton. The constructor accepts only
 * RtcTestInfo, StartSpeedTest hands its app id, user id and signature to the singleton together
 * with a callback, and each result reaching that callback is logged and raised as
 * SpeedTestResultChanged.
 */
using System;
using ManageLiteAV;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace vCloud.Windows.Utilities
{
    /// <summary>
    /// app层接入RTC TRTC测速工具类
    /// 实现部分接口
    /// </summary>
    public class RtcLiveTester : ILiveTester
    {
        private RtcTestInfo _rtcInfo;
        public event EventHandler<object> SpeedTestResultChanged;
        public RtcLiveTester(ILiveTestInfo info)
        {
            // Any other ILiveTestInfo type, or null, fails this cast and throws, so an existing
            // tester always holds RtcTestInfo.
            var r =info as RtcTestInfo;
            if (r is null)
                throw new ArgumentException("Rtc info is null");
            _rtcInfo = r;
        }

        public void StartSpeedTest()
        {
            TrtcTester.Instance.StartSpeedTest((uint)_rtcInfo.AppId, _rtcInfo.UserId, _rtcInfo.UserSign, SpeedTestResultCallBack);
        }

        public void StopSpeedTest()
        {
            TrtcTester.Instance.StopSpeedTest();
        }

        private void SpeedTestResultCallBack(TRTCSpeedTestResult currentResult, uint finishedCount, uint totalCount)
        {
            Logger.WriteLineInfo($"TRTC Speed Result,IP:{currentResult.ip},"
                + $"Quality:{currentResult.quality},UpLost:{currentResult.upLostRate},"
                + $"DownloadLost:{currentResult.downLostRate},RTT:{currentResult.rtt},"
                + $"Count:{finishedCount}/{totalCount}");
            var q = (int)currentResult.quality;
            // The payload is an anonymous object holding quality as an int and delay as the
            // round-trip time; since its type has no name, handlers must read it through dynamic
            // or reflection.
            SpeedTestResultChanged?.Invoke(this, new { quality = q, delay = currentResult.rtt });
        }
    }
}
