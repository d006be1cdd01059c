/*
 * Keeps lists of the capture and playback devices the client can use, and plays microphone input
 * straight to the output for testing. Refresh rebuilds the DirectShow audio input list and updates
 * the video list in place. UpdateLiveTalkingDevices refreshes, copies the video list into
 * CameraDevices and reads active Core Audio endpoints into MicDevices and SpeakerDevices.
 * Microphone playback holds one recorder and player pair per MicPlaySource in a dictionary, and
 * every start first stops any pair already held for that source. Failures during device
 * enumeration are logged, not thrown.
 */
using System.Collections.Generic;
using System.Linq;
using Accord.Video.DirectShow;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using NAudio.CoreAudioApi;
using NAudio.Wave;

namespace vCloud.Windows.Utilities
{
    public class DeviceManager : ClientManager, IDeviceManager
    {
        /// <summary>
        /// VideoDevices keeps the same objects across refreshes for devices that are still present;
        /// AudioDevices is rebuilt each time, with DirectShow moniker strings as sources.
        /// </summary>
        public List<VideoDeviceInfo> VideoDevices { get; }
        public List<AudioDeviceInfo> AudioDevices { get; }

        /// <summary>
        /// Filled only by UpdateLiveTalkingDevices; MicDevices and SpeakerDevices use Core Audio
        /// endpoint ids as sources, unlike AudioDevices.
        /// </summary>
        public List<VideoDeviceInfo> CameraDevices { get; } = new List<VideoDeviceInfo>();
        public List<AudioDeviceInfo> MicDevices { get; } = new List<AudioDeviceInfo>();
        public List<AudioDeviceInfo> SpeakerDevices { get; } = new List<AudioDeviceInfo>();

        /// <summary>
        /// One recorder and player pair per source; owned here and disposed by StopPlayMic.
        /// </summary>
        private readonly Dictionary<MicPlaySource, (WaveInEvent WaveIn, WaveOutEvent WaveOut)> _micPlays = new Dictionary<MicPlaySource, (WaveInEvent, WaveOutEvent)>();

        public DeviceManager()
        {
            this.VideoDevices = new List<VideoDeviceInfo>();
            this.AudioDevices = new List<AudioDeviceInfo>();
        }

