using System.Collections.Generic;
using System.Linq;

namespace vCloud.Windows.FFmpeg.ArgsBuilder
{
    /// <summary>
    /// Builds an ffmpeg command line: every input with its options, then every output with its
    /// options.
    /// </summary>
    internal class FFmpegArgsBuilder
    {
        private readonly List<FFmpegInputArgs> _inputs = new List<FFmpegInputArgs>();
        private readonly List<FFmpegOutputArgs> _outputs = new List<FFmpegOutputArgs>();

        /// <summary>
        /// An input read from the standard input ("-i -").
        /// </summary>
        public FFmpegInputArgs AddStdIn()
        {
            var input = new FFmpegInputArgs("-");
            _inputs.Add(input);
            return input;
        }

        public FFmpegOutputArgs AddOutputFile(string fileName)
        {
            var output = new FFmpegOutputArgs(fileName);
            _outputs.Add(output);
            return output;
        }

        public string GetArgs()
        {
            return string.Join(" ", _inputs.Select(m => m.GetArgs()).Concat(_outputs.Select(m => m.GetArgs())));
        }
    }
}
