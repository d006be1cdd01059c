/*
 * Translates the x264 preset and pixel format enums into the names FFmpeg expects on its command
 * line.
 */
using System.Collections.Generic;

namespace vCloud.Windows.FFmpeg.Settings
{
    public class X264Settings
    {
        /// <summary>
        /// Each preset value that is used needs an entry here, because PresetArgs throws
        /// KeyNotFoundException for any value missing from this map.
        /// </summary>
        private readonly Dictionary<FFmpegX264Preset, string> _presets = new Dictionary<FFmpegX264Preset, string>
        {
            { FFmpegX264Preset.VerySlow, "veryslow" },
            { FFmpegX264Preset.Slower, "slower" },
            { FFmpegX264Preset.Slow, "slow" },
            { FFmpegX264Preset.Medium, "medium" },
            { FFmpegX264Preset.Fast, "fast" },
            { FFmpegX264Preset.Faster, "faster" },
            { FFmpegX264Preset.VeryFast, "veryfast" },
            { FFmpegX264Preset.SuperFast, "superfast" },
            { FFmpegX264Preset.UltraFast, "ultrafast" }
        };

        private readonly Dictionary<FFmpegX264PixelFormat, string> _pixelFormats = new Dictionary<FFmpegX264PixelFormat, string>
        {
            { FFmpegX264PixelFormat.Yuv420P, "yuv420p" },
            { FFmpegX264PixelFormat.Yuv444P, "yuv444p" }
        };

        /// <summary>
        /// Defaults to the fastest x264 preset, which also compresses least.
        /// </summary>
        public FFmpegX264Preset Preset { get; set; } = FFmpegX264Preset.UltraFast;

        /// <summary>
        /// Left at the enum's default value unless it is set.
        /// </summary>
        public FFmpegX264PixelFormat PixelFormat { get; set; }

        internal string PresetArgs => _presets[Preset];

        /// <summary>
        /// Uses the same kind of lookup as PresetArgs, so an unmapped pixel format throws.
        /// </summary>
        internal string PixelFormatArgs => _pixelFormats[PixelFormat];
    }
}
