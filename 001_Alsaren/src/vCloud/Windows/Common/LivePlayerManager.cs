/*
 * Selects the camera, microphone and speaker that the TRTC real-time engine uses, based on system
 * parameters. It also creates the players, pushers and RTC rooms that the shared client asks for.
 * Init runs once: it fetches the platform and system managers, then for each device type reads its
 * parameter, subscribes to its change event and applies the current value. Each later change
 * re-runs the matching Set method, which maps the stored device id onto TRTC's device list. The
 * factory methods do not depend on that setup and build a new object on every call.
 */
using System;
using System.Windows;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Push.Configuration;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.vCloud.Protocol.Messages.Client.LiveTalking;
using Alsaren.vCloud.RTC;
using vCloud.Windows.Player;
using vCloud.Windows.Utilities;

namespace vCloud.Windows.Common
{
    internal class LivePlayerManager : ILivePlayManager
    {
        /// <summary>
        /// Set after the first Init call even if setup failed, because InitRtc catches its own
        /// errors; later Init calls therefore never retry a failed setup.
        /// </summary>
        private bool _hasInit;
        private ISystemManager _systemManager;
        private IPlatformManager _platformManager;
        /// <summary>
        /// The parameter objects are kept so the change handlers can read their latest values; they
        /// stay null if InitRtc stops early.
        /// </summary>
        private StringParameter _videoDeviceInfo;
        private EnumStringParameter _micInfo;
        private EnumStringParameter _speakerInfo;

        public void Init()
        {
            if (_hasInit == false)
            {
                InitRtc();
                _hasInit = true;
            }
        }

        private void InitRtc()
        {
            try
            {
                Logger.WriteLineInfo($"Begin Init Rtc");
                // The managers are fetched before any Set method runs, since those methods read
                // _platformManager.DeviceManager.
                _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
                _systemManager = AppManager.Instance.GetManager<ISystemManager>();

                // Any non-empty IgnoreVideoDevices value skips all device setup, microphone and
                // speaker included, and no change handlers are attached.
                if (!string.IsNullOrEmpty((_systemManager.GetParameter<StringParameter>("IgnoreVideoDevices"))?.Value))
                {
                    Logger.WriteLineError("has incompatible videos");
                    return;
                }

                InitVideoDevice();
                InitMicDevice();
                InitSpeakerDevice();
                Logger.WriteLineInfo($"End Init Rtc");
            }
            catch (Exception ex)
            {
                // A failure here is only logged; devices set earlier in the video, mic, speaker
                // order keep their setting and the rest are left untouched.
                Logger.WriteLineError($"Init rtc moudle error {ex}");
            }
        }

        private void InitVideoDevice()
        {
            // Subscribes first and then applies the current value, so the camera follows the
            // parameter both now and after every later change.
            _videoDeviceInfo = _systemManager.GetParameter<StringParameter>("SystemCamera");
            _videoDeviceInfo.ValueChanged += OnVideoChanged;
            SetVideoDevice(_videoDeviceInfo?.Value);
        }

        private void InitSpeakerDevice()
        {
            _speakerInfo = _systemManager.GetParameter<EnumStringParameter>("SystemSpeaker");
            _speakerInfo.ValueChanged += OnSpeakerChanged;
            SetSpeakerDevice(_speakerInfo?.Value);
        }

        private void InitMicDevice()
        {
            _micInfo = _systemManager.GetParameter<EnumStringParameter>("SystemMIC");
            _micInfo.ValueChanged += OnMicInfoChanged;
            SetMicDevice(_micInfo?.Value);
        }

        private void OnSpeakerChanged(object sender, EventArgs e)
        {
            SetSpeakerDevice(_speakerInfo?.Value);
        }

        private void OnMicInfoChanged(object sender, EventArgs e)
        {
            SetMicDevice(_micInfo?.Value);
        }

