/*
 * Implements the Windows side of the platform abstraction by holding injected helpers and host
 * callbacks, and by deriving folder paths from the supplied root folder and the executable's
 * directory. Startup steps such as common initialization, splash, theme loading, plugin and page
 * registration, and restart are forwarded to delegates from the host, so the host decides their
 * order. The device and audio managers are built on first read and then reused, while the system
 * and speed test helpers are new on every read. Screen wake is switched through an optional
 * callback, and only when the lock flag actually changes.
 */
namespace vCloud.Windows
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
    using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
    using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
    using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
    using Alsaren.vCloud.Common.Client.Shared.Managers.Training;
    using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
    using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
    using Alsaren.vCloud.Protocol.Infrastructures;
    using Alsaren.vCloud.Report.Interfaces;
    using vCloud.Windows.Helpers;
    using vCloud.Windows.Utilities;
    using vCloud.Windows.XunFei;

    public class PlatformManager : IPlatformManager
    {
        /// <summary>
        /// Host callbacks that the public startup methods invoke directly; the constructor does not
        /// check them, so each must be non-null before its forwarding method runs.
        /// </summary>
        private readonly Action _initializeCommon;
        private readonly Action _showSplashWindow;
        private readonly Action _loadThemeResource;

        private readonly Action _registerPluginCreators;
        private readonly Action _registPageCreators;

        private readonly Action _restartApp;

        /// <summary>
        /// May be null, in which case setting LockScreenBright only updates the stored flag.
        /// </summary>
        private readonly Action<bool> _keepScreenWake;

        /// <summary>
        /// Starts false, so the first assignment of true fires the wake callback and a first
        /// assignment of false does nothing.
        /// </summary>
        private bool _lockScreenBright;

        public PlatformManager(Action initializeCommon, Action showSplashWindow, Action loadThemeResource, string rootFolderPath, Action registerPluginCreators, Action registPageCreators, IMainDispatcher mainDispatcher, IDbHelper dbHelper, IImageHelper imageHelper, IQrCodeImageCreator qrCodeImageCreator, IPushHelper pushHelper, IMediaHelper mediaHelper, ILivePlayManager livePlayManager, Action restartApp, IReportPreviewImagesGenerater reportPreviewImagesGenerater, Action<bool> keepScreenWake = null)
        {
            this.ReportPreviewImagesGenerater = reportPreviewImagesGenerater;
            this.DbHelper = dbHelper;
            this.ImageHelper = imageHelper;
            this._initializeCommon = initializeCommon;
            this._showSplashWindow = showSplashWindow;
            this._loadThemeResource = loadThemeResource;
            this.RootFolderPath = rootFolderPath;
            this._registerPluginCreators = registerPluginCreators;
            this._registPageCreators = registPageCreators;
            this.MainDispatcher = mainDispatcher;
            this.SettingHelper = new vCloud.Windows.Helpers.SettingFileHelper();
            this.UserCommonSettingHelper = new UserCommonSettingFileHelper();
            this.QrCodeImageCreator = qrCodeImageCreator;
            this.PushHelper = pushHelper;
            this.MediaHelper = mediaHelper;
            // Fixed under the executable's directory, for example a base of C:\App\ gives
            // C:\App\DefaultReportTemplate\Default.json; both properties have public setters and
            // can be overwritten later.
            this.DefaultReportTemplateFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DefaultReportTemplate");
            this.DefaultReportTemplatePath = Path.Combine(this.DefaultReportTemplateFolder, "Default.json");
            this.LivePlayManager = livePlayManager;
            this._restartApp = restartApp;
            this._keepScreenWake = keepScreenWake;
            // If the base directory has no parent, ImageResourceFullFolder stays null.
            this.InitializeResourceFolder();
        }

        private void InitializeResourceFolder()
        {
            var programDic = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);

            // For a base directory of C:\Repo\bin\ the parent is C:\Repo, giving
            // C:\Repo\Client\PC\vCloud.Windows\Resources\Images; at a drive root Parent is null
            // and the folder is left unset.
            var projectDic = programDic.Parent?.FullName;
            if (!string.IsNullOrEmpty(projectDic))
            {
                this.ImageResourceFullFolder = Path.Combine(projectDic, "Client", "PC", "vCloud.Windows", "Resources", "Images");
            }
        }

        public OSType OSType => OSType.Windows;

        public bool IsIos16 => false;

        public LoginSource LoginSource => LoginSource.PC;

        public string ImageResourceFolder => "Resources.Images";

        public string ImageResourceFullFolder { get; private set; }

        /// <summary>
        /// Rebuilt on each read from RootFolderPath; TermsFolder nests beneath it.
        /// </summary>
        public string VCloudFolder => System.IO.Path.Combine(this.RootFolderPath, "Alsaren.VCloud");

        /// <summary>
        /// Where the diagnosis term manager extracts the shipped term templates.
        /// </summary>
        public string TermsFolder => Path.Combine(VCloudFolder, "DiagnosticTerms", "US");

        public string UserDefinedXmlTermsFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserDefined", "DiagnosticTerms", "US");

        /// <summary>
        /// Built from AccountIdFolder, which is assigned from outside; reading this before that
        /// assignment passes null to Path.Combine, which throws ArgumentNullException.
        /// </summary>
        public string DownloadFileCacheFolder => Path.Combine(this.AccountIdFolder, "DownloadFileCache");

        public string AccountIdFolder { get; set; }

        public string DefaultReportTemplatePath { get; set; }

        public string DefaultReportTemplateFolder { get; set; }

        public bool StatusBarVisible { get; set; }

        public string RootFolderPath { get; }

        /// <summary>
        /// 与分辨率有关的缩放系数
        /// </summary>
        public float Scale => 1.0f;

        public IMainDispatcher MainDispatcher { get; }

        public IDbHelper DbHelper { get; }

        public IImageHelper ImageHelper { get; }

        public ISettingHelper SettingHelper { get; }

        public IUserSettingHelper UserCommonSettingHelper { get; }

        public IContactsHelper ContactsHelper { get; }

        public IDialogHelper DialogHelper { get; }

        public IKeyboardHelper KeyboardHelper { get; }

        public IQrCodeImageCreator QrCodeImageCreator { get; }

        public IPushHelper PushHelper { get; }

        public IMediaHelper MediaHelper { get; }

        public ILivePlayManager LivePlayManager { get; }

        private IDeviceManager _deviceManager;
        /// <summary>
        /// Created on first read and reused on later reads.
        /// </summary>
        public IDeviceManager DeviceManager => this._deviceManager ?? (this._deviceManager = new DeviceManager());

        private IInteligentAudioManager _inteligentAudioManager;
        /// <summary>
        /// Same lazy pattern as DeviceManager: one instance is created on first read and kept.
        /// </summary>
        public IInteligentAudioManager InteligentAudioManager => this._inteligentAudioManager ?? (this._inteligentAudioManager = new Windows.XunFei.InteligentAudioManager());

        public IAudioPlayer AudioPlayer { get; }

        public IReportPreviewImagesGenerater ReportPreviewImagesGenerater { get; }

        public IPermissionsHelper PermissionsHelper { get; }

        public bool IsCarotidOem => OemHelper.IsCarotid;

        private IMessageConvert _messageConvert;

        public bool LockScreenBright
        {
            get => _lockScreenBright;
            set
            {
                // The guard keeps repeated assignments of the same value from invoking the wake
                // callback again.
                if (_lockScreenBright != value)
                {
                    _lockScreenBright = value;
                    this._keepScreenWake?.Invoke(value);
                }
            }
        }

        public string FontFolder { get; }

        public IAudioPlayHelper AudioPlayHelper { get; }

        public ICameraHelper CameraHelper { get; }

        public string UserDataFolder { get; set; }

        /// <summary>
        /// Unlike the cached managers, each read creates a new instance, and the same holds for
        /// SpeedTestHelper.
        /// </summary>
        public ISystemTestHelper SystemTestHelper => new SystemTestHelper();

        public ISpeedTestHelper SpeedTestHelper => new SpeedTestHelper();

        /// <summary>
        /// Always returns RootFolderPath; the setter discards the assigned value.
        /// </summary>
        public string AppRootFolderPath
        {
            get => this.RootFolderPath;
            set { }
        }


        public void InitializeCommon()
        {
            this._initializeCommon.Invoke();
        }

        public void ShowSplashWindow()
        {
            this._showSplashWindow.Invoke();
        }

        public void LoadThemesResources()
        {
            this._loadThemeResource.Invoke();
        }

        public void RegisterPluginCreators()
        {
            this._registerPluginCreators.Invoke();
        }

        public void RegisterPageCreators()
        {
            this._registPageCreators.Invoke();
        }

        public byte[] GetSystemIcon(SystemIcon systemIcon)
        {
            // Throws for any icon that SystemIconContainer.Initialize has not registered.
            return SystemIconContainer.CreateIcon(systemIcon);
        }

        public IEnumerable<string> GetStorageDisk()
        {
            // Yields root names such as "C:\" for ready fixed drives only, skipping removable,
            // network and not-ready drives; the query is lazy and runs again on each enumeration.
            return DriveInfo.GetDrives().Where(m => m.IsReady && m.DriveType == DriveType.Fixed).Select(m => m.Name);
        }

        public void ApplicationShutdown()
        {
        }

        public void ApplicationRestart()
        {
            this._restartApp.Invoke();
        }

        public void ApplicationMoveToBackground()
        {
            //Do nothing
        }

        public void Dispose()
        {
            //Do nothing
        }

        public void Initialize()
        {
        }

        public LiveDataSourceInfo ConvertLiveDataSourceParameter(object obj)
        {
            // Only a WPF selection change with exactly one added item gives a result, and because
            // of the as cast, an added item of any other type still returns null.
            if (obj is System.Windows.Controls.SelectionChangedEventArgs firstArg && firstArg.AddedItems != null && firstArg.AddedItems.Count == 1)
            {
                return firstArg.AddedItems[0] as LiveDataSourceInfo;
            }
            return null;
        }

        public void RegisterAutoStartup(string appName)
        {
            AutoStartupHelper.Register(appName);
        }
        public void UnRegisterAutoStartup(string appName)
        {
            AutoStartupHelper.Unregister(appName);
        }

        public void Share(ShareInfo shareInfo)
        {
        }

        public bool IsInstalledApp(AppEnum app)
        {
            return false;
        }

        public void DisposeBitmap(object tempBitmap)
        {
            // Only System.Drawing.Bitmap instances are disposed; any other object is ignored.
            if (tempBitmap is System.Drawing.Bitmap bitmap)
            {
                bitmap.Dispose();
            }
        }

        public IVideoRecordHelper CreateVideoRecorder()
        {
            throw new NotImplementedException();
        }

        public bool HasVBox()
        {
            string cartSystem = Environment.GetEnvironmentVariable("CartSystem");
            // True only when the CartSystem environment variable equals "HasVBox" exactly, case
            // included; if the variable is unset, the result is false.
            if (!string.IsNullOrWhiteSpace(cartSystem) && cartSystem == "HasVBox")
            {
                return true;
            }
            return false;
        }

        public ILiveTester CreateLiveTester(ILiveTestInfo testInfo)
        {
            // RTC test info selects the RTC tester; any other info, including null, falls through
            // to the RTMP tester.
            if (testInfo is Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.RtcTestInfo)
            {
                return new RtcLiveTester(testInfo);
            }
            else
            {
                return new RtmpLiveTester(testInfo);
            }
        }
    }
}
