/*
 * Base type for output codecs, each of which adds its own FFmpeg output options in Apply.
 */
using vCloud.Windows.FFmpeg.ArgsBuilder;
using vCloud.Windows.FFmpeg.Settings;

namespace vCloud.Windows.FFmpeg.Video.Codecs
{
    public abstract class FFmpegVideoCodec
    {
        public static readonly FFmpegVideoCodec X264 = new X264VideoCodec();

        public static readonly FFmpegVideoCodec Xvid = new XvidVideoCodec();

        protected FFmpegVideoCodec(string name, string extension)
        {
            Name = name;
            Extension = extension;
        }

        public virtual string Name { get; }

        public virtual string Extension { get; }

        /// <summary>
        /// FFmpegVideoWriter calls this after adding the output file and frame rate. Extension
        /// holds the file suffix with its dot, for example ".avi".
        /// </summary>
        internal abstract void Apply(FFmpegSettings settings, FFmpegVideoArgs args, FFmpegOutputArgs outputArgs);

        public override string ToString()
        {
            return Name;
        }
    }
}
