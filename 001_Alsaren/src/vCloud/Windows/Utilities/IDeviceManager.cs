using System;
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace vCloud.Windows.Utilities
{
    /// <summary>
    /// The interface extends IDisposable, so the owner of an instance is expected to dispose it.
    /// </summary>
    public interface IDeviceManager : IClientManager, IDisposable
    {
        List<VideoDeviceInfo> VideoDevices { get; }
        List<AudioDeviceInfo> AudioDevices { get; }

        void Refresh();

        /// <summary>
        /// The cameras, microphones and speakers live talking offers, read again by
        /// UpdateLiveTalkingDevices.
        /// </summary>
        List<VideoDeviceInfo> CameraDevices { get; }

        List<AudioDeviceInfo> MicDevices { get; }

        List<AudioDeviceInfo> SpeakerDevices { get; }

        void UpdateLiveTalkingDevices();

        /// <summary>
        /// Plays the default microphone on the default speaker for the source, until stopped.
        /// </summary>
        void StartPlayMic(MicPlaySource source);

        /// <summary>
        /// Stops the source's microphone playback; stopAll stops every source's.
        /// </summary>
        void StopPlayMic(MicPlaySource source, bool stopAll = false);

        /// <summary>
        /// Set while a microphone test runs; the test views' level meters poll it and stop when it is cleared.
        /// </summary>
        bool IsMicTesting { get; set; }

        /// <summary>
        /// After the device settings' microphone test: no microphone is left playing on the speakers.
        /// </summary>
        void EliminateNoise();
    }
}
