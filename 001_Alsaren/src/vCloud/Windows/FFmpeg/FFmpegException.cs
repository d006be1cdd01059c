/*
 * Exception whose message carries an FFmpeg exit code, optionally wrapping the underlying cause.
 */
using System;

namespace vCloud.Windows.FFmpeg
{
    public class FFmpegException : Exception
    {
        public FFmpegException(int exitCode, Exception innerException = null) : base(
            $"Exit Code: {exitCode}.\nSee FFmpeg Log for more info.", innerException)
        {
        }
    }
}
