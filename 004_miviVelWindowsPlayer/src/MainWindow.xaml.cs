/*
 * Runs a hidden window as a helper process that plays a live stream and forwards it over a named
 * pipe. The constructor reads `/p:pid`, `/p:url` and `/p:pipename` from the command line, connects
 * the pipe, starts the player, and polls the host process every three seconds, ending itself when
 * that process is gone. Status and frame events are serialized under one lock into length-prefixed
 * messages. Any failure to set up, or to write to the pipe, kills the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Windows;
using System.Threading.Tasks;
using System.Threading;

namespace miviVel.WindowsPlayer {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow {
        private readonly NamedPipeClientStream _pipe;
        private readonly LiveVideoPlayer _player;
        private PlayerStatus _currentStatus;
        private int _currentDataWidth;
        private int _currentDataHeight;
        private byte[] _currentData;
        private readonly object _locker=new object();
        private readonly byte[] _zeroData=new byte[0];

        public MainWindow() {
            InitializeComponent();
            // The window is hidden at once and never shown; it only hosts the pipe and player.
            Hide();
            _currentData = _zeroData;
            string url = string.Empty;
            string pipeName=string.Empty;
            var pid = -1;
            foreach (string arg in Environment.GetCommandLineArgs()) {
                // Only arguments of the form `key=value` are used; a value that itself contains
                // '=' splits into more than two parts and the whole argument is ignored.
                string[] argPairs=arg.Split('=');
                if(argPairs.Length!=2){
                    continue;
                }
                if (argPairs[0].Equals("/p:pid", StringComparison.InvariantCultureIgnoreCase)) {
                    int.TryParse(argPairs[1], out pid);
                }else if (argPairs[0].Equals("/p:url", StringComparison.InvariantCultureIgnoreCase)) {
                    url = argPairs[1];
                }else if (argPairs[0].Equals("/p:pipename", StringComparison.InvariantCultureIgnoreCase)) {
                    pipeName = argPairs[1];
                }
            }
            if (pid > 0 && !string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(pipeName)) {
                try {
                    _pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.Out, PipeOptions.WriteThrough);
                    // Waits up to 3000 ms for the server end; a timeout throws and leads to the
                    // kill below.
                    _pipe.Connect(3000);
                    _player = new LiveVideoPlayer(url);
                    _player.FrameReceived += PlayerOnFrameReceived;
                    _player.StatusChanged += PlayerOnStatusChanged;
                    _player.Start();
                } catch(Exception) {
                    Process.GetCurrentProcess().Kill();
                }
                Task.Run(()=>{
                    while (true) {
                        bool hostProcessFlag = true;
                        try {
                            // `GetProcessById` throws when no process has that id, which is
                            // treated as the host having exited.
                            Process.GetProcessById(pid);
                        } catch (Exception) {
                            hostProcessFlag = false;
                        }
                        if (!hostProcessFlag) {
                            Process.GetCurrentProcess().Kill();
                        }
                        Thread.Sleep(3000);
                    }
                });
                
            } else {
                Process.GetCurrentProcess().Kill();
            }
            
        }

        //发送一帧画面
        private void SendFrame() {
            try {
                using (var ms = new MemoryStream()) {
                    // The message is a 16-byte header of four 4-byte integers in machine byte
                    // order (status, width, height, data length) followed by the pixel bytes; a
                    // 640×480 frame makes 16 + 921600 bytes.
                    byte[] statusData = BitConverter.GetBytes((int) _currentStatus);
                    ms.Write(statusData, 0, 4);
                    byte[] widthData = BitConverter.GetBytes(_currentDataWidth);
                    byte[] heightData = BitConverter.GetBytes(_currentDataHeight);
                    ms.Write(widthData, 0, 4);
                    ms.Write(heightData, 0, 4);
                    byte[] frameDataLength = BitConverter.GetBytes(_currentData.Length);
                    ms.Write(frameDataLength, 0, 4);
                    ms.Write(_currentData, 0, _currentData.Length);
                    byte[] frameData = ms.ToArray();
                    _pipe.Write(frameData, 0, frameData.Length);
                    // Resetting to empty data means a following status-only message carries width
                    // 0, height 0 and length 0, just 16 bytes.
                    _currentData = _zeroData;
                    _currentDataWidth = 0;
                    _currentDataHeight = 0;
                }
            } catch (Exception) {
                Process.GetCurrentProcess().Kill();
            }
        }

        private void PlayerOnStatusChanged(object sender, EventArgs eventArgs) {
            // The lock keeps messages from the two handlers from interleaving on the pipe and
            // keeps the shared fields consistent while one message is built.
            lock (_locker) {
                _currentStatus = _player.Status;
                SendFrame();
            }
        }

        private void PlayerOnFrameReceived(object sender, VideoFrameData videoFrameData) {
            lock (_locker) {
                _currentData = videoFrameData.Data;
                _currentDataWidth = videoFrameData.Width;
                _currentDataHeight = videoFrameData.Height;
                SendFrame();
            }
        }
    }
}
