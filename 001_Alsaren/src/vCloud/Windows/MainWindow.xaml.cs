/*
 * Hosts the application's main shell window and turns app-wide service events into UI reactions:
 * the constructor pulls managers from AppManager, subscribes to upgrade, connection, login, chat,
 * recording and local-server events, parses the command-line start arguments and builds the
 * MainPageViewModel. Closing is intercepted so the window hides to the tray until OnLogoff sets
 * _exit; after that, OnClosing unsubscribes, disposes and calls ShutdownApp. Recording-end
 * handlers ask where to save, copy the cached clips in FileComparer order and delete the cache
 * folder. The upgrade flow runs OnUpgradePackageFound, a note window, StartDownload, then
 * DownloadUpgradePackage on a worker task, which diffs file lists and fetches changed files into
 * UpdateTemp through RunUpgrade, before StartUpgradeClient launches the external upgrader and
 * shuts the app down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Storage.Download;
using Alsaren.vCloud.Common.Storage.ObjectStorageInfo;
using Alsaren.vCloud.Common.Storage.ObjectStorageInfo.Interface;
using Alsaren.vCloud.Common.Storage.ObjectStorageInfo.SignatureClient.Connect;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Community;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Upgrade;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;
using vCloud.Windows.Helpers;
using vCloud.Windows.Utilities;
using vCloud.Windows.Views.CartSystem;
using vCloud.Windows.Views.Community;
using MessageBoxResult = Alsaren.vCloud.Common.Client.Shared.Common.Enums.MessageBoxResult;
using NewVersionDownloadWindow = vCloud.Windows.Views.SystemSetting.NewVersionDownloadWindow;
using NewVersionNoteWindow = vCloud.Windows.Views.SystemSetting.NewVersionNoteWindow;

namespace vCloud.Windows
{
    /// <summary>
    /// MainWindow.xaml 
    /// </summary>
    public partial class MainWindow : ModalWindow
    {
        /// <summary>
        /// Win32 SetWindowPos, used only by OnShowSecondScreen to place a window over the second
        /// screen's working area.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowPos", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern int SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int y, int Width, int Height, int flags);

        /// <summary>
        /// Win32 ShowWindow; OnShowSecondScreen calls it before and after repositioning, each time
        /// with a different show command.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "ShowWindow", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int ShowWindow(IntPtr hwnd, int nCmdShow);
        /// <summary>
        /// Server host used by GetStartArgs when a launch argument has a query but no "&amp;s="
        /// part; ":9096" is appended before it is registered.
        /// </summary>
        private const string DefultServerAddress = "203.0.113.35";
        /// <summary>
        /// Windows message and device-change event codes matched by WndProc; a device arrival comes
        /// as WM_DEVICECHANGE with DBT_DEVICEARRIVAL in wParam.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;

        /// <summary>
        /// Set in the constructor before InitializeComponent, so it refers to the most recently
        /// constructed main window.
        /// </summary>
        public static MainWindow Instance { get; private set; }

        /// <summary>
        /// Set only by OnLogoff; while it is false, OnClosing cancels every close request and the
        /// app keeps running.
        /// </summary>
        private bool _exit;
        private readonly IPlatformManager _platformManager;
        private readonly IChatLiveManager _chatLiveManager;
        private readonly ISystemManager _systemManager;
        private readonly IRemoteDiagnosisManager _remoteDiagnosisManager;
        private readonly IUIManager _uiManager;
        private readonly ILiveUSManager _liveUSManager;
        /// <summary>
        /// Read once from configuration in the constructor; drives the hidden close buttons,
        /// third-party initialization on load and the Alt+Space suppression in OnMainwindowKeyDown.
        /// </summary>
        private readonly bool _isCartSystem;
        /// <summary>
        /// Created by StartDownload; DownloadUpgradePackage reports its result to it, and when it
        /// is null that method takes the path that writes a success marker and asks the user to
        /// upgrade.
        /// </summary>
        private NewVersionDownloadWindow _newVersionDownloadWindow;
        private ILeafAgency _leafAgency;
        private int _tryUpgradeTimes;
        /// <summary>
        /// When true, StartUpgradeClient passes " -force" to the upgrader and StartDownload hides
        /// the download window's close button.
        /// </summary>
        private bool _isForce;
        private IvCloudClientManager _vCloudClientManager;
        /// <summary>
        /// Set by GetStartArgs when the process got exactly one argument besides its own path.
        /// </summary>
        private bool _isSingleStart;

        protected override void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            base.OnLoaded(sender, routedEventArgs);
        }
        /// <summary>
        /// Hooks WndProc into the window's Win32 message loop; before the window has an HwndSource
        /// the cast yields null and no hook is added.
        /// </summary>
        private void StartDeviceHook()
        {
            var source = PresentationSource.FromDependencyObject(this) as HwndSource;
            source?.AddHook(WndProc);
        }

        /// <summary>
        /// Only WM_DEVICECHANGE with DBT_DEVICEARRIVAL is examined, and the lambda stops at the
        /// first removable drive. handled stays false and zero is returned for every message, so
        /// WPF still processes all of them.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_DEVICECHANGE:
                    // 插入设备
                    switch (wParam.ToInt32())
                    {
                        case DBT_DEVICEARRIVAL:
                            DriveInfo.GetDrives().Any(t =>
                            {
                                if (t.DriveType == DriveType.Removable)
                                {
                                    // 插入磁盘分区类型为可移除
                                    return true;
                                }
                                return false;
                            });
                            break;
                    }
                    break;
            }
            return IntPtr.Zero;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public MainWindow()
            : base(false, null)
        {
            // The subscriptions are made before the view model exists. GetStartArgs runs before
            // MainPageViewModel is built because it may change the default server, reset the
            // client connection, or end the process through Environment.Exit when another instance
            // is running; the arguments it returns become the view model's start commands.
            var clientConfManager = AppManager.Instance.GetManager<IClientConfigurationManager>();
            // All-in-one builds host a local server: its start event closes the splash later, and
            // its expiry event shuts the app down.
            if (clientConfManager.IsAllInOneVersion)
            {
                clientConfManager.ServerStarted += OnLocalServerStarted;
                clientConfManager.ServerExpired += OnLocalServerExpired;
            }
            _chatLiveManager = AppManager.Instance.GetManager<IChatLiveManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _systemManager = AppManager.Instance.GetManager<ISystemManager>();
            var commands = GetStartArgs();
            _vCloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            _vCloudClientManager.Upgrader.NewVersionFound += OnUpgradePackageFound;
            _vCloudClientManager.ConnectionReplaced += OnConnectionReplaced;
            _vCloudClientManager.VisitorReloginFail += OnVisitorReloginFail;
            _vCloudClientManager.AccountPasswordChanged += OnAccountPasswordChanged;
            var exam = AppManager.Instance.GetManager<IExamRecordManager>();
            exam.OnGotoReportListHandler += OnGotoReportListHandler;
            var login = AppManager.Instance.GetManager<ILoginManager>();
            login.Logoff += OnLogoff;
            _chatLiveManager.Recipient.ChatAccepted += OnChatAcceped;
            _remoteDiagnosisManager = AppManager.Instance.GetManager<IRemoteDiagnosisManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _remoteDiagnosisManager.EndRecordingAtTheEndOfConsultationEventHandler += OnEndRecordingAtTheEndOfConsultationEventHandler;
            _liveUSManager = AppManager.Instance.GetManager<ILiveUSManager>();
            _liveUSManager.EndRecordingAtTheEndOfLiveEventHandler += OnEndRecordingAtTheEndOfLiveEventHandler;
            // Instance is assigned before InitializeComponent, so it is already set while the XAML
            // content is built.
            Instance = this;
            InitializeComponent();
            // The view model starts hidden; OnViewModelPropertyChanged closes the cart-system
            // splash three seconds after IsVisible turns true.
            ViewModel = new MainPageViewModel(LoginSource.Manual, commands) { IsVisible = false };
            DataContext = ViewModel;
            var config = AppManager.Instance.GetManager<IClientConfigurationManager>();
            _isCartSystem = config.IsCartSystemVersion;
            // Cart-system builds hide the header's close buttons and register no caption elements;
            // other builds treat the toolbar and the header bar as caption elements.
            if (_isCartSystem)
            {
                HeaderBar.HideCloseButtons();
            }
            else
            {
                CaptionElements = new FrameworkElement[] { MainToolBar, HeaderBar };
            }

            // SystemEvents is static and holds this handler until OnClosing removes it.
            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
            // Splash rule: a cart-system build leaves it open. Any other build closes it now,
            // unless it is an all-in-one build whose local server has not started yet; in that
            // case OnLocalServerStarted closes it.
            if (!clientConfManager.IsCartSystemVersion)
            {
                if (!clientConfManager.IsAllInOneVersion || clientConfManager.IsLocalServerStarted)
                {
                    SplashWindow.CloseSplash();
                }
            }
            if (OemHelper.IsCarotid)
            {
                Title = "vCarotid";
            }
        }

        /// <summary>
        /// Live-stream recording end: asks for an .mp4 file through a save dialog that opens in the
        /// last export folder or the desktop, with a default name of the translated "Live", "_" and
        /// the start time. On confirmation the chosen folder is remembered in ExportFilePath. If
        /// the user cancels, nothing is copied but the cache folder is still deleted; on any
        /// exception the error is logged and the cache folder is kept.
        /// </summary>
        private void OnEndRecordingAtTheEndOfLiveEventHandler(string recordFolderCachePath, string startRecordTime)
        {
            try
            {
                string selectPath = "";


                System.Windows.Forms.SaveFileDialog fileDg = new System.Windows.Forms.SaveFileDialog();
                fileDg.InitialDirectory = string.IsNullOrEmpty(_liveUSManager.ExportFilePath)
                    ? Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                    : _liveUSManager.ExportFilePath;
                String name = TranslateHelper.Translate("Live") + "_" + startRecordTime;
                fileDg.DefaultExt = ".mp4";
                fileDg.FileName = name;
                fileDg.Filter = "mp4 (.mp4)|*.mp4";
                if (fileDg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // With less than 1 GB free on the chosen drive, the handler calls itself after
                    // the user acknowledges the prompt, so the dialog shows again, and then
                    // returns. Copying and the cache deletion happen only in that inner call. Any
                    // other message-box result falls through and saves to the chosen path.
                    if (CheckHardDisk(fileDg.FileName) == false)
                    {
                        if (_uiManager.ShowMessageBox("Prompt",
                                "InsufficientHardDiskSpace",
                                MessageBoxButtonEnum.Ok) == MessageBoxResult.Ok)
                        {
                            this.OnEndRecordingAtTheEndOfLiveEventHandler(recordFolderCachePath, startRecordTime);
                            return;
                        }
                    }
                    // From here name holds the full chosen path, not just a file name.
                    name = fileDg.FileName;
                    selectPath = Path.GetDirectoryName(fileDg.FileName);
                    _liveUSManager.ExportFilePath = selectPath;
                }

                // Copying is skipped when no folder was chosen or when the user picked the cache
                // folder itself.
                if (!string.IsNullOrEmpty(selectPath) && selectPath != recordFolderCachePath)
                {
                    string[] sourceFiles = GetFileNames(recordFolderCachePath);
                    int index = 1;
                    foreach (var sourceFile in sourceFiles)
                    {
                        string tName = name;
                        // With one clip, name is a rooted full path, so Path.Combine returns it
                        // unchanged and the clip lands exactly at the chosen file. With several
                        // clips, each gets an index: saving as C:\out\Live_x.mp4 with two clips
                        // yields C:\out\Live_x_1.mp4 and C:\out\Live_x_2.mp4, numbered in
                        // GetFileNames order.
                        if (sourceFiles.Length > 1)
                        {
                            tName = Path.GetFileNameWithoutExtension(name) + "_" + index + ".mp4";
                            index++;
                        }

                        string destinationPath = Path.Combine(selectPath, tName);
                        // An existing file with the same name is overwritten.
                        File.Copy(sourceFile, destinationPath, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("PlayVideoWindow SaveRecordVideo ex:{0}", ex));
                return;
            }
            // Reached after a successful copy or a cancelled dialog; removes the cache folder and
            // everything in it.
            Directory.Delete(recordFolderCachePath, true);

        }

        /// <summary>
        /// Consultation recording end: same flow as the live handler, but the user picks a folder
        /// and the file names are built from the patient name and start time. For patient name P,
        /// start time T and three clips, the copies are PT_1.mp4, PT_2.mp4 and PT_3.mp4; a single
        /// clip becomes PT.mp4. The low-disk prompt is owned by this window and re-enters the
        /// handler the same way.
        /// </summary>
        private async void OnEndRecordingAtTheEndOfConsultationEventHandler(string recordFolderCachePath, string patientName, string startRecordTime)
        {
            try
            {
                string selectPath = "";
                System.Windows.Forms.FolderBrowserDialog fileDg = new System.Windows.Forms.FolderBrowserDialog();
                fileDg.SelectedPath = string.IsNullOrEmpty(_remoteDiagnosisManager.ExportFilePath)
                    ? Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                    : _remoteDiagnosisManager.ExportFilePath;
                if (fileDg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (CheckHardDisk(fileDg.SelectedPath) == false)
                    {
                        if (_uiManager.ShowMessageBox("Prompt",
                                "InsufficientHardDiskSpace",
                                MessageBoxButtonEnum.Ok, this) == MessageBoxResult.Ok)
                        {
                            this.OnEndRecordingAtTheEndOfConsultationEventHandler(recordFolderCachePath, patientName, startRecordTime);
                            return;
                        }
                    }
                    selectPath = fileDg.SelectedPath;
                    _remoteDiagnosisManager.ExportFilePath = selectPath;
                }

                if (!string.IsNullOrEmpty(selectPath) && selectPath != recordFolderCachePath)
                {
                    string[] sourceFiles = GetFileNames(recordFolderCachePath);
                    int index = 1;
                    foreach (var sourceFile in sourceFiles)
                    {
                        string name = patientName + startRecordTime + ".mp4";
                        if (sourceFiles.Length > 1)
                        {
                            name = patientName + startRecordTime + "_" + index + ".mp4";
                            index++;
                        }
                        string destinationPath = Path.Combine(selectPath, name);
                        File.Copy(sourceFile, destinationPath, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("MeetingLiveTalkingView StopRecord ex:{0}", ex));
                return;
            }
            // Same rule as the live handler: this runs after copying or cancelling, but not after
            // a logged exception.
            Directory.Delete(recordFolderCachePath, true);


        }

        /// <summary>
        /// Lists only the files directly in the folder, ordered by FileComparer; this order decides
        /// which clip gets which _n suffix in the recording handlers.
        /// </summary>
        private string[] GetFileNames(string recordFolderCachePath)
        {
            DirectoryInfo source = new DirectoryInfo(recordFolderCachePath);
            FileComparer comparer = new FileComparer();
            FileInfo[] fileInfoArr = source.GetFiles();
            Array.Sort(fileInfoArr, comparer);
            return fileInfoArr.Select(f => f.FullName).ToArray();
        }

        /// <summary>
        /// Treats the path's first character as a drive letter, finds the drive whose Name is that
        /// letter followed by ":\", and passes only if that drive has at least 1 GB free. Free
        /// bytes are divided down to whole gigabytes, so 900 MB gives 0 and fails, while 1.5 GB
        /// gives 1 and passes. A path whose first character names no listed drive keeps 0 and
        /// fails. An empty path makes Substring throw, which the recording handlers catch and log.
        /// </summary>
        public bool CheckHardDisk(string selectPath)
        {
            //检查硬盘容量

            long freeSpacebb = 0;//剩余空间

            string rootSelect = selectPath.Substring(0, 1) + ":\\";

            foreach (DriveInfo d in DriveInfo.GetDrives())
            {
                if (d.Name == rootSelect)
                {
                    freeSpacebb = d.TotalFreeSpace / (1024 * 1024 * 1024);
                }
            }

            if (freeSpacebb >= 1)
                return true;
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Raised by the exam-record manager; brings the window back maximized even if it was
        /// hidden to the tray.
        /// </summary>
        private void OnGotoReportListHandler(object sender, EventArgs e)
        {
            WindowState = WindowState.Maximized;
            Show();
        }

        /// <summary>
        /// The expiry message is shown synchronously on the main dispatcher, so the local server is
        /// disposed only after the user closes the message. ShutdownApp is then queued with
        /// BeginInvoke rather than run inline.
        /// </summary>
        private void OnLocalServerExpired(object sender, string licenseText)
        {
            var uiManager = AppManager.Instance.GetManager<IUIManager>();
            _platformManager.MainDispatcher.Invoke(() =>
            {
                uiManager.ShowMessageBox(TranslateHelper.Translate("LicenseExpired"), licenseText, MessageBoxButtonEnum.Ok);
            });
            AppManager.Instance.GetManager<ILocalServerManager>().Dispose();
            _platformManager.MainDispatcher.BeginInvoke(new Action(ShutdownApp));
        }

        private void OnLocalServerStarted()
        {
            SplashWindow.CloseSplash();
        }

        /// <summary>
        /// Paired with OnViewModelChanging, which removes the same two handlers from the outgoing
        /// model, so a replaced model keeps no handlers from this window.
        /// </summary>
        protected override void OnViewModelChanged()
        {
            base.OnViewModelChanged();
            var mainViewModel = ViewModel as MainPageViewModel;
            if (mainViewModel != null)
            {
                mainViewModel.ShowSecondScreen += OnShowSecondScreen;
                mainViewModel.PropertyChanged += OnViewModelPropertyChanged;
            }
        }

        /// <summary>
        /// Reacts only to IsVisible becoming true, and closes the cart-system splash three seconds
        /// after that.
        /// </summary>
        private async void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible")
            {
                var viewModel = (MainPageViewModel)sender;
                if (viewModel != null)
                {
                    if (viewModel.IsVisible)
                    {
                        await Task.Delay(3000);
                        CartSystemSplashWindow.CloseSplash();
                    }
                }
            }
        }

        protected override void OnViewModelChanging()
        {
            base.OnViewModelChanging();
            var mainViewModel = ViewModel as MainPageViewModel;
            if (mainViewModel != null)
            {
                mainViewModel.ShowSecondScreen -= OnShowSecondScreen;
                mainViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
        }

        /// <summary>
        /// Moves the window whose handle the view model supplies onto the first non-primary
        /// screen's working area and shows it there; with a single screen nothing happens.
        /// WorkingArea comes from Windows Forms in screen pixels, which SetWindowPos takes
        /// directly.
        /// </summary>
        private void OnShowSecondScreen(object sender, IntPtr windowHandle)
        {
            var secondScreen = System.Windows.Forms.Screen.AllScreens.FirstOrDefault(s => s.Primary == false);
            if (secondScreen == null)
            {
                return;
            }
            var workingArea = secondScreen.WorkingArea;
            ShowWindow(windowHandle, 1);
            SetWindowPos(windowHandle, 0, workingArea.X, workingArea.Y, workingArea.Width, workingArea.Height, 40);
            ShowWindow(windowHandle, 3);
        }

        private void OnChatAcceped(object sender, CurrentChatInfo e)
        {
            ToActivateWindow();
        }

        /// <summary>
        /// Dispatcher.Invoke runs the body on this window's thread, whichever thread raised the
        /// chat event. It restores a minimized window, shows a hidden one and activates an inactive
        /// one, each only when needed.
        /// </summary>
        private void ToActivateWindow()
        {
            Dispatcher.Invoke(() =>
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                if (WindowState == WindowState.Minimized)
                {
                    WindowState = WindowState.Normal;
                }
                if (!IsVisible)
                {
                    Show();
                }
                if (!IsActive)
                {
                    Activate();
                }
            });
        }

        /// <summary>
        /// Shows the login status name as the warning text and waits for the user on the main
        /// dispatcher, then queues ShutdownApp.
        /// </summary>
        private void OnVisitorReloginFail(object sender, LoginStatus loginStatus)
        {
            var uiManager = AppManager.Instance.GetManager<IUIManager>();
            _platformManager.MainDispatcher.Invoke(() =>
            {
                uiManager.ShowMessageBox("Warning", loginStatus.ToString(), MessageBoxButtonEnum.Ok);
            });
            _platformManager.MainDispatcher.BeginInvoke(new Action(ShutdownApp));
        }

        /// <summary>
        /// Cart-system builds call AppRestartHelper.Restart; ShutdownApp is queued afterwards in
        /// every build.
        /// </summary>
        private void OnAccountPasswordChanged(object sender, string e)
        {
            var platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            var uiManager = AppManager.Instance.GetManager<IUIManager>();
            platformManager.MainDispatcher.Invoke(() =>
            {
                uiManager.ShowMessageBox("Warning", "AccountPassowrdChanged", MessageBoxButtonEnum.Ok);
            });
            var clientConfigurationManager = AppManager.Instance.GetManager<IClientConfigurationManager>();
            if (clientConfigurationManager.IsCartSystemVersion)
            {
                AppRestartHelper.Restart();
            }
            _platformManager.MainDispatcher.BeginInvoke(new Action(ShutdownApp));
        }

        /// <summary>
        /// The message box is shown from a thread-pool task that blocks on the main dispatcher's
        /// Invoke, and awaiting that task lets the handler continue only after the user has closed
        /// the box. After that, the client leaf is cleared, cart-system builds restart, and
        /// ShutdownApp is queued.
        /// </summary>
        private async void OnConnectionReplaced(object sender, EventArgs eventArgs)
        {
            var uiManager = AppManager.Instance.GetManager<IUIManager>();
            await Task.Run(() =>
            {
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    uiManager.ShowMessageBox("Warning", "AccountConnectionReplaced", MessageBoxButtonEnum.Ok);
                });
            });
            _vCloudClientManager.SetLeafNull();
            var clientConfigurationManager = AppManager.Instance.GetManager<IClientConfigurationManager>();
            if (clientConfigurationManager.IsCartSystemVersion)
            {
                AppRestartHelper.Restart();
            }
            _platformManager.MainDispatcher.BeginInvoke(new Action(ShutdownApp));
        }
        /// <summary>
        /// Exactly two command-line entries, the executable path and one launch argument, mark a
        /// single-login start, and if more than one process named vCloud.Windows is running, this
        /// one exits at once. The argument is URL-decoded and split on '?'; the part after the
        /// first '?' selects the server. Returns the raw arguments when there is more than one
        /// entry, otherwise null.
        /// </summary>
        private string[] GetStartArgs()
        {
            var args = Environment.GetCommandLineArgs();
            if (args.Length == 2)
            {
                var clientConfManager = AppManager.Instance.GetManager<IClientConfigurationManager>();
                clientConfManager.IsSingleLogin = true;
                _isSingleStart = true;
                if (Process.GetProcessesByName("vCloud.Windows").Length > 1)
                {
                    Logger.WriteLineInfo("environment exit!");
                    Environment.Exit(0);
                }

                if (File.Exists(args[0]))
                {

                    var data = System.Web.HttpUtility.UrlDecode(args[1], Encoding.UTF8).Split('?');
                    if (data != null && data.Length > 1 && data[1].Contains("&s="))
                    {
                        clientConfManager.SingleMode = 1;
                        // Everything after the first "&s=" is taken as the host, including any
                        // later parameters. For the decoded argument a?u=1&s=h, data[1] is u=1&s=h
                        // and "&s=" sits at index 3, so the substring starts at 6 and yields h,
                        // which is registered as h:9096.
                        var server = data[1].Substring(data[1].IndexOf("&s=") + 3);
                        if (!string.IsNullOrEmpty(server))
                        {
                            var serverConfig = AppManager.Instance.GetManager<IClientServerConfigManager>().ServerConfig;
                            var server2 = server + ":9096";
                            var addResult = serverConfig.AddServerAddress(server2);
                            // AlreadyExist is accepted too, so launching again with a known server
                            // still makes it the default.
                            if (addResult == AddServerResult.Success || addResult == AddServerResult.AlreadyExist)
                            {
                                // 保存服务器
                                serverConfig.DedaultServerUrl = serverConfig.ServerUrls
                                    .FirstOrDefault(x => x.ServerAddress == server2);
                                // The setting is saved and the client leaf is reset so the
                                // connection uses the newly chosen default server.
                                _systemManager.SaveUserCommonSetting();
                                
                                var vCloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
                                vCloudClientManager.ResetClientLeafWithLock();
                            }
                            else
                            {
                                Logger.WriteLineError($"start vcloud windows error,add server url fail,status:{addResult}");
                            }
                        }
                    }
                    else if (data != null && data.Length > 1)
                    {
                        // A query without "&s=" falls back to DefultServerAddress. Unlike the
                        // branch above, settings are saved and the connection reset only when the
                        // default actually changes, and SingleMode is left untouched.
                        var serverConfig = AppManager.Instance.GetManager<IClientServerConfigManager>().ServerConfig;
                        var server = DefultServerAddress + ":9096";
                        var addResult = serverConfig.AddServerAddress(server);
                        if (addResult == AddServerResult.Success || addResult == AddServerResult.AlreadyExist)
                        {
                            if (serverConfig.DedaultServerUrl?.ServerAddress != server)
                            {
                                // 保存服务器
                                serverConfig.DedaultServerUrl = serverConfig.ServerUrls
                                    .FirstOrDefault(x => x.ServerAddress == server);
                                _systemManager.SaveUserCommonSetting();

                                var vCloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
                                vCloudClientManager.ResetClientLeafWithLock();
                            }
                        }
                    }
                }
            }
            
            return args.Length > 1 ? args : null;
        }

        /// <summary>
        /// Starts the package file. Process.Start returns null when no new process is created, and
        /// then false is returned without shutting down. On success it waits half a second, removes
        /// the tray icon and shuts the application down; start failures are logged and give false.
        /// </summary>
        private bool InstallNewPackage(string packagePath)
        {
            try
            {
                if (Process.Start(packagePath) != null)
                {
                    Thread.Sleep(500);
                    TrayIconManager.Destroy();
                    Application.Current.Shutdown();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Alsaren.IUS.Common.Log.Logger.WriteLineError(string.Format("Install package error:{0}", ex));
            }
            return false;
        }

        /// <summary>
        /// Decides what to show for a version-check result. A network error gives a hint only for
        /// manual checks. A manual check during a download brings the existing download window
        /// forward. A downloadable version on a manual check, or an offline or already-downloaded
        /// package on any check, opens the version-note window modally with StartDownload and
        /// StartUpgradeClient as its actions. Every other combination is ignored, including a
        /// downloadable version found by an automatic check.
        /// </summary>
        private void OnUpgradePackageFound(object sender, NewVersionFoundEventArgs e)
        {
            try
            {
                var status = e.VersionCheckStatus;
                if (status == VersionCheckStatus.NetworkError)
                {
                    if (e.IsManualCheck)
                    {
                        //提示是否是网络不通导致还是服务器不存在最新的升级包
                        var taost = AppManager.Instance.GetManager<IUIManager>();
                        taost.ShowHintMessage("CheckVersionFailed");
                    }
                }
                else if (e.IsManualCheck && status == VersionCheckStatus.NewVersionDownloading)
                {
                    _platformManager.MainDispatcher.Invoke(() =>
                    {
                        if (_newVersionDownloadWindow != null && _newVersionDownloadWindow.IsVisible)
                        {
                            _newVersionDownloadWindow.WindowState = WindowState.Normal;
                            _newVersionDownloadWindow.Activate();
                        }

                        // This return only ends the dispatcher lambda.
                        return;
                    });
                }
                else if ((status == VersionCheckStatus.NewVersionCanBeDownloaded && e.IsManualCheck)
                    || (status == VersionCheckStatus.OfflineUpgrade || status == VersionCheckStatus.Downloaded))
                {
                    _platformManager.MainDispatcher.Invoke(() =>
                    {
                        var newVersionNoteWindow = new NewVersionNoteWindow(StartDownload, StartUpgradeClient);
                        newVersionNoteWindow.UpdateStatus(e);
                        newVersionNoteWindow.ShowDialog();
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"PopupNewVersionDownloaded exception:{ex}");

            }
        }
        /// <summary>
        /// Launches the external upgrader from the install folder and shuts this app down, renaming
        /// the upgrader's older file name first if only that file exists. Arguments are appended in
        /// a fixed order: "-zh" for Chinese, " -force" when _isForce is set, " -True" for the
        /// service flag, and " -v" plus the version. A Chinese, non-forced, non-service run for
        /// version 2.1 gives "-zh -v2.1"; in another language it gives " -v2.1".
        /// </summary>
        private void StartUpgradeClient(PackageInfo packageInfo)
        {
            var startInfo = new ProcessStartInfo();
            startInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vCloud.Windows.Upgrade.exe");
            if (!File.Exists(startInfo.FileName))
            {
                //老的升级程序，改名文件先改为Upgrade
                var upgradeExec = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vCloud.Windows.NewUpgrade.exe");
                if (File.Exists(upgradeExec))
                {
                    File.Move(upgradeExec, startInfo.FileName);
                }
            }

            startInfo.Arguments += TranslateHelper.CurrentLanguage.ToLower() == "chinese" ? "-zh" : "";

            if (_isForce)
            {
                startInfo.Arguments += " -force";
            }
            if (AppManager.IsVelrilorService)
            {
                startInfo.Arguments += " -True";
            }
            startInfo.Arguments += $" -v{packageInfo.Version}";
            startInfo.UseShellExecute = false;
            startInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            startInfo.CreateNoWindow = false;
            startInfo.Verb = "runas";
            Process.Start(startInfo);
            Thread.Sleep(100);
            Application.Current.Shutdown();
        }
        /// <summary>
        /// Close requests from the window chrome. A visitor account is asked to confirm and, on
        /// Yes, logged off without awaiting; with either answer the window stays. Any other account
        /// hides the window to the tray with a notification.
        /// </summary>
        protected override void OnClosedRequest(object sender, EventArgs eventArgs)
        {
            var loginAccount = AppManager.Instance.GetManager<IAccountManager>();

            if (loginAccount.IsVisitor)
            {
                var loginManager = AppManager.Instance.GetManager<ILoginManager>();
                var uiManager = AppManager.Instance.GetManager<IUIManager>();
                if (uiManager.ShowMessageBox("Prompt", "ConfirmExit", MessageBoxButtonEnum.YesNo) == MessageBoxResult.Yes)
                {
                    loginManager.LogOffAsync(false);
                }
                return;
            }
            Hide();
            TrayIconManager.ShowNoticationWindow(TranslateHelper.Translate("AppName"),
                    TranslateHelper.Translate("HideNotification"));

        }

        /// <summary>
        /// Closed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            HeaderBar?.Close();

            base.OnClosed(e);
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="e">关闭事件</param>
        // ReSharper disable once OptionalParameterHierarchyMismatch
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Without _exit, the close is cancelled: non-cart builds hide to the tray, while
            // cart-system builds stay on screen. Once OnLogoff has set _exit, the close goes
            // through: handlers are removed, the view model is disposed, all-in-one local services
            // are disposed, and ShutdownApp is called. If ViewModel is not a MainPageViewModel,
            // none of this runs and the base handling decides.
            var viewModel = ViewModel as MainPageViewModel;
            if (viewModel != null)
            {
                if (_exit == false)
                {
                    e.Cancel = true;
                    //关隐藏界面，但是继续运行
                    var clientConfig = AppManager.Instance.GetManager<IClientConfigurationManager>();

                    if (!clientConfig.IsCartSystemVersion)
                    {
                        Hide();
                        TrayIconManager.ShowNoticationWindow(TranslateHelper.Translate("AppName"),
                            TranslateHelper.Translate("HideNotification"));
                    }

                }
                if (e.Cancel == false)
                {
                    _chatLiveManager.Recipient.ChatAccepted -= OnChatAcceped;
                    Activated -= MainWindow_Activated;
                    Deactivated -= MainWindow_Deactivated;
                    SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;

                    viewModel.Dispose();
                    if (AppManager.Instance.GetManager<IClientConfigurationManager>().IsAllInOneVersion)
                    {
                        AppManager.Instance.GetManager<ILocalServerManager>()?.Dispose();
                        AppManager.Instance.GetManager<IClientConfigurationManager>()?.Dispose();
                    }
                    ShutdownApp();
                }
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Order: restore the CefSharp data files if missing, shut down third-party dependencies,
        /// remove the tray icon, and end the WPF application last.
        /// </summary>
        private void ShutdownApp()
        {
            DatFileDecompression.DecompressCefSharpIfFileMissing();
            ThirdPartDependencyInitializer.Shutdown();
            TrayIconManager.Destroy();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// 第一次显示
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">事件</param>
        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Cart-system builds initialize third-party dependencies here, before the home page is
            // shown. Activated and Deactivated are subscribed only after the first show, and
            // OnClosing removes them.
            if (_isCartSystem)
            {
                ThirdPartDependencyInitializer.Initialize();
            }

            var viewModel = ViewModel as MainPageViewModel;
            if (viewModel != null)
            {
                viewModel?.ShowHomePage(true);
                if (viewModel.IsVisible)
                {
                    Dispatcher.Invoke(() =>
                    {
                        if (!IsActive) Activate();
                    });
                }

                Activated += MainWindow_Activated;
                Deactivated += MainWindow_Deactivated;
            }
        }

        /// <summary>
        /// Clears the chat table the message manager treats as watched while the window is not
        /// active.
        /// </summary>
        private async void MainWindow_Deactivated(object sender, EventArgs e)
        {
            try
            {
                AppManager.Instance.GetManager<IMessageManager>().WatchingChatTable = null;
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($" MainWindow Deactivated error :{exception}");
            }
        }

        /// <summary>
        /// On activation, the tray icon's splash stops. When the chat table view is open and a
        /// current table id exists, that table becomes the watched one, and its messages are marked
        /// read if it shows any unread count; a table that is not found leaves WatchingChatTable
        /// null.
        /// </summary>
        private async void MainWindow_Activated(object sender, EventArgs e)
        {
            try
            {
                var messageManager = AppManager.Instance.GetManager<IMessageManager>();
                TrayIconManager.StopSplash();
                if (!string.IsNullOrEmpty(messageManager.CurrentTableId))
                {
                    var viewModel = ViewModel as MainPageViewModel;
                    if (viewModel?.ChatPage != null &&
                        MainContaner.Content is ChatTableView)
                    {
                        var chatTabCellViewModel = viewModel.ChatPage.ChatTab.Tables
                            .FirstOrDefault(v => v.ChatTable.Id == messageManager.CurrentTableId);
                        messageManager.WatchingChatTable = chatTabCellViewModel?.ChatTable;
                        if (chatTabCellViewModel?.MessageCount > 0)
                        {
                            //set messages of this table 
                            //to be readed
                            await messageManager.SetMessageToReadStatusAsync(messageManager.CurrentTableId);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($" MainWindow Activated error :{exception}");
            }
        }

        /// <summary>
        /// Setting _exit before Close lets OnClosing go through to shutdown instead of hiding;
        /// Dispatcher.Invoke makes the close run on the window's thread.
        /// </summary>
        private void OnLogoff(object sender, LogOffArgs logOffArgs)
        {
            _exit = true;
            Dispatcher.Invoke(Close);
        }

        /// <summary>
        ///  分辨率改变时执行。如果当前设备的分辨率小于窗口界面的最小支持分辨率，则自动调整界面大小
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            // Each axis scales on its own, and only below 1080 wide or 600 high. A 960×540 primary
            // screen gives ScaleX 960/1080 ≈ 0.889 and ScaleY 0.9, while 1920×1080 keeps both at
            // 1. Because the factors are independent, the aspect ratio can change.
            double scaleX = 1.0;
            double scaleY = 1.0;
            if (SystemParameters.PrimaryScreenWidth < 1080)
            {
                scaleX = (SystemParameters.PrimaryScreenWidth / 1080);
            }
            if (SystemParameters.PrimaryScreenHeight < 600)
            {
                scaleY = (SystemParameters.PrimaryScreenHeight / (600));
            }

            ApplicationScaleTransform.ScaleX = scaleX;
            ApplicationScaleTransform.ScaleY = scaleY;
        }

        /// <summary>
        /// When the guide grid becomes hidden, the main-menu item for the CheatSheet plugin is
        /// clicked programmatically; if there is no such item, nothing runs.
        /// </summary>
        private void GuideGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
            {
                var viewModel = ViewModel as MainPageViewModel;
                if (viewModel != null)
                {
                    if (viewModel != null)
                    {
                        viewModel.MainMenuItems
                            .FirstOrDefault(x => x.PluginType == PluginType.CheatSheet)?.ClickCommand
                            .Execute(null);
                    }

                }
            }
        }

        /// <summary>
        /// Progress callback from the download worker; forwards the percentage to the download
        /// window, which must already exist when this runs.
        /// </summary>
        private void OnUpload(double progress)
        {
            _newVersionDownloadWindow.OnDowloadingUpgradePackage(progress);
        }

        /// <summary>
        /// Builds the download window on the main dispatcher and shows it modally, starting in the
        /// downloading state. DownloadUpgradePackage runs only when the window invokes the
        /// StartDownload delegate set here; in forced mode the window's close button is hidden.
        /// </summary>
        private void StartDownload(PackageInfo packageInfo)
        {
            _platformManager.MainDispatcher.Invoke(() =>
            {
                _newVersionDownloadWindow = new NewVersionDownloadWindow(StartDownload, StartUpgradeClient);
                _newVersionDownloadWindow.UpdateStatus(new NewVersionFoundEventArgs(
                    true, VersionCheckStatus.NewVersionDownloading, packageInfo));
                _newVersionDownloadWindow.StartDownload = () =>
                {
                    DownloadUpgradePackage(packageInfo, OnUpload);
                };
                if (_isForce)
                {
                    _newVersionDownloadWindow.HiddenCloseBtn();
                }
                _newVersionDownloadWindow.ShowInTaskbar = false;
                _newVersionDownloadWindow.ShowDialog();
            });
        }

        /// <summary>
        /// Runs on a thread-pool task. The changed-file list comes from CheckVersionForUFile for
        /// UFile storage and from CheckVersion otherwise, and RunUpgrade then fetches the files.
        /// With a download window, the result goes to that window and its StartDownload delegate is
        /// cleared. Without one, a successful download writes the vCloudSuccess marker in the
        /// install folder and asks the user to upgrade.
        /// </summary>
        private void DownloadUpgradePackage(PackageInfo packageInfo,
            Action<double> progressCallback = null)
        {
            Task.Run(() =>
            {
                Dictionary<string, UpgradeFileInfo> dic = null;
                if (packageInfo.StorageType == StorageType.UFile) //如果是UFile就采用Ufile计算文件列表Md5比较
                {
                    dic = CheckVersionForUFile(packageInfo);
                }
                else
                { //如果是自建FileClient就采用FileClient下载文件
                    dic = CheckVersion(packageInfo);
                }

                if (dic != null && dic.Count > 0)
                {
                    bool downloadSuccess = RunUpgrade(packageInfo, dic, progressCallback);
                    if (_newVersionDownloadWindow != null)
                    {
                        _newVersionDownloadWindow.OnDownloadUpgradePackageFinished(downloadSuccess);
                        _newVersionDownloadWindow.StartDownload = null;
                    }
                    else
                    {
                        if (downloadSuccess)
                        {
                            // 创建下载成功标识文件 CartSystem
                            File.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vCloudSuccess"));
                            // 记录日志
                            Logger.WriteLineInfo("Cart system upgrade program download success");
                            // 下载成功之后
                            NotifyUserToUpgrade();
                        }
                    }
                }
                else
                {
                    // A null or empty list counts as a failure; the exception faults the task so
                    // the continuation reports it.
                    throw new Exception("Can't find upgrade file list");
                }
            }).ContinueWith((Task f) =>
            {
                // The continuation runs after both success and failure. On failure the window is
                // told the download failed, and every inner exception is logged together in one
                // entry.
                if (f.IsFaulted)
                {
                    if (_newVersionDownloadWindow != null)
                    {
                        _newVersionDownloadWindow.OnDownloadUpgradePackageFinished(false);
                        _newVersionDownloadWindow.StartDownload = null;
                    }
                }
                if (f.Exception != null)
                {
                    if (f.Exception.InnerExceptions.Count > 0)
                    {
                        StringBuilder sb = new StringBuilder();
                        // ReSharper disable once LoopCanBeConvertedToQuery
                        foreach (var exp in f.Exception.InnerExceptions)
                        {
                            sb.AppendLine(exp.ToString());
                        }
                        Logger.WriteLineError("DownloadUpgradePackage error " + sb);
                    }
                }
            });
        }

        /// <summary>
        /// Asks on the main dispatcher whether to upgrade; on Yes, it runs the upgrade script with
        /// cscript.exe in a hidden window. A failure to start the process is logged, and the
        /// script's result is not waited for.
        /// </summary>
        private void NotifyUserToUpgrade()
        {
            AppManager.Instance.GetManager<IPlatformManager>().MainDispatcher.Invoke(() =>
            {
                var uiManager = AppManager.Instance.GetManager<IUIManager>();
                if (uiManager.ShowMessageBox("Warning", "UpgradeNotify", MessageBoxButtonEnum.YesNo) == MessageBoxResult.Yes)
                {
                    // 通知CartSystem程序更新,CartSystem会登陆设备服务器确认升级，如果请求服务器失败 就再次轮寻一次服务器
                    Process upgradeProcess = new Process
                    {
                        StartInfo =
                        {
                            FileName = "cscript.exe",
                            Arguments = @"D:\CartSystem\UpgradeCartSoftware.vbs",
                            CreateNoWindow = true,
                            UseShellExecute = false,
                            RedirectStandardOutput = true,
                            RedirectStandardError = true,
                            Verb = "runas"

                        }
                    };
                    try
                    {
                        upgradeProcess.Start();
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError($"Failed to upgrade cartsystem:{ex}");
                    }
                }
            });
        }

        /// <summary>
        /// Gets the downloaded package path from the upgrader and starts it through
        /// InstallNewPackage; an empty path does nothing.
        /// </summary>
        private void InstallNewVersion()
        {
            string upgradePackagePath = AppManager.Instance.GetManager<IvCloudClientManager>().Upgrader.GetUpgradePackage();
            if (!string.IsNullOrEmpty(upgradePackagePath))
            {
                InstallNewPackage(upgradePackagePath);
            }
        }
        #region UFile专用 升级文件检查
        /// <summary>
        /// Cached local file list in JSON, keyed by paths in which the RootPath placeholder stands
        /// for the install folder.
        /// </summary>
        private readonly string _fileListPath = AppDomain.CurrentDomain.BaseDirectory + "\\FileList.json";
        private UpgradeFilePathReader _filePathReader =
            new UpgradeFilePathReader();
        /// <summary>
        /// Builds the UFile diff. The local list is read from FileList.json, or produced by
        /// scanning the install folder when that file is missing or forced is true; entries whose
        /// files no longer exist are dropped and the list is written back. The server's list is
        /// then downloaded from FileListUrl and compared with the cached local list by
        /// DiffReaderJson. Without a FileListUrl, or when the download leaves no file, an empty
        /// dictionary is returned, which DownloadUpgradePackage treats as failure.
        /// </summary>
        private Dictionary<string, UpgradeFileInfo> CheckVersionForUFile(PackageInfo packageInfo, bool forced = false)
        {
            var version = packageInfo.Version;

            string json = string.Empty;

            Dictionary<string, UpgradeFileInfo> localDic = null;
            if (!File.Exists(_fileListPath) || forced)
            {
                localDic = _filePathReader.StartReader(AppDomain.CurrentDomain.BaseDirectory);
            }
            else
            {
                json = File.ReadAllText(_fileListPath);
                localDic = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, UpgradeFileInfo>>(json);
            }

            if (localDic != null && localDic.Count > 0)
            {
                //过滤下不存在的文件列表
                foreach (var item in localDic.ToArray())
                {
                    // RootPath in a key is replaced with the install folder; ToArray takes a
                    // snapshot so entries can be removed during the loop.
                    if (!File.Exists(item.Key.Replace("RootPath", AppDomain.CurrentDomain.BaseDirectory)))
                    {
                        localDic.Remove(item.Key);
                    }
                }
                json = Newtonsoft.Json.JsonConvert.SerializeObject(localDic);
                File.WriteAllText(_fileListPath, json);
            }



            //检查Sign文件和文件列表
            if (!string.IsNullOrWhiteSpace(packageInfo.FileListUrl))
            {
                var serverFileListTempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerFileList.json");
                // Any leftover server list is deleted first, so the existence check below reflects
                // only this download.
                if (File.Exists(serverFileListTempPath))
                {
                    File.Delete(serverFileListTempPath);
                }
                DownloadHelper.GetFile(packageInfo.FileListUrl, serverFileListTempPath, null, null, true);
                if (File.Exists(serverFileListTempPath))
                {
                    var serverJson = File.ReadAllText(serverFileListTempPath);
                    var localJson = File.ReadAllText(_fileListPath);
                    return _filePathReader.DiffReaderJson(serverJson, localJson);
                }
            }
            return new Dictionary<string, UpgradeFileInfo>();
        }
        #endregion
        /// <summary>
        /// File-server diff: prunes and rewrites the local list exactly as CheckVersionForUFile
        /// does, then sends its JSON to the server at packageInfo.Url in a
        /// CompareFileVersionsRequest and deserializes the reply into the change list. If the local
        /// list is null or empty, json keeps the text read from disk, or stays empty after a scan,
        /// and is sent as it is. An empty Url yields an empty dictionary.
        /// </summary>
        private Dictionary<string, UpgradeFileInfo> CheckVersion(PackageInfo packageInfo)
        {
            string json = string.Empty;

            Dictionary<string, UpgradeFileInfo> localDic = null;
            if (!File.Exists(_fileListPath))
            {
                localDic = _filePathReader.StartReader(AppDomain.CurrentDomain.BaseDirectory);
            }
            else
            {
                json = File.ReadAllText(_fileListPath);
                localDic = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, UpgradeFileInfo>>(json);
            }

            if (localDic != null && localDic.Count > 0)
            {
                //过滤下不存在的文件列表
                foreach (var item in localDic.ToArray())
                {
                    if (!File.Exists(item.Key.Replace("RootPath", AppDomain.CurrentDomain.BaseDirectory)))
                    {
                        localDic.Remove(item.Key);
                    }
                }
                json = Newtonsoft.Json.JsonConvert.SerializeObject(localDic);
                File.WriteAllText(_fileListPath, json);
            }


            if (!string.IsNullOrWhiteSpace(packageInfo.Url))
            {
                // The agency is disposed when the using block ends, after the reply has been read.
                using (var leafAgency = new SimpleLeafAgency(packageInfo.Url))
                {
                    var compareVersionsRequest = new CompareFileVersionsRequest() { CompareRequestData = json };
                    var response = CompareFileVersionsResult.Convert(leafAgency.AgencySend(compareVersionsRequest));
                    var returnDic = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, UpgradeFileInfo>>(response.CompareResultData);

                    FilterWhiteList(returnDic);
                    return returnDic;
                }
            }
            else
            {
                return new Dictionary<string, UpgradeFileInfo>();
            }
        }
        /// <summary>
        /// Drops every entry whose operation is Remove, so no deletions reach RunUpgrade; the
        /// ToArray snapshot avoids changing the dictionary while enumerating it.
        /// </summary>
        private void FilterWhiteList(Dictionary<string, UpgradeFileInfo> dic)
        {
            foreach (var item in dic.Where(f => f.Value.Type == UpgradeOperateType.Remove).ToArray())
            {
                dic.Remove(item.Key);
            }
        }

        /// <summary>
        /// Success means every Add entry except the force-upgrade executable was fetched. The
        /// per-file progress share is 100 divided by all entries: with four entries, three of them
        /// Add and one of those the force-upgrade executable, totalCount is 2 and each file adds
        /// 25. On a shortfall the whole set is fetched once more, counting from zero, and a second
        /// shortfall returns false. An Add entry skipped by the path check still counts toward
        /// totalCount, so it makes both attempts fail.
        /// </summary>
        private bool RunUpgrade(PackageInfo packageInfo, Dictionary<string, UpgradeFileInfo> dic, Action<double> progressCallback = null, bool canRetry = true)
        {
            if (dic != null && dic.Count > 0)
            {
                var totalCount = dic.Count(f => f.Value.Type == UpgradeOperateType.Add && f.Key.IndexOf("vCloud.Windows.ForceUpgrade.exe") == -1);

                int finishFileCount = 0;

                float totalFileProgress = (100f / dic.Count);

                //如果是UFile就采用Ufile下载Zip文件
                if (packageInfo.StorageType == StorageType.UFile)
                {
                    finishFileCount = AddFilesInStepUFileStorage(packageInfo, dic, progressCallback, finishFileCount, totalFileProgress);
                }
                else
                {   //如果是自建FileClient就采用FileClient下载文件
                    finishFileCount = AddFilesInStep(packageInfo, dic, progressCallback, finishFileCount, totalFileProgress);
                }

                if (finishFileCount == totalCount)
                {
                    return true;
                }
                else
                {
                    if (canRetry)
                    {
                        Logger.WriteLineInfo($"Retry Run  Upgrade,FinishFileCount:{finishFileCount},TotalCount:{totalCount}");
                        return RunUpgrade(packageInfo, dic, progressCallback, false);
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// UFile存储方式的文件更新
        /// </summary>
        /// <param name="packageInfo"></param>
        /// <param name="dic"></param>
        /// <param name="progressCallback"></param>
        /// <param name="finishFileCount"></param>
        /// <param name="totalFileProgress"></param>
        /// <returns></returns>
        private int AddFilesInStepUFileStorage(PackageInfo packageInfo, Dictionary<string, UpgradeFileInfo> dic, Action<double> progressCallback, int finishFileCount, float totalFileProgress)
        {
            // Downloads each added file as a zip named by its MD5 code into DownloadTemp, then
            // extracts it into the matching folder under UpdateTemp. For a key RootPath\bin\a.dll,
            // the object <md5>.zip is saved as DownloadTemp\bin\a.dll.zip and extracted into
            // UpdateTemp\bin. Only zips extracted without error are counted, and if DownloadFiles
            // fails none are. DownloadFiles reports progress, and it is set to 100 at the end.
            string baseTempFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateTemp");
            Directory.CreateDirectory(baseTempFolder);

            string downloadTempFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DownloadTemp");
            Directory.CreateDirectory(downloadTempFolder);

            if (dic != null && dic.Count > 0)
            {
                //添加文件
                var dicNewFiles = dic.Where(f => f.Value.Type == UpgradeOperateType.Add && f.Key.IndexOf("vCloud.Windows.ForceUpgrade.exe") == -1
                    && IsPathInsideFolder(f.Key.Replace("RootPath", downloadTempFolder) + ".zip", downloadTempFolder)).ToArray();

                if (dicNewFiles != null && dicNewFiles.Length > 0)
                {
                    //从web服务器去下载Zip文件
                    var ufileSign = packageInfo.UpGradeUFileSign;
                    // Each object gets a signed request URL and an Authorization value from the
                    // package's UFile signature; the local path keeps the original folder layout
                    // under DownloadTemp.
                    List<ObjectFileInfo> listItem = dicNewFiles.Select(f => new ObjectFileInfo()
                    {
                        FilePath = f.Key.Replace("RootPath", downloadTempFolder) + ".zip",
                        FileName = f.Value.Md5Code + ".zip",
                        RequestUrl = ufileSign?.GetUrl(f.Value.Md5Code + ".zip"),
                        Authorization = ufileSign.SignRequest(System.Net.Http.HttpMethod.Get.Method, f.Value.Md5Code + ".zip")
                    }).ToList();
                    //HtpClientHelper 设置Header报文下载
                    HttpClientHelper.IsFinalAgreement = true;//使用finalAgreement下载
                    // The download flag set just above stays on during DownloadFiles and is
                    // switched back off after it, whether or not the download succeeded.
                    if (DownloadHelper.DownloadFiles(downloadTempFolder, listItem , progressCallback))
                    {
                        var zipFilesPath = Directory.GetFiles(downloadTempFolder, "*.zip", SearchOption.AllDirectories);
                        foreach (var item in listItem)
                        {
                            if (item != null && !string.IsNullOrWhiteSpace(item.FilePath))
                            {
                                // Drops the trailing .zip and any folders, leaving the original
                                // file name for the log; for ...\bin\a.dll.zip it gives a.dll.
                                string realFileName = Path.GetFileName(item.FilePath.Substring(0, item.FilePath.LastIndexOf('.')));
                                string destinationPath = item.FilePath;
                                // The output folder mirrors the zip's folder, with DownloadTemp
                                // swapped for UpdateTemp.
                                var sourcePath = Path.GetDirectoryName(item.FilePath.Replace(downloadTempFolder, baseTempFolder));
                                Directory.CreateDirectory(sourcePath);
                                if (!DeZip(destinationPath, sourcePath))
                                {
                                    Logger.WriteLineError("AddFilesInStepUFileStorage extract failed:" + realFileName);
                                    continue;
                                }
                                Logger.WriteLineInfo("AddFilesInStepUFileStorage realFileName:" + realFileName);

                                // Dispatcher.Invoke runs the increment on the window's thread and
                                // blocks this worker until it is done, so the count is current
                                // before the next zip.
                                Dispatcher.Invoke(() =>
                                {
                                    finishFileCount++;
                                });
                            }
                        }

                        if (progressCallback != null)
                        {
                            progressCallback.Invoke(100);
                        }
                    }
                    HttpClientHelper.IsFinalAgreement = false;
                }
            }
            return finishFileCount;
        }



        /// <summary>
        /// File-server upgrade: each file to add is fetched from the upgrade file server at
        /// packageInfo.Url by its MD5 code into UpdateTemp, at its place under the install folder.
        /// Returns the count of files fetched; a file that fails is logged and left out of it.
        /// </summary>
        private int AddFilesInStep(PackageInfo packageInfo, Dictionary<string, UpgradeFileInfo> dic, Action<double> progressCallback, int finishFileCount, float totalFileProgress)
        {
            string baseTempFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateTemp");
            Directory.CreateDirectory(baseTempFolder);

            // Only Add entries, minus the force-upgrade executable, whose resolved path stays
            // inside UpdateTemp are fetched.
            var dicNewFiles = dic.Where(f => f.Value.Type == UpgradeOperateType.Add && f.Key.IndexOf("vCloud.Windows.ForceUpgrade.exe") == -1
                && IsPathInsideFolder(f.Key.Replace("RootPath", baseTempFolder), baseTempFolder)).ToArray();
            // One TCP creator for the package's server is shared by every fetch in this call.
            var tcpCreator = new Alsaren.IUS.Common.Network.Tcp.TcpCreator(packageInfo.Url);
            foreach (var item in dicNewFiles)
            {
                try
                {
                    var filePath = item.Key.Replace("RootPath", baseTempFolder);
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                    Alsaren.vCloud.Common.Storage.StorageHelper.GetFile(tcpCreator, item.Value.Md5Code, filePath);
                    finishFileCount++;
                    // Progress is the count so far times the per-file share; with four entries the
                    // share is 25, so the second file reports 50.
                    progressCallback?.Invoke(finishFileCount * totalFileProgress);
                    Logger.WriteLineInfo("AddFilesInStep file:" + item.Key);
                }
                catch (Exception ex)
                {
                    // A failed file is logged and skipped, and the loop goes on with the next one.
                    Logger.WriteLineError($"AddFilesInStep {item.Key} error:{ex}");
                }
            }
            return finishFileCount;
        }

        /// <summary>
        /// Resolves both paths with GetFullPath and compares case-insensitively against the folder
        /// plus one trailing separator. The separator keeps a sibling such as UpdateTempX from
        /// matching UpdateTemp, and ".." segments are resolved first, so UpdateTemp\..\x.dll lands
        /// outside and fails. A path GetFullPath cannot parse gives false.
        /// </summary>
        private static bool IsPathInsideFolder(string path, string folder)
        {
            try
            {
                var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the bundled 7za.exe with x (extract keeping folders), -o for the output folder and
        /// -y to answer yes to every prompt, so existing files are overwritten. It blocks until the
        /// tool exits and treats exit code 0 as success.
        /// </summary>
        private bool DeZip(string filePath, string outPath)
        {
            using (Process process = new Process())
            {
                process.StartInfo.FileName = $"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Commons", "7z", "7za.exe")}"; //解压程序 
                process.StartInfo.Arguments = $"x \"{filePath}\" -o\"{outPath}\" -y"; //"\""+ 路径+"\"" 
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = false;
                process.StartInfo.RedirectStandardInput = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.Verb = "runas";
                process.Start();
                process.WaitForExit();
                return process.ExitCode == 0;
            }
        }

        /// <summary>
        /// In cart-system builds Alt+Space is swallowed, so the window's system menu does not open.
        /// While Alt is held, WPF reports the key as Key.System and puts the real key in SystemKey,
        /// which is why SystemKey is tested.
        /// </summary>
        private void OnMainwindowKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (_isCartSystem && System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Alt &&
                e.SystemKey == System.Windows.Input.Key.Space)
            {
                e.Handled = true;
            }
        }
    }
}
