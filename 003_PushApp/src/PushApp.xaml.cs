/*
 * Runs as a headless pushing process. On startup it sets up logging and makes any unhandled
 * exception log itself and kill the process. It then raises its own priority, reads the audio
 * device list from the native library, and parses the command line into a PushContext. When
 * parsing succeeds, the push runs on a thread-pool task through Pusher; otherwise the process
 * kills itself. If a host process id and pipe name are given, each video sample is framed and
 * written to that named pipe, and a watchdog kills this process once the host is gone. The device
 * list must be read before parsing, because an audio argument given as a friendly name is looked
 * up in it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Application = System.Windows.Application;
using Forms = System.Windows.Forms;

namespace PushApp
{
    /// <summary>
    /// Holds two pointers to unmanaged buffers that GetDeviceAudioPath allocates before the native
    /// GetAudioDevices call and reads back after it.
    /// </summary>
    public struct AudioDeviceInfo
    {
        public IntPtr DevicePath;

        public IntPtr DeviceFriendlyName;
    }

    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private Pusher _pusher;

        private NamedPipeClientStream _pipe;

        /// <summary>
        /// Both keep their defaults unless /p:pid and /p:pinename are given. StartPipe needs a
        /// positive id and a non-blank name.
        /// </summary>
        private int _receivePid = 0;
        private string _pineName = null;

        /// <summary>
        /// GetDeviceAudioPath fills this list, and ParseCommandLine reads it to map a friendly
        /// audio name to a device path.
        /// </summary>
        private List<FriendlyAudioInfo> _friendlyAudioInfo;

        public class FriendlyAudioInfo
        {
            public string Path { get; }
            public string Name { get; }

            public FriendlyAudioInfo(string path, string deviceFriendlyName)
            {
                this.Path = path;
                this.Name = deviceFriendlyName;
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            PushLogger.Initialize();
            PushLogger.Log("PushApp Started");
            AppDomain.CurrentDomain.UnhandledException += this.OnDomainOnUnhandledException;
            Current.DispatcherUnhandledException += this.OnDispatcherUnhandledException;

            Process process = Process.GetCurrentProcess();

            process.PriorityBoostEnabled = true;
            process.PriorityClass = ProcessPriorityClass.High;

            Current.Exit += this.OnExit;

            GetDeviceAudioPath();

            PushContext context = this.ParseCommandLine(e.Args);
            if (context != null)
            {
                string pushUrl = context.PushUrl;
                PushArgument argument = context.PushArgument;
                // Running the push on a thread-pool task lets OnStartup return without waiting for
                // the stream.
                Task.Run(() => { DoPush(pushUrl, argument); });
            }
            else
            {
                // A null context means no rtmp URL was given, or camera mode was chosen without a
                // video device path. The process is killed here, so base.OnStartup is never
                // reached.
                Process.GetCurrentProcess().Kill();
                return;
            }

            base.OnStartup(e);
        }

        /// <summary>
        /// Gives each device two 1024-byte unmanaged buffers and lets the native call fill the
        /// array. It then reads each buffer up to its first NUL as Encoding.Default text. The
        /// buffers are freed in finally whether the call succeeded or threw, and after an error the
        /// list keeps the devices read before it. A count of zero leaves the list empty and
        /// allocates nothing.
        /// </summary>
        private void GetDeviceAudioPath()
        {
            this._friendlyAudioInfo = new List<FriendlyAudioInfo>();
            int deviceCount = Pusher.GetAudioDeviceCount();
            PushLogger.Log($"Get device audio count is  {deviceCount}");
            if (deviceCount == 0)
            {
                return;
            }

            AudioDeviceInfo[] deviceInfo = new AudioDeviceInfo[deviceCount];
            for (int i = 0; i < deviceInfo.Length; i++)
            {
                deviceInfo[i] = new AudioDeviceInfo()
                {
                    DeviceFriendlyName = Marshal.AllocHGlobal(1024),
                    DevicePath = Marshal.AllocHGlobal(1024),
                };
            }

            try
            {
                Pusher.GetAudioDevices(deviceInfo);

                foreach (var info in deviceInfo)
                {
                    byte[] friendlyNameArray = new byte[1024];
                    byte[] pathArray = new byte[1024];
                    Marshal.Copy(info.DeviceFriendlyName, friendlyNameArray, 0, 1024);

                    // Taking the text before the first NUL drops the terminator and the zero
                    // padding, so "Mic" followed by zeros becomes "Mic".
                    var deviceFriendlyName = System.Text.Encoding.Default.GetString(friendlyNameArray).Split('\0')[0];

                    Marshal.Copy(info.DevicePath, pathArray, 0, 1024);
                    var path = System.Text.Encoding.Default.GetString(pathArray).Split('\0')[0];

                    this._friendlyAudioInfo.Add(new FriendlyAudioInfo(path, deviceFriendlyName));

                    PushLogger.Log($"get device audio value: {info.DevicePath}     {info.DeviceFriendlyName}");
                }
            }
            catch (Exception ex)
            {
                PushLogger.Log($"GetDeviceAudio error {ex}");
                return;
            }
            finally
            {
                for (int i = 0; i < deviceInfo.Length; i++)
                {
                    Marshal.FreeHGlobal(deviceInfo[i].DeviceFriendlyName);
                    Marshal.FreeHGlobal(deviceInfo[i].DevicePath);
                }
            }
        }

        /// <summary>
        /// Type tests choose the push path. The two argument types are separate subclasses, so at
        /// most one branch runs, and a plain PushArgument does nothing.
        /// </summary>
        private void DoPush(string url, PushArgument argument)
        {
            if (argument is ScreenPushArgument screenArgument)
            {
                this.PushScreen(url, screenArgument);
            }

            if (argument is CameraPushArgument cameraArgument)
            {
                this.PushCamera(url, cameraArgument);
            }
        }

        private void PushScreen(string url, ScreenPushArgument screenArgument)
        {
            // Width and height come from the primary screen's bounds. Only the audio path is
            // passed; the video path stays empty.
            Forms.Screen screen = Forms.Screen.PrimaryScreen;
            this._pusher = new Pusher();
            _pusher.SampleReceived += this.ImageReceived;
            _pusher.StartPush(url, screen.Bounds.Width, screen.Bounds.Height, PushVideoSource.Screen,
                new DevicePath(screenArgument.AudioDevicePath));
        }

        /// <summary>
        /// Frames each sample as width, height and data length, each a 4-byte int in the machine's
        /// byte order, followed by the data. A 1280×720 sample becomes a 12-byte header plus
        /// 2,764,800 bytes. Samples are dropped while no pipe is open, and any failure, such as a
        /// write after the reader has closed the pipe, kills the process.
        /// </summary>
        private void ImageReceived(object sender, VideoSampleData e)
        {
            try
            {
                if (this._pipe == null)
                {
                    return;
                }

                using (MemoryStream ms = new MemoryStream())
                {
                    byte[] widthBytes = BitConverter.GetBytes(e.Width);
                    byte[] heightBytes = BitConverter.GetBytes(e.Height);

                    ms.Write(widthBytes, 0, 4);
                    ms.Write(heightBytes, 0, 4);

                    byte[] sampleDataLengthByte = BitConverter.GetBytes(e.Data.Length);
                    ms.Write(sampleDataLengthByte, 0, 4);
                    ms.Write(e.Data, 0, e.Data.Length);
                    // Building the frame in memory first lets it go to the pipe in a single Write.
                    byte[] array = ms.ToArray();
                    this._pipe.Write(array, 0, array.Length);
                }
            }
            catch (Exception)
            {
                Process.GetCurrentProcess().Kill();
            }
        }

        private void PushCamera(string url, CameraPushArgument cameraArgument)
        {
            this._pusher = new Pusher();
            _pusher.SampleReceived += this.ImageReceived;

            // Width and height come from the /p:vr resolution. Its frame rate is not passed on.
            var pushWidth = cameraArgument.DeviceResolution.FrameWidth;
            var pushHeight = cameraArgument.DeviceResolution.FrameHeight;
            _pusher.StartPush(url, pushWidth, pushHeight, PushVideoSource.Camera,
                new DevicePath(cameraArgument.AudioDevicePath, cameraArgument.VideoDevicePath));
        }

        /// <summary>
        /// Stops and disposes the native pusher before base.OnExit raises the Exit event. The
        /// OnExit handler on that event then kills the process.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            if (this._pusher != null)
            {
                this._pusher.StopPush();
                this._pusher.Dispose();
            }

            base.OnExit(e);
        }

        /// <summary>
        /// Returns the text after '=' only when the argument splits into exactly two parts.
        /// "/p:m=Camera" gives "Camera", while "/p:m" or "a=b=c" gives an empty string.
        /// </summary>
        private static string GetArgValue(string arg)
        {
            string[] kvs = arg.Split('=');

            return kvs.Length == 2 ? kvs[1] : string.Empty;
        }

        /// <summary>
        /// Matches each argument by a case-insensitive prefix, so a later argument of the same kind
        /// overrides an earlier one, and unknown arguments are ignored. Screen mode is the default.
        /// Returns null when no argument starts with "rtmp", or in camera mode when no video device
        /// path was given.
        /// </summary>
        public PushContext ParseCommandLine(string[] commandLineArgs)
        {
            string pushUrl = string.Empty;

            PushMode pushMode = PushMode.Screen;

            DeviceResolution resolution = null;

            string videoDevicePath = string.Empty;
            string audioDevicePath = string.Empty;

            for (int index = 0; index < commandLineArgs.Length; index++)
            {
                PushLogger.Log("=======enter le     " + commandLineArgs[index].ToString());
                // Any argument beginning with "rtmp", in any case, is taken as the push URL.
                if (commandLineArgs[index].StartsWith("rtmp", StringComparison.InvariantCultureIgnoreCase))
                {
                    pushUrl = commandLineArgs[index];
                }
                else if (commandLineArgs[index].StartsWith("/p:m", StringComparison.InvariantCultureIgnoreCase))
                {
                    string mode = GetArgValue(commandLineArgs[index]);

                    // A value other than Camera or Screen leaves the current mode unchanged.
                    if (mode.Equals("Camera", StringComparison.InvariantCultureIgnoreCase))
                    {
                        pushMode = PushMode.Camera;
                    }

                    if (mode.Equals("Screen", StringComparison.InvariantCultureIgnoreCase))
                    {
                        pushMode = PushMode.Screen;
                    }
                }
                else if (commandLineArgs[index].StartsWith("/p:vr", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Stays null unless the value has exactly three ';'-separated fields.
                    resolution = DeviceResolution.Parse(GetArgValue(commandLineArgs[index]));
                }
                else if (commandLineArgs[index].StartsWith("/p:vdp", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Quotes and surrounding spaces are removed, and a leading "@device:pnp:"
                    // prefix is stripped.
                    videoDevicePath = GetArgValue(commandLineArgs[index]).Replace("\"", string.Empty).Trim();
                    if (videoDevicePath.StartsWith(@"@device:pnp:"))
                    {
                        videoDevicePath = videoDevicePath.Replace(@"@device:pnp:", string.Empty);
                    }
                }
                else if (commandLineArgs[index].StartsWith("/p:pid", StringComparison.InvariantCultureIgnoreCase))
                {
                    string pidStr = GetArgValue(commandLineArgs[index]);
                    // int.Parse throws on an empty or non-numeric value.
                    this._receivePid = int.Parse(pidStr);
                }
                else if (commandLineArgs[index].StartsWith("/p:pinename", StringComparison.InvariantCultureIgnoreCase))
                {
                    this._pineName = GetArgValue(commandLineArgs[index]);
                }
                else if (commandLineArgs[index].StartsWith("/p:adp", StringComparison.InvariantCultureIgnoreCase))
                {
                    audioDevicePath = GetArgValue(commandLineArgs[index]);

                    // Handles three forms of value. With "wave:" occurring once, the part after it
                    // is kept. With exactly two backslash-separated segments, the second is
                    // matched exactly and case-sensitively against the friendly names, and
                    // replaced by that device's path when found. Otherwise the value is used as
                    // given. For example, "X\Mic" becomes the path of the device named "Mic", and
                    // stays "X\Mic" if no device matches.
                    if (audioDevicePath.Contains("wave:"))
                    {
                        var audioDeviceIndexStr = audioDevicePath.Split(new string[] { "wave:" },
                            StringSplitOptions.None);
                        if (audioDeviceIndexStr.Length == 2)
                        {
                            audioDevicePath = audioDeviceIndexStr[1];
                        }
                    }
                    else if(audioDevicePath.Contains("\\"))
                    {
                        PushLogger.Log($"Enter parse audio path");
                        var temp = audioDevicePath.Split(new string[] { "\\" }, StringSplitOptions.None);
                        if (temp.Length == 2)
                        {
                            var traget = temp[1];
                            PushLogger.Log($"Parsed audio path success   {traget}");
                            var info = this._friendlyAudioInfo.FirstOrDefault(t => t.Name.Equals(traget));
                            if (!string.IsNullOrWhiteSpace(info?.Path))
                            {
                                PushLogger.Log($"set device path  {info.Path}");
                                audioDevicePath = info.Path;
                            }
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(pushUrl))
            {
                return null;
            }

            // The pipe is connected during parsing, before the push task starts, so frames can go
            // to it from the first sample.
            if (this._receivePid > 0 && !string.IsNullOrWhiteSpace(this._pineName))
            {
                this.StartPipe(pushUrl);
            }

            if (pushMode == PushMode.Screen)
            {
                return new PushContext(pushUrl, new ScreenPushArgument(audioDevicePath));
            }

            if (pushMode == PushMode.Camera && !string.IsNullOrEmpty(videoDevicePath))
            {
                return new PushContext(pushUrl, new CameraPushArgument(videoDevicePath, resolution, audioDevicePath));
            }

            return null;
        }

        /// <summary>
        /// Connects as a write-only client to the named pipe on the local machine, waiting up to
        /// 3000 ms, and kills the process if the connection fails. A background loop then checks
        /// every 3 s that the host process still exists. Process.GetProcessById throws when no
        /// process has that id, and the process is then killed. The loop has no exit of its own.
        /// </summary>
        private void StartPipe(string url)
        {
            if (this._receivePid > 0 && !string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(this._pineName))
            {
                try
                {
                    this._pipe = new NamedPipeClientStream(".", this._pineName, PipeDirection.Out,
                        PipeOptions.WriteThrough);
                    this._pipe.Connect(3000);
                }
                catch (Exception exp)
                {
                    PushLogger.Log($"Start pipe error {exp}");
                    Process.GetCurrentProcess().Kill();
                }

                // ReSharper disable once MethodSupportsCancellation
                Task.Run(() =>
                {
                    while (true)
                    {
                        bool processState = true;

                        try
                        {
                            Process.GetProcessById(this._receivePid);
                        }
                        catch (Exception)
                        {
                            PushLogger.Log("Close pushapp because pipe host is not existing.");
                            processState = false;
                        }

                        if (!processState)
                        {
                            Process.GetCurrentProcess().Kill();
                        }

                        Thread.Sleep(3000);
                    }
                });
            }
        }

        private void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled stops WPF from rethrowing it; it is then logged and
            // the process is killed.
            e.Handled = true;
            PushLogger.Log(e.Exception.ToString());
            Process.GetCurrentProcess().Kill();
        }

        private void OnDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            PushLogger.Log(e.ExceptionObject.ToString());
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Subscribed to Current.Exit in OnStartup. Killing the process ends any thread-pool tasks
        /// still running, such as the watchdog loop and the push task.
        /// </summary>
        private void OnExit(object sender, ExitEventArgs e)
        {
            Process.GetCurrentProcess().Kill();
        }
    }
}
