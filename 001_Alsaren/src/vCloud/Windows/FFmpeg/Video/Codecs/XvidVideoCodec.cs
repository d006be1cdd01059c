/*
 * Configures FFmpeg's libxvid encoder for AVI output with a fixed quantizer taken from the quality
 * setting.
 */
using vCloud.Windows.FFmpeg.ArgsBuilder;
using vCloud.Windows.FFmpeg.Settings;

namespace vCloud.Windows.FFmpeg.Video.Codecs
{
    internal class XvidVideoCodec : FFmpegVideoCodec
    {
        public XvidVideoCodec() : base("Avi (Xvid)", ".avi")
        {
        }

        internal override void Apply(FFmpegSettings settings, FFmpegVideoArgs args, FFmpegOutputArgs outputArgs)
        {
            // Maps quality 1..100 onto the qscale range 31..1
            var qscale = 31 - (args.VideoQuality - 1) * 30 / 99;

            // Lower qscale means higher quality. The default quality 70 gives 31 - 69*30/99 = 31 -
            // 20 = 11 after integer division.
            outputArgs.AddArg("vcodec", "libxvid")
                .AddArg("qscale:v", qscale);
        }
    }
}
