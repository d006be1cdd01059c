/*
 * Player status codes grouped by hundreds: error, prepared, complete, video size and rendering,
 * buffering, seek, playback state, parse error and audio device failure; ExternalError alone is
 * -1.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    public enum PlayerStatus
    {
        ExternalError = -1,

        Error = 100,

        Prepared = 200,

        Complete = 300,

        VideoSizeChanged = 400,

        VideoRenderingStart = 402,

        AudioRenderingStart = 403,

        BufferingStart = 500,

        BufferingEnd = 501,

        SeekCompleted = 600,

        PlaybackStateChanged = 700,

        VideoParseError = 800,

        AudioDeviceOpenFailed = 900,
    }
}
