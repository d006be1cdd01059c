using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace vCloud.Windows.Utilities
{
    /// <summary>
    /// The push program (PushApp.exe, beside the client) pushing the screen or a camera to an RTMP
    /// url. It is started with the url and the configuration's arguments, this process's id and a
    /// pipe name; it connects to that pipe and writes each frame it pushes as a 4-byte width,
    /// height and length, then the pixels (machine byte order), raised here as FrameReceived. It
    /// ends itself when this process ends or the pipe closes.
    /// </summary>
    public class PushAppProcess : IPushHelper
    {
        public const string PushAppFileName = "PushApp.exe";

        private Process _process;
        private NamedPipeServerStream _pipe;

        public event EventHandler<VideoFrameData> FrameReceived;

        public async Task StartPusherAsync(PushConfiguration pushConfiguration, string url)
        {
            // One push at a time: a new start (another device) replaces the running one.
            await StopPusherAsync();
            var arguments = GetArguments(pushConfiguration, url);
            var pipe = new NamedPipeServerStream(pushConfiguration.PineName, PipeDirection.In, 1,
                PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            _pipe = pipe;
            _process = Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PushAppFileName), arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
            });
            Logger.WriteLineInfo($"PushApp started: {arguments}");
            _ = Task.Run(() => ReadFramesAsync(pipe));
        }

        /// <summary>
        /// The url, then the configuration's arguments naming this process and a new pipe.
        /// </summary>
        internal static string GetArguments(PushConfiguration pushConfiguration, string url)
        {
            pushConfiguration.Pid = Process.GetCurrentProcess().Id.ToString();
            pushConfiguration.PineName = "vCloudPush" + Guid.NewGuid().ToString("N");
            return url + pushConfiguration.ToArguments();
        }

        public Task StopPusherAsync()
        {
            var process = _process;
            var pipe = _pipe;
            _process = null;
            _pipe = null;
            try
            {
                if (process != null && !process.HasExited)
                {
                    process.Kill();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Stop PushApp error: {ex}");
            }

            pipe?.Dispose();
            return Task.FromResult(true);
        }

        public void Dispose()
        {
            StopPusherAsync();
        }

        private async Task ReadFramesAsync(NamedPipeServerStream pipe)
        {
            try
            {
                await Task.Factory.FromAsync(pipe.BeginWaitForConnection, pipe.EndWaitForConnection, null);
                VideoFrameData frame;
                while ((frame = ReadFrame(pipe)) != null)
                {
                    FrameReceived?.Invoke(this, frame);
                }
            }
            catch (Exception ex)
            {
                // A stopped push closes the pipe under the reader.
                Logger.WriteLineInfo($"PushApp pipe closed: {ex.Message}");
            }
        }

        /// <summary>
        /// One frame as PushApp writes it; null once the pipe has ended.
        /// </summary>
        internal static VideoFrameData ReadFrame(Stream stream)
        {
            var header = ReadBytes(stream, 12);
            var data = header == null ? null : ReadBytes(stream, BitConverter.ToInt32(header, 8));
            return data == null ? null : new VideoFrameData(BitConverter.ToInt32(header, 0), BitConverter.ToInt32(header, 4), data);
        }

        /// <summary>
        /// Exactly count bytes, or null when the stream ends first.
        /// </summary>
        internal static byte[] ReadBytes(Stream stream, int count)
        {
            var buffer = new byte[count];
            var read = 0;
            while (read < count)
            {
                var n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    return null;
                }

                read += n;
            }

            return buffer;
        }
    }
}