        /// <summary>
        /// Unlike the microphone and speaker handlers, this reads the new value from the sender
        /// rather than the stored field; a sender that is not a StringParameter gives null, which
        /// SetVideoDevice ignores.
        /// </summary>
        private void OnVideoChanged(object sender, EventArgs e)
        {
            if (sender != null)
            {
                var videoSource = sender as StringParameter;
                SetVideoDevice(videoSource?.Value);
            }
        }

        /// <summary>
        /// Chooses how to apply the id from TRTC's camera count. With a count of 1, the id is
        /// passed straight through unchecked. With 0, it is passed through only if the platform
        /// device manager lists a camera. With 3, the method looks for an index whose PID equals
        /// the id and keeps the current camera if none matches.
        /// </summary>
        private void SetVideoDevice(string videoDeviceId)
        {
            try
            {
                // A null or empty id means no selection, and the engine is left as it is.
                if (string.IsNullOrEmpty(videoDeviceId)) return;
                var cameraCount = TRTCDeviceApi.GetCameraDeviceCount();
                Logger.WriteLineInfo($"TRTCDeviceApi.GetCameraDeviceCount {cameraCount}");
                if (cameraCount == 1)
                {
                    Logger.WriteLineInfo("Camera device num is 1: TRTCDeviceApi.SetCurrentCameraDevice " + videoDeviceId);
                    TRTCDeviceApi.SetCurrentCameraDevice(videoDeviceId);
                    return;
                }

                if (cameraCount == 0 && _platformManager.DeviceManager.CameraDevices.Count > 0)
                {
                    Logger.WriteLineInfo("Camera device num is 0: TRTCDeviceApi.SetCurrentCameraDevice " + videoDeviceId);
                    TRTCDeviceApi.SetCurrentCameraDevice(videoDeviceId);
                    return;
                }

                // Reached only when neither TRTC nor the platform manager reports a camera; the
                // loop below then does nothing.
                if (cameraCount == 0)
                    Logger.WriteLineError("Error, no device is set while camera device num is 0: ");
                for (int i = 0; i < cameraCount; i++)
                {
                    var trtcDeviceId = TRTCDeviceApi.GetCameraDevicePID(i);
                    if (!string.IsNullOrWhiteSpace(trtcDeviceId) && trtcDeviceId == videoDeviceId)
                    {
                        TRTCDeviceApi.SetCurrentCameraDevice(trtcDeviceId);
                        Logger.WriteLineInfo($"SetVideoDevice index {i} width id {videoDeviceId} for TRTC");
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Set video device for rtc error:{ex}");
            }
        }

        /// <summary>
        /// Uses the same count-based rules as SetVideoDevice. With one device, or with none while
        /// the platform lists microphones, the id is used as given. Otherwise the id must equal one
        /// of TRTC's microphone PIDs, compared case-sensitively.
        /// </summary>
        private void SetMicDevice(string micDeviceId)
        {
            try
            {
                if (string.IsNullOrEmpty(micDeviceId)) return;
                var micCount = TRTCDeviceApi.GetMicDeviceCount();
                Logger.WriteLineInfo($"TRTCDeviceApi.GetMicDeviceCount {micCount}");
                if (micCount == 1)
                {
                    TRTCDeviceApi.SetCurrentMicDevice(micDeviceId);
                    return;
                }

                if (micCount == 0 && _platformManager.DeviceManager.MicDevices.Count > 0)
                {
                    TRTCDeviceApi.SetCurrentMicDevice(micDeviceId);
                    return;
                }

                for (int i = 0; i < micCount; i++)
                {
                    var trtcDeviceId = TRTCDeviceApi.GetMicDevicePID(i);
                    // Blank PIDs are skipped before comparing; each remaining one is logged next
                    // to the wanted id.
                    if (!string.IsNullOrWhiteSpace(trtcDeviceId))
                    {
                        Logger.WriteLineInfo($"Mic DeviceInfo index {i} id {micDeviceId} TRTCDeviceId {trtcDeviceId}");
                        if (trtcDeviceId == micDeviceId)
                        {
                            TRTCDeviceApi.SetCurrentMicDevice(trtcDeviceId);
                            Logger.WriteLineInfo($"SetMicDevice index {i} with id {micDeviceId} for TRTC");
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Set mic device for rtc error:{ex}");
            }
        }

        /// <summary>
        /// Mirrors SetMicDevice for speakers. A single speaker, or none in TRTC while the platform
        /// lists some, takes the id directly; otherwise a PID equal to the id is selected.
        /// </summary>
        private void SetSpeakerDevice(string speakerDeivceId)
        {
            try
            {
                if (string.IsNullOrEmpty(speakerDeivceId)) return;
                var speakerCount = TRTCDeviceApi.GetSpeakerDeviceCount();
                if (speakerCount == 1)
                {
                    TRTCDeviceApi.SetCurrentSpeakerDevice(speakerDeivceId);
                    return;
                }

                if (speakerCount == 0 && _platformManager.DeviceManager.SpeakerDevices.Count > 0)
                {
                    TRTCDeviceApi.SetCurrentSpeakerDevice(speakerDeivceId);
                    return;
                }

                for (int i = 0; i < speakerCount; i++)
                {
                    var trtcDeviceId = TRTCDeviceApi.GetSpeakerDevicePID(i);
                    if (!string.IsNullOrEmpty(trtcDeviceId))
                    {
                        Logger.WriteLineInfo($"Speaker DeviceInfo index {i} id {speakerDeivceId} TRTCDeviceId {trtcDeviceId}");
                        if (trtcDeviceId == speakerDeivceId || speakerCount == 1)
                        {
                            TRTCDeviceApi.SetCurrentSpeakerDevice(trtcDeviceId);
                            Logger.WriteLineInfo($"Set Speaker Device index {i} with id {speakerDeivceId} for TRTC");
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Set speaker device for rtc error:{ex}");
            }
        }

        /// <summary>
        /// Each call builds a separate SmartPlayer for the given URL.
        /// </summary>
        public ILiveVideoPlayer ApplyPlayer(string liveVideoUrl) { return new SmartPlayer(liveVideoUrl); }

        /// <summary>
        /// SuperHigh, the default, pushes the given camera with local preview. Any other mode
        /// replaces videoDeviceId with an empty string and turns preview off.
        /// </summary>
        public ILivePusher CreatePusher(string url, string videoDeviceId, int audioDeviceId, AudioMode audioMode, LiveTalkingMode liveTalkingMode = LiveTalkingMode.SuperHigh)
        {
            if (liveTalkingMode == LiveTalkingMode.SuperHigh)
            {
                return new SuperDevicePusher(url, videoDeviceId, audioDeviceId, audioMode)
                {
                    EnablePreview = true
                };
            }

            return new SuperDevicePusher(url, string.Empty, audioDeviceId, audioMode)
            {
                EnablePreview = false
            };
        }

        public IRtcRoom CreateRtcRoom() { return new PcRtcRoom(); }

        /// <summary>
        /// Builds a pusher for the window behind the given handle in AudioOnly mode, with window
        /// capture on, screen capture off, preview off and audio unmuted.
        /// </summary>
        public ILivePusher CreatWindowPusher(string url, int audioDeviceId, IntPtr windoAddress)
        {
            return new MeetingPusher(url, windoAddress, audioDeviceId, AudioMode.AudioOnly)
            {
                EnablePreview = false, IsMute = false,
                EnableWindow = true, EnableScreen = false
            };
        }

        /// <summary>
        /// Screen pusher in AudioOnly mode with preview off and audio unmuted.
        /// </summary>
        public ILivePusher CreateScreenPusher(string url, int audioDeviceId)
        {
            return new SuperScreenPusher(url, audioDeviceId, AudioMode.AudioOnly)
            {
                EnablePreview = false, IsMute = false
            };
        }

        /// <summary>
        /// Recorder pusher for the given window handle in AudioOnly mode, with no flags changed
        /// from their defaults.
        /// </summary>
        public ILivePusher CreateRecorderPusher(string url, int audioDeviceId, IntPtr windoAddress)
        {
            return new RecorderPusher(url, windoAddress, audioDeviceId, AudioMode.AudioOnly);
        }
    }
}
