/*
 * Adds the codec choice. VideoCodec must be set before the FFmpegVideoWriter constructor runs,
 * since that constructor calls Apply on it.
 */
using vCloud.Windows.FFmpeg.Video.Codecs;

namespace vCloud.Windows.FFmpeg.Video
{
    public class FFmpegVideoWriterArgs : FFmpegVideoArgs
    {
        public FFmpegVideoCodec VideoCodec { get; set; }

        public FFmpegVideoWriterArgs(string fileName, int width, int height) : base(fileName, width, height)
        {
        }
    }
}
