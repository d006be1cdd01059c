/*
 * Encodes the video output with libx264. It turns the requested quality into a crf and takes the
 * pixel format and preset from the X264 settings. The display name and the .mp4 extension go to
 * the base codec.
 */
using vCloud.Windows.FFmpeg.ArgsBuilder;
using vCloud.Windows.FFmpeg.Settings;

namespace vCloud.Windows.FFmpeg.Video.Codecs
{
    internal class X264VideoCodec : FFmpegVideoCodec
    {
        public X264VideoCodec() : base("Mp4 (x264)", ".mp4")
        {
        }

        internal override void Apply(FFmpegSettings settings, FFmpegVideoArgs args, FFmpegOutputArgs outputArgs)
        {
            // Maps quality 1..100 onto the crf range 51..0 (lower crf is better).
            var crf = (100 - args.VideoQuality) * 51 / 99;

            // Integer division truncates: quality 50 gives 50 * 51 / 99 = 25, quality 1 gives 51,
            // and quality 100 gives 0.
            outputArgs.AddArg("vcodec", "libx264")
                .AddArg("crf", crf)
                .AddArg("pix_fmt", settings.X264.PixelFormatArgs)
                .AddArg("preset", settings.X264.PresetArgs);
        }
    }
}
