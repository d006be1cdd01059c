using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// A live link speed test (RTMP push and pull, or RTC); each result comes through
    /// SpeedTestResultChanged.
    /// </summary>
    public interface ILiveTester
    {
        event EventHandler<object> SpeedTestResultChanged;

        void StartSpeedTest();

        void StopSpeedTest();
    }

    /// <summary>
    /// What a live tester tests against.
    /// </summary>
    public interface ILiveTestInfo
    {
    }
}
