/*
 * Collects one ffmpeg input's options and writes them ahead of "-i" and the input, because ffmpeg
 * applies input options to the next -i. Each setter returns this, so calls chain.
 */
namespace vCloud.Windows.FFmpeg.ArgsBuilder
{
    /// <summary>
    /// The options of one input, written before its "-i".
    /// </summary>
    internal class FFmpegInputArgs : FFmpegArgs
    {
        private readonly string _input;

        public FFmpegInputArgs(string input)
        {
            _input = input;
        }

        public FFmpegInputArgs AddArg(string name, object value)
        {
            // Each option is one "-name value" entry; for example, SetVideoSize(1280, 720) adds
            // "-video_size 1280x720".
            Args.Add($"-{name} {value}");
            return this;
        }

        public FFmpegInputArgs SetFormat(string format)
        {
            return AddArg("f", format);
        }

        public FFmpegInputArgs SetVideoSize(int width, int height)
        {
            return AddArg("video_size", $"{width}x{height}");
        }

        public override string GetArgs()
        {
            // Trim removes the space the join leaves before "-i" when the options part is empty.
            return string.Join(" ", base.GetArgs(), $"-i {_input}").Trim();
        }
    }
}
