using System;
using System.Threading;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    /// <summary>
    /// Plays the client's notice sound.
    /// </summary>
    public interface IMediaHelper
    {
        bool Playing { get; set; }

        void PlaySound();

        void StopSound();
    }

    /// <summary>
    /// Reports the processor and memory load until cancelled.
    /// </summary>
    public interface ISystemTestHelper
    {
        void CPUMonitor(Action<float> cpuCallback, CancellationTokenSource tokenSource);

        void MemoryMonitor(Action<float> memoryCallback, CancellationTokenSource tokenSource);
    }

    /// <summary>
    /// Measures the upload and download speed to a server.
    /// </summary>
    public interface ISpeedTestHelper
    {
        void UploadTest(string address, int port, int interval, Action<string> callback);

        void DownloadTest(string address, int port, int interval, Action<string> callback);
    }

    // Platform services a mobile client provides and the Windows client leaves unset.
    public interface IAudioPlayer
    {
    }

    public interface IPermissionsHelper
    {
    }

    public interface IMessageConvert
    {
    }

    public interface IAudioPlayHelper
    {
    }

    public interface ICameraHelper
    {
    }

    public interface IVideoRecordHelper
    {
    }

    /// <summary>
    /// What a share to another app carries.
    /// </summary>
    public class ShareInfo
    {
    }

    /// <summary>
    /// Other apps a client may look for.
    /// </summary>
    public enum AppEnum
    {
    }

    /// <summary>
    /// A live source the user picks from a list.
    /// </summary>
    public class LiveDataSourceInfo
    {
    }
}