        /// <summary>
        /// Cameras are the DirectShow video devices; microphones and speakers are the active audio
        /// endpoints, by name and endpoint id.
        /// </summary>
        public void UpdateLiveTalkingDevices()
        {
            try
            {
                // Refresh catches and logs its own errors, so a failed video enumeration does not
                // stop the audio endpoint lists below from being rebuilt.
                Refresh();
                CameraDevices.Clear();
                // Copies references: CameraDevices shares the VideoDeviceInfo objects but is not
                // updated by later Refresh calls.
                CameraDevices.AddRange(VideoDevices);
                using (var enumerator = new MMDeviceEnumerator())
                {
                    // If enumeration throws after a Clear, that list stays empty or partly filled
                    // until the next successful update.
                    MicDevices.Clear();
                    MicDevices.AddRange(enumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active).Select(d => new AudioDeviceInfo(d.FriendlyName, d.ID)));
                    SpeakerDevices.Clear();
                    SpeakerDevices.AddRange(enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active).Select(d => new AudioDeviceInfo(d.FriendlyName, d.ID)));
                }
            }
            catch (System.Exception e)
            {
                Logger.WriteLineError($"Error when update live talking devices {e}");
            }
        }

        public void StartPlayMic(MicPlaySource source)
        {
            // Stopping first ensures a source never has two pairs running and disposes the old
            // pair.
            StopPlayMic(source);
            var waveIn = new WaveInEvent();
            // When playback falls behind and the buffer fills, new samples are dropped instead of
            // causing an exception.
            var buffer = new BufferedWaveProvider(waveIn.WaveFormat) { DiscardOnBufferOverflow = true };
            waveIn.DataAvailable += (s, e) => buffer.AddSamples(e.Buffer, 0, e.BytesRecorded);
            var waveOut = new WaveOutEvent();
            waveOut.Init(buffer);
            // Stored before starting, so StopPlayMic can still reach and dispose the pair if
            // starting fails.
            _micPlays[source] = (waveIn, waveOut);
            waveIn.StartRecording();
            waveOut.Play();
        }

        public void StopPlayMic(MicPlaySource source, bool stopAll = false)
        {
            // With stopAll set, the source argument is ignored and the keys are copied first,
            // because removing entries while iterating the live key collection would throw; a
            // source with no pair is skipped.
            foreach (var playSource in stopAll ? _micPlays.Keys.ToList() : new List<MicPlaySource> { source })
            {
                if (_micPlays.TryGetValue(playSource, out var play))
                {
                    play.WaveIn.StopRecording();
                    play.WaveIn.Dispose();
                    play.WaveOut.Stop();
                    play.WaveOut.Dispose();
                    _micPlays.Remove(playSource);
                }
            }
        }

        public bool IsMicTesting { get; set; }

        public void EliminateNoise()
        {
            // stopAll makes this stop every source, not only Main.
            StopPlayMic(MicPlaySource.Main, true);
        }

        public void Refresh()
        {
            try
            {
                // Both calls run inside one try, so an exception in the video refresh skips the
                // audio refresh.
                this.RefreshVideoDevices();
                this.RefreshAudioDevices();
            }
            catch (System.Exception e)
            {
                Logger.WriteLineError($"Error when refresh device info {e}");
            }
        }

        private void RefreshAudioDevices()
        {
            this.AudioDevices.Clear();
            foreach (var info in
              new FilterInfoCollection(FilterCategory.AudioInputDevice).Cast<FilterInfo>())
            {
                AudioDevices.Add(new AudioDeviceInfo(info.Name, info.MonikerString));
            }
        }

        private void RefreshVideoDevices()
        {
            var filters = new FilterInfoCollection(FilterCategory.VideoInputDevice).Cast<FilterInfo>().ToArray();
            // remove no exist devices
            var videoDevices = this.VideoDevices.ToArray();
            for (int i = 0; i < videoDevices.Length; i++)
            {
                var deviceInfo = videoDevices[i];
                // Example: the list holds A and B and the scan finds B and C; A is removed here, B
                // is kept with its selections, and C is added below, giving B, C.
                if (filters.All(x => x.MonikerString != deviceInfo.Source))
                {
                    this.VideoDevices.Remove(deviceInfo);
                }
            }
            // add new devices
            foreach (var filter in filters)
            {
                // A moniker listed twice is added once, because the first copy is already in the
                // list when the second is checked.
                if (this.VideoDevices.All(x => x.Source != filter.MonikerString))
                {
                    var device = new VideoCaptureDevice(filter.MonikerString);
                    // Lazy query, evaluated when VideoDeviceInfo copies it into its list.
                    var availablePins = device.AvailableCrossbarVideoInputs.Select(input => new VideoConnectionPin(VideoConnectorTypeHelper.GetConnectionType(input.Type), input.Index));

                    var availableResolutions = device.VideoCapabilities.Select(
                        capability => new VideoResolution(capability.FrameSize.Width, capability.FrameSize.Height,
                            capability.AverageFrameRate));

                    this.VideoDevices.Add(new VideoDeviceInfo(filter.Name,
                        filter.MonikerString,
                        availablePins,
                        availableResolutions,
                        windowHandle =>
                        {
                            // Each call opens a fresh capture device for the moniker and shows its
                            // property dialog, owned by the given window.
                            var adDevice = new VideoCaptureDevice(filter.MonikerString);
                            adDevice.DisplayPropertyPage(windowHandle);
                        })
                    );
                }
            }
        }
    }
    /// <summary>
    /// Maps the library's physical connector types to VideoConnectorType; non-video connector types
    /// map to Default.
    /// </summary>
    internal class VideoConnectorTypeHelper
    {
        public static VideoConnectorType GetConnectionType(PhysicalConnectorType connectorType)
        {
            switch (connectorType)
            {
                case PhysicalConnectorType.VideoTuner:
                    return VideoConnectorType.Tuner;
                case PhysicalConnectorType.VideoComposite:
                    return VideoConnectorType.Composite;
                case PhysicalConnectorType.VideoSVideo:
                    return VideoConnectorType.SVideo;
                case PhysicalConnectorType.VideoRGB:
                    return VideoConnectorType.RGB;
                case PhysicalConnectorType.VideoYRYBY:
                    return VideoConnectorType.YRYBY;
                case PhysicalConnectorType.VideoSerialDigital:
                    return VideoConnectorType.SerialDigital;
                case PhysicalConnectorType.VideoParallelDigital:
                    return VideoConnectorType.ParallelDigital;
                case PhysicalConnectorType.VideoSCSI:
                    return VideoConnectorType.SCSI;
                case PhysicalConnectorType.VideoAUX:
                    return VideoConnectorType.AUX;
                case PhysicalConnectorType.Video1394:
                    return VideoConnectorType.IEEE1394;
                case PhysicalConnectorType.VideoUSB:
                    return VideoConnectorType.USB;
                case PhysicalConnectorType.VideoDecoder:
                    return VideoConnectorType.Decoder;
                case PhysicalConnectorType.VideoEncoder:
                    return VideoConnectorType.Encoder;
                case PhysicalConnectorType.VideoSCART:
                    return VideoConnectorType.SCART;
                default:
                    return VideoConnectorType.Default;
            }
        }
    }
}
