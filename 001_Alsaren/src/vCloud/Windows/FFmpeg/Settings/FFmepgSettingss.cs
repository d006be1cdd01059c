/*
 * x264 encoding choices: presets ordered from VerySlow to UltraFast, and the Yuv420P or Yuv444P
 * pixel formats.
 */
namespace vCloud.Windows.FFmpeg.Settings
{
    public enum FFmpegX264Preset
    {
        VerySlow,
        Slower,
        Slow,
        Medium,
        Fast,
        Faster,
        VeryFast,
        SuperFast,
        UltraFast
    }

    /// <summary>
    /// 像素格式
    /// </summary>
    public enum FFmpegX264PixelFormat
    {
        Yuv420P,
        Yuv444P,
    }

}
