/*
 * Starts FFmpeg as a hidden child process with redirected stdin and stderr, and can kill FFmpeg
 * processes by name.
 */
using System.Diagnostics;

namespace vCloud.Windows.FFmpeg
{
    public static class FFmpegService
    {
        /// <summary>
        /// Unless SetFFmpegPath is called, "ffmpeg" is found by the usual executable search,
        /// including PATH.
        /// </summary>
        private static string _ffmpegPath = "ffmpeg";

        public static void SetFFmpegPath(string ffmpegPath)
        {
            _ffmpegPath = ffmpegPath;
        }

        public static void StartFFmpeg(out Process process, string arguments)
        {
            process = new Process
            {
                StartInfo =
                {
                    FileName = _ffmpegPath,
                    Arguments = arguments,
                    UseShellExecute = false,
                    Verb = "runas",
                    CreateNoWindow = true,
                    RedirectStandardError = true,
                    RedirectStandardInput = true
                },
                EnableRaisingEvents = true
            };

            process.Start();
            // Starts asynchronous reading of the redirected stderr, so FFmpeg does not stall once
            // that pipe's buffer fills.
            process.BeginErrorReadLine();
        }

        public static void ForceCloseFFmpegIfStillAlive()
        {
            // Kills every process named ffmpeg, whether or not it was started through StartFFmpeg.
            foreach (var ffmpegProcess in Process.GetProcessesByName("ffmpeg"))
            {
                ffmpegProcess.Kill();
            }
        }
    }
}
