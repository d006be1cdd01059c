/*
 * Turns a push configuration and a target URL into a concrete ILivePusher. Device configurations
 * get a SuperDevicePusher whose settings depend on PushSourceModule. Every other configuration
 * falls through to a SuperScreenPusher. The microphone info and audio mode are logged first on
 * every call.
 */
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Training;
using Alsaren.vCloud.Push.Configuration;
using vCloud.Windows.Player;

namespace vCloud.Windows.Utilities
{
    /// <summary>
    /// Chooses the pusher type from the configuration: device pushers at 1080p 25 fps, screen
    /// pushers at 720p 18 fps. As the client's IPushHelper it runs the push program (PushAppProcess).
    /// </summary>
    public class PushHelper : PushAppProcess, IPushHelper
    {
        public ILivePusher CreatePusher(SmartPushConfiguration pushConfiguration, string url)
        {
            Logger.WriteLineInfo(
                $"Audio info:{pushConfiguration.OutPutMicInfo()},audio mode: {pushConfiguration.AudioMode}");
            AudioMode audioMode = pushConfiguration.AudioMode;
            // Only SmartDevicePushConfiguration instances take this branch, and the pattern
            // variable supplies the VideoDeviceId used by both device pushers.
            if (pushConfiguration is SmartDevicePushConfiguration pushDeviceConfiguration)
            {
                if (pushConfiguration.PushSourceModule == PushSourceModule.NDI)
                {
                    // The NDI pusher turns on echo cancellation and leaves IsMute unset, unlike
                    // the other two pushers, which copy it from the configuration.
                    return new SuperDevicePusher(url, pushDeviceConfiguration.VideoDeviceId,
                        pushConfiguration.AudioDeviceIndex, audioMode)
                    {
                        EchoCancellation = true,
                        // 暂时默认分辨率为1920*1080，暂时不开放
                        Resolution = ResolutionMode.Hd1_1920X1080, FrameRate = FrameRateMode.PushRate25
                    };
                }
                else
                {
                    var pusher = new SuperDevicePusher(url, pushDeviceConfiguration.VideoDeviceId,
                        pushConfiguration.AudioDeviceIndex, audioMode)
                    {
                        // 暂时默认分辨率为1920*1080，暂时不开放
                        Resolution = ResolutionMode.Hd1_1920X1080,
                        FrameRate = FrameRateMode.PushRate25,
                        IsMute = pushConfiguration.IsMute,
                    };

                    // Only NonNDI sources have the capture resolution setting disabled; any other
                    // module value reaching this branch keeps it.
                    if (pushConfiguration.PushSourceModule == PushSourceModule.NonNDI)
                    {
                        pusher.DisableVideoCaptureResolutionSetting();
                    }

                    return pusher;
                }
            }

            // Reached by every configuration that is not a SmartDevicePushConfiguration. Only the
            // audio device index, audio mode and mute flag are taken from it.
            return new SuperScreenPusher(url, pushConfiguration.AudioDeviceIndex, audioMode)
            {
                // 远程协作支持720p
                Resolution = ResolutionMode.Hd720, FrameRate = FrameRateMode.PushRate18,
                IsMute = pushConfiguration.IsMute
            };
        }
    }
}
