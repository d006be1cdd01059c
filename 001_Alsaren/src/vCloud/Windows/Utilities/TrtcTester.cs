using System;
using ManageLiteAV;

namespace vCloud.Windows.Utilities
{
    /// <summary>
    /// The RTC engine's network speed test and microphone/speaker tests, one for the client: the
    /// results of a test go to the callback it was started with.
    /// </summary>
    public class TrtcTester : ITRTCCloudCallback
    {
        private readonly ITRTCCloud _cloud;
        private Action<TRTCSpeedTestResult, uint, uint> _speedTestCallback;
        private Action<uint> _micTestCallback;
        private Action<uint> _speakerTestCallback;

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

        /// <summary>
        /// The microphone test of the device check: the volumes heard go to the callback.
        /// </summary>
        public void StartMicTest(string micId, string speakerId, Action<uint> callback)
        {
            _micTestCallback = callback;
            var deviceManager = _cloud.getDeviceManager();
            deviceManager.setCurrentDevice(TXMediaDeviceType.TXMediaDeviceTypeMic, micId);
            deviceManager.setCurrentDevice(TXMediaDeviceType.TXMediaDeviceTypeSpeaker, speakerId);
            deviceManager.startMicDeviceTest(300);
        }

        public void StopMicTest()
        {
            _cloud.getDeviceManager().stopMicDeviceTest();
            _micTestCallback = null;
        }

        public void SetSpeakerVolume(uint volume)
        {
            _cloud.getDeviceManager().setCurrentDeviceVolume(TXMediaDeviceType.TXMediaDeviceTypeSpeaker, volume);
        }

        /// <summary>
        /// The speaker test of the device check: plays the file and passes the volumes played.
        /// </summary>
        public void StartSpeakerTest(string speakerId, string filePath, Action<uint> callback)
        {
            _speakerTestCallback = callback;
            var deviceManager = _cloud.getDeviceManager();
            deviceManager.setCurrentDevice(TXMediaDeviceType.TXMediaDeviceTypeSpeaker, speakerId);
            deviceManager.startSpeakerDeviceTest(filePath);
        }

        public void StopSpeakerTest()
        {
            _cloud.getDeviceManager().stopSpeakerDeviceTest();
            _speakerTestCallback = null;
        }

        public void onTestMicVolume(uint volume)
        {
            _micTestCallback?.Invoke(volume);
        }

        public void onTestSpeakerVolume(uint volume)
        {
            _speakerTestCallback?.Invoke(volume);
        }
    }
}
