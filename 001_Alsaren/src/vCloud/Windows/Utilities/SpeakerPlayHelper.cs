/*
 * Plays a microphone through the speakers in two separate ways. StartPlay and StopPlay switch the
 * device's listen setting: they find the active capture device by ID and read its listen property.
 * Only when that setting differs from the target do they start an elevated helper program, with -1
 * meaning on and 0 meaning off. StartWaveOut and StopWaveOut instead capture the mic with WASAPI
 * into a buffer that a WaveOut player drains, and they mute by volume. The singleton keeps the
 * selected device, the playing flag, and the capture and player objects between calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using NAudio.Wave;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace vCloud.Windows.Utilities
{
    public class SpeakerPlayHelper
    {
        private static SpeakerPlayHelper _instance;
        private BufferedWaveProvider _bufferedWaveProvider;
        private readonly IDeviceManager _deviceManager;

        private MMDevice _selectedMicDevice;

        private bool _isPlaying;

        private WasapiCapture _wasapiCapture;

        private WaveOut _player;

        /// <summary>
        /// Created on first access; the constructor resolves the device manager from AppManager.
        /// </summary>
        public static SpeakerPlayHelper Instance => _instance ?? (_instance = new SpeakerPlayHelper());

        private SpeakerPlayHelper()
        {
            var platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _deviceManager = platformManager.DeviceManager;
        }

        public void StartPlay(string mic)
        {
            try
            {
                if (string.IsNullOrEmpty(mic)) return;
                // The flag blocks a second StartPlay until StopPlay runs. It is set before the
                // device work, so it stays true even when the device is missing or the call
                // throws.
                if (_isPlaying) return;

                _isPlaying = true;

                UpdateMicInterceptionState(-1, mic);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Start play mic via speaker error {e}");
            }
        }

        public void StopPlay(string mic)
        {
            try
            {
                // An empty mic still clears _isPlaying, because the return inside try runs the
                // finally block.
                if (string.IsNullOrEmpty(mic)) return;
                if (!_isPlaying) return;

                UpdateMicInterceptionState(0, mic);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Stop play mic via speaker error {e}");
            }
            finally
            {
                _isPlaying = false;
            }
        }

        public void StartWaveOut(string mic, bool isMute)
        {
            try
            {
                if (string.IsNullOrEmpty(mic)) return;

                // Any earlier capture and player are torn down first, so only one capture runs. If
                // the new mic is not an active capture device, nothing starts again.
                StopWaveOut();

                var devices = new MMDeviceEnumerator().EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active).ToList();
                _selectedMicDevice = devices.FirstOrDefault(d => d.ID == mic);
                if (_selectedMicDevice != null)
                {
                    _wasapiCapture = new WasapiCapture(_selectedMicDevice);
                    // The null-conditional is needed because this handler is attached before the
                    // buffer is created below. Captured bytes go into the buffer unchanged.
                    _wasapiCapture.DataAvailable += (s, a) => _bufferedWaveProvider?.AddSamples(a.Buffer, 0, a.BytesRecorded);
                }

                if (_wasapiCapture != null)
                {
                    _player = new WaveOut();
                    // The buffer uses the capture's own WaveFormat, so the bytes play without
                    // conversion. When playback falls behind, overflowing samples are dropped
                    // instead of raising an error.
                    _bufferedWaveProvider = new BufferedWaveProvider(_wasapiCapture.WaveFormat) { DiscardOnBufferOverflow = true };
                    _player.Init(_bufferedWaveProvider);
                    _player.Volume = isMute ? 0.0f : 1.0f;
                    _player.Play();

                    Logger.WriteLineInfo("Start play " + _selectedMicDevice?.FriendlyName);

                    // Recording starts last, after the player is set up and playing, so the first
                    // captured block already has a buffer to land in.
                    _wasapiCapture.StartRecording();
                }
            }
            catch (Exception e)
            {
                _bufferedWaveProvider?.ClearBuffer();
                Logger.WriteLineError($"Start play mic via speaker error {e}");
            }
        }

        public void StopWaveOut()
        {
            try
            {
                // Teardown happens only when a capture exists, and the player is stopped and
                // disposed before recording stops.
                if (_wasapiCapture != null)
                {
                    _bufferedWaveProvider?.ClearBuffer();
                    if (_player != null)
                    {
                        _player.Volume = 1.0f;
                        _player.Stop();
                        _player.Dispose();
                        _player = null;
                    }
                    _wasapiCapture.StopRecording();
                    _wasapiCapture.Dispose();
                    _wasapiCapture = null;
                }
            }
            catch (Exception e)
            {
                _bufferedWaveProvider?.ClearBuffer();
                Logger.WriteLineError($"Stop wave out error {e}");
            }
        }

        public void UpdateWaveOutVolume(bool isMute)
        {
            try
            {
                if (_player != null)
                {
                    _player.Volume = isMute ? 0.0f : 1.0f;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"UpdateWaveOutVolume error {e}");
            }
        }

        private void UpdateMicInterceptionState(short value, string mic)
        {
            var devices = new MMDeviceEnumerator().EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active).ToList();
            _selectedMicDevice = devices.FirstOrDefault(d => d.ID == mic);
            if (_selectedMicDevice == null)
            {
                Logger.WriteLineWarn($"Mic {mic} is not existed when play with speaker.");
                return;
            }

            //设备有且常态开关不是目标状态时，才需要改变开关状态
            bool needChange = UpdateMicListenValue(value);
            if (needChange)
            {
                UpdateListenMicRegisterValue(mic, value);
            }
        }

        private bool UpdateMicListenValue(short value)
        {
            _selectedMicDevice.GetPropertyInformation(StorageAccessMode.Read);
            PropertyKey listen = new PropertyKey(new Guid("24dbb0fc-9311-4b3d-9cf0-18ff155639d4"), 1);
            if (_selectedMicDevice.Properties.Contains(listen))
            {
                var stringProperty = _selectedMicDevice.Properties[listen];
                if (stringProperty != null)
                {
                    bool isPlay = (bool)stringProperty.Value;
                    // Returns true only when the current setting differs from the target. For
                    // example, listening on with value 0, or off with value -1, needs a change. A
                    // missing or null property also returns true, so the helper runs anyway. The
                    // value is cast to bool, so the property must hold a boolean.
                    return (isPlay && value == 0) || (!isPlay && value == -1);
                }
            }
            return true;
        }

        private void UpdateListenMicRegisterValue(string mic, short value)
        {
            try
            {
                var exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vCloud.Windows.Register.exe");
                // The runas verb asks Windows for elevation, which needs UseShellExecute true. The
                // process is not waited on, and a refused elevation or a missing exe is caught and
                // logged below.
                var process = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = exePath,
                        Arguments = $"setaudio {mic} {value}",
                        CreateNoWindow = true,
                        UseShellExecute = true,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        Verb = "runas"
                    }
                };
                process.Start();
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"UpdateListenMicRegisterValue {mic} {value} error: {e}");
            }
        }
    }
}
