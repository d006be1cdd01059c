/*
 * Collects one ffmpeg output's options and writes them before the output file name. The name is
 * quoted so a path with spaces stays one argument. Each setter returns this, so calls chain.
 */
namespace vCloud.Windows.FFmpeg.ArgsBuilder
{
    /// <summary>
    /// The options of one output, followed by its quoted file name.
    /// </summary>
    internal class FFmpegOutputArgs : FFmpegArgs
    {
        private readonly string _output;

        public FFmpegOutputArgs(string output)
        {
            _output = output;
        }

        public FFmpegOutputArgs AddArg(string name, object value)
        {
            Args.Add($"-{name} {value}");
            return this;
        }

        public FFmpegOutputArgs SetFrameRate(int frameRate)
        {
            return AddArg("r", frameRate);
        }

        public override string GetArgs()
        {
            // For example, SetFrameRate(25) on out.mp4 gives -r 25 "out.mp4".
            return string.Join(" ", base.GetArgs(), $"\"{_output}\"").Trim();
        }
    }
}
