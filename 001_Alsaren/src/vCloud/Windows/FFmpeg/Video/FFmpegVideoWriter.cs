/*
 * Encodes raw frames to a video file by piping them into an FFmpeg process started in the
 * constructor. The constructor builds the command line from the writer args and settings.
 * WriteFrame pushes each frame's bytes to FFmpeg's stdin with a 5 second limit. Dispose closes
 * stdin so FFmpeg can finish the file, and frames are written one at a time between construction
 * and Dispose.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using vCloud.Windows.FFmpeg.ArgsBuilder;
using vCloud.Windows.FFmpeg.Settings;

namespace vCloud.Windows.FFmpeg.Video
{
    public class FFmpegVideoWriter : IDisposable
    {
        private readonly Process _ffmpeg;
        private ManualResetEvent _waitEvent = new ManualResetEvent(true);

        public FFmpegVideoWriter(FFmpegVideoWriterArgs args, FFmpegSettings settings)
        {
            var width = args.Width;
            var height = args.Height;

            var argsBuilder = new FFmpegArgsBuilder();

            // FFmpeg reads rgb32 frames at 4 bytes per pixel, so each frame's Data must hold
            // width*height*4 bytes. For example, a 640x480 frame is 1,228,800 bytes.
            argsBuilder.AddStdIn()
                .AddArg("thread_queue_size", 512)
                .AddArg("framerate", args.FrameRate)
                .SetFormat("rawvideo")
                .AddArg("pix_fmt", "rgb32")
                .SetVideoSize(width, height);

            var outputArgs = argsBuilder.AddOutputFile(args.Output)
                .SetFrameRate(args.FrameRate);

            // Codec options are added before the optional scale filter.
            args.VideoCodec.Apply(settings, args, outputArgs);

            if (settings.Resize)
            {
                var resizeWidth = settings.ResizeWidth;
                var resizeHeight = settings.ResizeHeight;

                // Odd sizes are raised by one, so 641 becomes 642, because chroma-subsampled
                // formats such as yuv420p need even dimensions.
                if (resizeWidth % 2 == 1)
                {
                    resizeWidth++;
                }

                if (resizeHeight % 2 == 1)
                {
                    resizeHeight++;
                }

                outputArgs.AddArg("vf", $"scale={resizeWidth}:{resizeHeight}");
            }

            var arguments = argsBuilder.GetArgs();
            FFmpegService.StartFFmpeg(out _ffmpeg, arguments);
        }

        public void Dispose()
        {
            // Closing stdin signals end of input so FFmpeg can finish writing. Close then frees
            // the Process object without waiting for or killing FFmpeg.
            _ffmpeg.StandardInput.Close();
            _ffmpeg.Close();
        }

        public void WriteFrame(BitmapFrame frame)
        {
            if (_ffmpeg.HasExited)
            {
                throw new FFmpegException(_ffmpeg.ExitCode, null);
            }

            // The writing task sets the event, so the caller blocks until the write completes or
            // 5000 ms pass.
            _waitEvent.Reset();
            var success = true;
            Exception exception = null;

            Task.Run(() =>
            {
                try
                {
                    _ffmpeg.StandardInput.BaseStream.Write(frame.Data, 0, frame.Data.Length);
                    _ffmpeg.StandardInput.BaseStream.Flush();
                    _waitEvent.Set();
                }
                catch (Exception e) when (_ffmpeg.HasExited)
                {
                    Console.WriteLine($"{e}");
                    success = false;
                    exception = e;
                }
            });

            if (!_waitEvent.WaitOne(5000))
            {
                _waitEvent.Set();
                _ffmpeg.Kill();
                throw new Exception("Cannot connect video pipe to FFmpeg");
            }

            if (!success)
            {
                throw new FFmpegException(_ffmpeg.ExitCode, exception);
            }
        }
    }
}
