using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using vCloud.Windows.Utilities;

namespace vCloud.Windows.Player
{
    /// <summary>
    /// The player program (miviVel.WindowsPlayer.exe, beside the client) playing a live url. It is
    /// started with this process's id, the url and a pipe name; it connects to that pipe and writes
    /// each status change and each frame as a 4-byte status, width, height and length, then the
    /// pixels (no pixels with a status change). Its statuses are this player's Status; a player
    /// that ends or can't be started is an ExternalError.
    /// </summary>
    public class WindowsPlayerProcess : ILiveVideoPlayer
    {
        public const string PlayerFileName = "miviVel.WindowsPlayer.exe";

        private readonly string _url;
        private Process _process;
        private NamedPipeServerStream _pipe;
        private PlayerStatus _status;

        public WindowsPlayerProcess(string url)
        {
            _url = url;
        }

        public event EventHandler StatusChanged;

        public event EventHandler<VideoFrameData> FrameReceived;

        public event EventHandler<VideoFrameData> VideoFrameReceived;

        public PlayerStatus Status
        {
            get { return _status; }
            private set
            {
                if (_status != value)
                {
                    _status = value;
                    StatusChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool IsPlaying => _process != null;

        public void Play()
        {
            Start();
        }

        public void Start()
        {
            Stop();
            var pipeName = "vCloudPlayer" + Guid.NewGuid().ToString("N");
            var pipe = new NamedPipeServerStream(pipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            try
            {
                _process = Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PlayerFileName),
                    GetArguments(Process.GetCurrentProcess().Id, _url, pipeName))
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                });
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Start player error: {ex}");
                pipe.Dispose();
                Status = PlayerStatus.ExternalError;
                return;
            }

            _pipe = pipe;
            _ = Task.Run(() => ReadFramesAsync(pipe));
        }

        internal static string GetArguments(int pid, string url, string pipeName)
        {
            return $"/p:pid={pid} /p:url={url} /p:pipename={pipeName}";
        }

        public void Stop()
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
                Logger.WriteLineError($"Stop player error: {ex}");
            }

            pipe?.Dispose();
        }

        private async Task ReadFramesAsync(NamedPipeServerStream pipe)
        {
            try
            {
                await Task.Factory.FromAsync(pipe.BeginWaitForConnection, pipe.EndWaitForConnection, null);
                ReadFrames(pipe);
            }
            catch (Exception ex)
            {
                Logger.WriteLineInfo($"Player pipe closed: {ex.Message}");
            }

            // The player program ended by itself (Stop clears the pipe first).
            if (_pipe == pipe)
            {
                Stop();
                Status = PlayerStatus.ExternalError;
            }
        }

        /// <summary>
        /// Reads the player program's messages until the stream ends: each status becomes Status,
        /// each frame is raised.
        /// </summary>
        internal void ReadFrames(Stream stream)
        {
            byte[] header;
            while ((header = PushAppProcess.ReadBytes(stream, 16)) != null)
            {
                var data = PushAppProcess.ReadBytes(stream, BitConverter.ToInt32(header, 12));
                if (data == null)
                {
                    return;
                }

                Status = (PlayerStatus)BitConverter.ToInt32(header, 0);
                if (data.Length > 0)
                {
                    var frame = new VideoFrameData(BitConverter.ToInt32(header, 4), BitConverter.ToInt32(header, 8), data);
                    FrameReceived?.Invoke(this, frame);
                    VideoFrameReceived?.Invoke(this, frame);
                }
            }
        }
    }
}
