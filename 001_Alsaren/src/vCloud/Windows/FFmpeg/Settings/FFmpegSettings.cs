/*
 * Output scaling options, off by default with a 640 by 480 target, plus the x264 settings.
 */
namespace vCloud.Windows.FFmpeg.Settings
{
    public class FFmpegSettings
    {
        public bool Resize { get; set; }

        public int ResizeWidth { get; set; } = 640;

        public int ResizeHeight { get; set; } = 480;

        public X264Settings X264 { get; } = new X264Settings();
    }
}
