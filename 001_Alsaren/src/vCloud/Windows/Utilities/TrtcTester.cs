using System;
using ManageLiteAV;

namespace vCloud.Windows.Utilities
{
    /// <summary>
    /// The RTC engine's network speed test, one for the client: the results of a test go to the
    /// callback it was started with.
    /// </summary>
    public class TrtcTester : ITRTCCloudCallback
    {
        private readonly ITRTCCloud _cloud;
        private Action<TRTCSpeedTestResult, uint, uint> _speedTestCallback;

        public static TrtcTester Instance { get; } = new TrtcTester();

        private TrtcTester()
        {
            _cloud = ITRTCCloud.getTRTCShareInstance();
            _cloud.addCallback(this);
        }

        public void StartSpeedTest(uint sdkAppId, string userId, string userSig, Action<TRTCSpeedTestResult, uint, uint> callback)
        {
            _speedTestCallback = callback;
            _cloud.startSpeedTest(sdkAppId, userId, userSig);
        }

        public void StopSpeedTest()
        {
            _cloud.stopSpeedTest();
            _speedTestCallback = null;
        }

        public void onSpeedTest(TRTCSpeedTestResult currentResult, uint finishedCount, uint totalCount)
        {
            _speedTestCallback?.Invoke(currentResult, finishedCount, totalCount);
        }
    }
}
