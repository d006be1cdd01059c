/*
 * Runs the video writer against a shell script installed as the ffmpeg path, then compares the
 * argument line the script recorded. Each test instance gets its own temp folder.
 */
using System;
using System.IO;
using vCloud.Windows.FFmpeg;
using vCloud.Windows.FFmpeg.Settings;
using vCloud.Windows.FFmpeg.Video;
using vCloud.Windows.FFmpeg.Video.Codecs;
using Xunit;

namespace vCloud.Windows.Tests.Core
{
    // The export starts ffmpeg with the arguments it builds; a script standing where ffmpeg.exe is
    // looked for writes them down and swallows the frames.
    public class VideoExportArgsTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ffmpeg-" + Guid.NewGuid().ToString("N"));

        public VideoExportArgsTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The ffmpeg path is static, so it is set back here; otherwise later tests would still
            // start the script.
            FFmpegService.SetFFmpegPath("ffmpeg");
            Directory.Delete(_folder, true);
        }

        private string RunWriter(FFmpegVideoWriterArgs args, FFmpegSettings settings)
        {
            var argsFile = Path.Combine(_folder, "args.txt");
            var script = Path.Combine(_folder, "ffmpeg");
            // The script echoes its arguments into a .tmp file and discards stdin. It then renames
            // the file, so args.txt appears only once it is complete.
            File.WriteAllText(script, "#!/bin/sh\necho \"$@\" > \"" + argsFile + ".tmp\"\ncat > /dev/null\nmv \"" + argsFile + ".tmp\" \"" + argsFile + "\"\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
            FFmpegService.SetFFmpegPath(script);
            using (var writer = new FFmpegVideoWriter(args, settings))
            {
                // One black frame of width × height × 4 bytes matches rgb32. At 640x480 that is
                // 1,228,800 bytes.
                writer.WriteFrame(new BitmapFrame(args.Width, args.Height, new byte[args.Width * args.Height * 4]));
            }
            // The script may still be running after the writer is disposed, so the loop polls for
            // at most 100 × 50 ms, that is 5 seconds.
            for (var i = 0; i < 100 && !File.Exists(argsFile); i++)
            {
                System.Threading.Thread.Sleep(50);
            }
            return File.ReadAllText(argsFile).Trim();
        }

        [Fact]
        public void RawFramesFromStdInAreEncodedToMp4WithX264()
        {
            var output = Path.Combine(_folder, "exam.mp4");
            var args = new FFmpegVideoWriterArgs(output, 640, 480) { FrameRate = 25, VideoCodec = FFmpegVideoCodec.X264 };

            var line = RunWriter(args, new FFmpegSettings());

            // Raw rgb32 frames are read from stdin ("-i -") and encoded with libx264 at CRF 15 to
            // the output path, which comes last.
            Assert.Equal("-thread_queue_size 512 -framerate 25 -f rawvideo -pix_fmt rgb32 -video_size 640x480 -i - " +
                         "-r 25 -vcodec libx264 -crf 15 -pix_fmt yuv420p -preset ultrafast " + output, line);
        }
    }
}
