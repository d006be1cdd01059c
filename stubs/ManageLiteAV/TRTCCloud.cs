// Stand-in for the TRTC SDK's cloud object and its callbacks. The real-time audio/video engine is
// a cloud service reached through a native library that is not rebuilt: the engine keeps its
// listeners, but a speed test reaches no server, so no result comes back.
using System.Collections.Generic;

namespace ManageLiteAV
{
    public enum TRTCQuality
    {
        TRTCQuality_Unknown = 0,
        TRTCQuality_Excellent = 1,
        TRTCQuality_Good = 2,
        TRTCQuality_Poor = 3,
        TRTCQuality_Bad = 4,
        TRTCQuality_Vbad = 5,
        TRTCQuality_Down = 6
    }

    /// <summary>
    /// One server's speed test result.
    /// </summary>
    public struct TRTCSpeedTestResult
    {
        public string ip;
        public TRTCQuality quality;
        public float upLostRate;
        public float downLostRate;
        public int rtt;
    }

    public interface ITRTCCloudCallback
    {
        void onSpeedTest(TRTCSpeedTestResult currentResult, uint finishedCount, uint totalCount);
    }

    public abstract class ITRTCCloud
    {
        private static ITRTCCloud _shareInstance;

        public static ITRTCCloud getTRTCShareInstance()
        {
            return _shareInstance ?? (_shareInstance = new UnreachableCloud());
        }

        public abstract void addCallback(ITRTCCloudCallback callback);

        public abstract void removeCallback(ITRTCCloudCallback callback);

        public abstract void startSpeedTest(uint sdkAppId, string userId, string userSig);

        public abstract void stopSpeedTest();

        private sealed class UnreachableCloud : ITRTCCloud
        {
            private readonly List<ITRTCCloudCallback> _callbacks = new List<ITRTCCloudCallback>();

            public override void addCallback(ITRTCCloudCallback callback)
            {
                if (!_callbacks.Contains(callback))
                {
                    _callbacks.Add(callback);
                }
            }

            public override void removeCallback(ITRTCCloudCallback callback)
            {
                _callbacks.Remove(callback);
            }

            public override void startSpeedTest(uint sdkAppId, string userId, string userSig)
            {
            }

            public override void stopSpeedTest()
            {
            }
        }
    }
}
