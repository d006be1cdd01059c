/*
 * Base class for FFmpeg argument builders. Subclasses fill Args, and GetArgs joins them with
 * single spaces without adding any quoting.
 */
using System.Collections.Generic;

namespace vCloud.Windows.FFmpeg.ArgsBuilder
{
    internal abstract class FFmpegArgs
    {
        protected readonly List<string> Args = new List<string>();

        public virtual string GetArgs()
        {
            return string.Join(" ", Args);
        }
    }
}
