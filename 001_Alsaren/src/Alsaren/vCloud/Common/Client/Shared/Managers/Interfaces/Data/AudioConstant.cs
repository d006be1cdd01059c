/*
 * Shared constants for voice recording: string keys for prompts and the volume value, plus numeric
 * limits.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class AudioConstant
    {
        public const string Volume = "volume";
        public const string SlideUpToCancel = "SlideUpToCancel";
        public const string ReleaseToCancel = "ReleaseToCancel";
        public const string ReleaseToSend = "ReleaseToSend";
        public const string AudioTimeTooShort = "AudioTimeTooShort";
        public const string AudioTimeTooLong = "AudioTimeTooLong";
        public const string HoldToTalk = "HoldToTalk";
        public const string PrepareRecordAudioFailed = "PrepareRecordAudioFailed";
        /// <summary>
        /// Volume runs up to level 5. Durations are in seconds except DetectVolumeMilliSeconds. The
        /// minimum is a float, so a 0.5-second clip can be compared against 0.6.
        /// </summary>
        public const int MaxVolumeLevel = 5;
        public const int AudioMaxDurationInSeconds = 60;
        public const float AudioMinDurationInSeconds = 0.6f;
        public const int DetectVolumeMilliSeconds = 10;
        public const int DialogDismissDelay = 800;
    }
}
