/*
 * Status codes that the native player passes to its status callback, cast straight from integers
 * and grouped by hundreds.
 */
namespace miviVel.WindowsPlayer {
    internal enum PlayerStatus {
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
        AudioDeviceOpenFailed = 900
    }
}
