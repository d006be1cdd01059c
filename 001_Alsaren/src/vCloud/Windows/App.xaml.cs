/*
 * Starts and stops the desktop client, and picks which services and windows each build gets. The
 * constructor runs first. It sets up logging, quits if the upgrade mutex exists, deletes leftover
 * files, decompresses libraries and registers autostart. OnStartup then chooses the render mode,
 * applies the single-instance lock on some builds and builds a PlatformManager. That manager is
 * handed this class's methods as callbacks for setup, splash, themes, plugin and page
 * registration, restart and screen wake. It then registers managers for the build type, hooks the
 * language and storage disk settings and loads the display plugin. A language change, a disk move
 * and RestartApp all go through DisposeAppResource and then AppRestartHelper.Restart.
 */
#region 

using NT;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Management.Automation;
using System.Reflection;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using vCloud.Windows.CartSystem;
using vCloud.Windows.Common;
using vCloud.Windows.CartSystem.Network;
using vCloud.Windows.CartSystem.Network.ManagedNetwork;
using vCloud.Windows.CartSystem.Printer;
using vCloud.Windows.Displayers.CarotidDisplayer.LicenseRegist;
using vCloud.Windows.Displayers.CarotidDisplayer.Manager;
using vCloud.Windows.Displayers.CarotidDisplayer.Utilities;
using vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels;
using vCloud.Windows.Helpers;
using vCloud.Windows.Utilities;
using vCloud.Windows.Views;
using vCloud.Windows.Views.CartSystem;
using vCloud.Windows.Views.Lorvizo;
using vCloud.Windows.Views.Lorvizo.Report;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.IUS.Common;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Parameter;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo;
using Alsaren.vCloud.Common.Client.Shared.Managers.Training;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.Display;
using Alsaren.vCloud.Common.Storage;
using vCloud.Video.Management;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Agent;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Agent.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AudioInput;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm;
using Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.WorkOrder;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.CoursesReplay;
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis;
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AIDiagnosis;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Statistics;
using Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate;
using Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.Interfaces;
using System.Security.Cryptography;
using Alsaren.vCloud.Common.Client.Shared.Plugins.FrontPage;
using Alsaren.vCloud.Common.Client.Shared.Plugins.FrontPage.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.Plugins;
using Alsaren.vCloud.Common.Client.Shared.Plugins.BastCase;
using Alsaren.vCloud.Common.Client.Shared.Plugins.CRM;
using DisplayPlugin;
using DisplayPlugin.Managers.DisplayPlugin;
using DisplayPlugin.Common.Interfaces;
using DisplayPlugin.Managers.Interfaces;

#endregion

namespace vCloud.Windows
{
    public partial class App : Application
    {
        /// <summary>
        /// Used only by the constructor, which hands it to AutoStartupHelper.RegisterKey on every
        /// start.
        /// </summary>
        private const string AppKey = "Flyinsono";
        /// <summary>
        /// Holds two different locks over time. The constructor and OnStartup first use it to test
        /// whether the upgrade mutex exists, then release and close it at once. On carotid builds,
        /// and on installs with the PersonalFenritorDependencies folder, OnStartup then replaces it
        /// with the single-instance lock, which is kept for the life of the process.
        /// </summary>
        private Mutex mutex;
        /// <summary>
        /// Built and registered with Logger in the constructor, before the first log line is
        /// written. DisposeAppResource disposes it last, after the managers and the plugin
        /// container.
        /// </summary>
        private readonly DefaultLogEngine _logEngine;
        /// <summary>
        /// Assigned once in OnStartup, when the PlatformManager constructor returns.
        /// InitSetSmartPlayerLogPath, CreateDisplayPluginSetting, OnStorageDiskChanged,
        /// DisposeAppResource, RegisterPluginCreators and CreateAlsarenDisplayWindow all read it.
        /// It is null until that assignment, so any of them that reads it earlier finds null.
        /// </summary>
        private IPlatformManager _platformManager;
        private ILoginManager _loginManager;
        /// <summary>
        /// The "Language" parameter. OnStartup reads its value to pick the UI thread's culture and
        /// subscribes OnLanguageChanged to its ValueChanged event. DisposeAppResource removes that
        /// handler.
        /// </summary>
        private EnumStringParameter _languageParameter;
        /// <summary>
        /// The "StorageDisks" parameter. A change to it runs OnStorageDiskChanged, which moves the
        /// account's data folder and restarts the app. DisposeAppResource unsubscribes the handler.
        /// </summary>
        private EnumStorageDiskParametrer _storageDiskParameter;
        /// <summary>
        /// Wraps the dispatcher of the thread that ran OnStartup. OnStorageDiskChanged uses it to
        /// run the data move as a modal action.
        /// </summary>
        private IMainDispatcher _mainDispatcher;
        /// <summary>
        /// Made before the PlatformManager so it can be passed in. Its Init runs only after the
        /// device manager has been registered.
        /// </summary>
        private LivePlayerManager _livePlayManager;
        /// <summary>
        /// Holds what DatFileDecompression.Decompress returned for the running assembly version
        /// during construction.
        /// </summary>
        private bool _isVcLibDecompress;
        /// <summary>
        /// Holds lowercase card names. DetectTheGraphicsCard lowercases each reported name and uses
        /// List.Contains, which compares whole strings. A card therefore matches only when its full
        /// reported name equals an entry, ignoring case. A name with extra words before or after
        /// does not match.
        /// </summary>
        private List<string> _graphicCardBlackList;

        #region Override

        /// <summary>
        /// Order matters throughout. The render mode is set before the PlatformManager can show any
        /// window. The PlatformManager and AppManager.Initialize come before any GetManager call.
        /// Display plugins load after the managers they read. The thread cultures are set just
        /// before base.OnStartup, which raises the Startup event.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            Logger.WriteLineInfo("Start Up");
            // A restart (AppRestartHelper) starts this process before the old one has ended: give it
            // a second to exit and let go of its mutex.
            Thread.Sleep(1000);
            Logger.WriteLineInfo("AppDomainBaseDir:" + AppDomain.CurrentDomain.BaseDirectory);
            Logger.WriteLineInfo("EnvironmentCurrentDir:" + Environment.CurrentDirectory);

            // Detect the graphics card and decide whether to use hardware acceleration
            var blackCard = "Intel(R) Iris(R) Xe Graphics";
            // Filled before DetectTheGraphicsCard runs, since that method reads the list.
            _graphicCardBlackList = new List<string> { blackCard.ToLower() };
            // Runs before the PlatformManager is built, and the splash and main windows come from
            // the callbacks given to it. A blacklisted card therefore switches the whole process
            // to software rendering before those windows exist.
            DetectTheGraphicsCard();

            // With initiallyOwned true, aIsNew is false only when some other process already
            // created a mutex with this name, meaning the upgrader is running. The client then
            // exits. When aIsNew is true, the mutex is released and closed at once. The check only
            // tests whether the mutex exists and never holds it. It repeats the constructor's
            // check after the one-second wait above.
            mutex = new Mutex(true, "vCloud.Windows.Upgrade", out var aIsNew);
            if (!aIsNew)
            {
                Logger.WriteLineInfo("VCloud client exiting since upgrade process is on.");
                Environment.Exit(0);
            }
            else
            {
                mutex.ReleaseMutex();
                mutex.Close();
            }
            var cpuName = ComputerHelper.Instance().GetCPUName();
            Logger.WriteLineInfo("CPUName:" + cpuName);

            // Having this folder puts the install under the same single-instance rule as a carotid
            // build.
            var isExistTreamanStatic = Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PersonalFenritorDependencies"));
            if(OemHelper.IsCarotid || isExistTreamanStatic)
            {
                // This lock is kept in the field and is never released, so it stays held for the
                // life of the process. A second instance of a carotid build, or of an install that
                // has the PersonalFenritorDependencies folder, fails WaitOne(0) and exits at
                // once. Other builds never take this lock, so several of them can run side by
                // side.
                mutex = new Mutex(true, "vCloud.Windows.exe");
                // Mutex ownership is re-entrant for its owning thread. If the constructor call
                // above gave this process ownership, WaitOne(0) succeeds again at once. If another
                // process holds the mutex, a timeout of zero returns false without waiting, and
                // the process exits.
                if (mutex.WaitOne(0, false))
                {
                    // base.OnStartup runs once, at the end of this method.
                }
                else
                {
                    Environment.Exit(0);
                }
            }

            Logger.WriteLineInfo("vCloud.Windows App starting......");
            AppManager.Instance.Start();
            // Runs after the constructor's ClearUp, which deletes a CefSharp folder under the base
            // directory on every start.
            DatFileDecompression.DecompressCefSharpIfFileMissing();
            // Built here on the thread that runs OnStartup, so it wraps the application's UI
            // dispatcher.
            _mainDispatcher = new MainDispatcher(Current.Dispatcher);
            _livePlayManager = new LivePlayerManager();
            // The callbacks passed here, such as InitializeCommon, ShowSplashWindow,
            // LoadThemesResources, RegisterPluginCreators, RegistPageCreators, RestartApp and
            // KeepScreenWake, are called from inside the PlatformManager. The client configuration
            // read further down is registered only by InitializeCommon. That callback must
            // therefore have run before that read. GetDataFolderPath gives the root of the install
            // drive.
            _platformManager = new PlatformManager(InitializeCommon, ShowSplashWindow, LoadThemesResources, GetDataFolderPath(), RegisterPluginCreators, RegistPageCreators, _mainDispatcher, new DbHelper(), new ImageHelper(), new QrCodeImageCreator(), new PushHelper(), new Utilities.MediaPlayer(), _livePlayManager, RestartApp, new Alsaren.vCloud.ReportGenerator.ReportPreviewImagesGenerater(), KeepScreenWake);
            // Needs _platformManager.VCloudFolder, so it must follow the PlatformManager's
            // construction.
            InitSetSmartPlayerLogPath();
            // Sets the publisher and player client keys and starts the publisher. Nothing here
            // catches the exception it throws when the publisher fails to start, so that failure
            // leaves OnStartup without a caught error.
            RegistSmartSDK();
            AppManager.Instance.Initialize(_platformManager);

            // OEM builds replace the "AppName" translation with the OEM name before any window
            // reads it.
            if (OemHelper.IsOemVersion)
            {
                TranslateHelper.UpdateTranslation("AppName", OemHelper.OemName);
            }

            // Register ulti carotid manager instances
            AppManager.Instance.RegisterManager<ICarotidMeasureManager>(new Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.CarotidMeasureManager());
            AppManager.Instance.RegisterManager<ICarotidManager>(new Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidManager());
            AppManager.Instance.RegisterManager<IMeasureImageManager>(new MeasureImageManager());
            AppManager.Instance.RegisterManager<IParse3DModelManager>(new Parse3DModelManager());
            AppManager.Instance.RegisterManager<ICarotidModelAdjustManager>(new CarotidModelAdjustManager());
            AppManager.Instance.RegisterManager<IvCarotidLicenseRegistManager>(new vCarotidLicenseRegistManager());

            var clientConfigurationManager = AppManager.Instance.GetManager<IClientConfigurationManager>();
            var systemManager = AppManager.Instance.GetManager<ISystemManager>();
            // The main window asks for these as it is made.
            AppManager.Instance.RegisterManager<IClientServerConfigManager>(new ClientServerConfigManager(systemManager));
            AppManager.Instance.RegisterManager<IChatLiveManager>(new ChatLiveManager());
            AppManager.Instance.RegisterManager<IRemoteDiagnosisManager>(new RemoteDiagnosisManager());
            // The meeting manager is built from the chat live and remote diagnosis managers. Those
            // two must be registered above it, or GetManager would not find them.
            AppManager.Instance.RegisterManager<IMeetingLiveManager>(new MeetingLiveManager(AppManager.Instance.GetManager<IChatLiveManager>(), AppManager.Instance.GetManager<IRemoteDiagnosisManager>()));
            if (clientConfigurationManager.IsAllInOneVersion)
            {
                // The cast needs the concrete ClientConfigurationManager, which is the type
                // RegisterClientConfiguration registers. Any other implementation registered for
                // that interface would make this cast throw InvalidCastException.
                AppManager.Instance.RegisterManager<ILocalServerManager>(new LocalServerManager((ClientConfigurationManager)clientConfigurationManager, AppManager.Instance.GetManager<IvCloudClientManager>(), AppDomain.CurrentDomain.BaseDirectory));
            }
            if (clientConfigurationManager.IsCartSystemVersion)
            {
                AppManager.Instance.RegisterManager<INetworkManager>(new NetworkManagerImpl());

                // SoftRouteConnectManager is chosen only when both hold: the folder exists and the
                // VersionNo environment variable is set and not empty. If either check fails, the
                // cart build gets the plain InternetConnectManager.
                var isSoftRouteExist = Directory.Exists(@"C:\\SoftRouteVM");
                var versionNoString = Environment.GetEnvironmentVariable("VersionNo");
                if (isSoftRouteExist && !string.IsNullOrEmpty(versionNoString))
                {
                    Logger.WriteLineInfo("Syetem has softroute!");
                    AppManager.Instance.RegisterManager<IInternetConnectManager>(new SoftRouteConnectManager());
                }
                else
                {
                    Logger.WriteLineInfo("Syetem not has softroute!");
                    AppManager.Instance.RegisterManager<IInternetConnectManager>(new InternetConnectManager());
                }
                AppManager.Instance.RegisterManager<IVBoxControlManager>(new VBoxControlManager());
                AppManager.Instance.RegisterManager<ICartSystemPrinterManager>(new CartSystemPrinterManager());
                AppManager.Instance.RegisterManager<IRealTimeVideoManager>(new RealTimeVideoManager());
                // Only cart builds check the screen resolution here.
                Displayers.CarotidDisplayer.Utilities.User32RelatedHelper.ScreenResolutionRelated.Validate1080PResolutin();
            }
            AppManager.Instance.RegisterManager<ICreateNewExamManager>(new CreateNewExamManager());
            AppManager.Instance.RegisterManager<ISmallClassTrainingManager>(new SmallClassTrainingManager());

            // The teaching course windows ask for it; PlatformManager makes it.
            AppManager.Instance.RegisterManager<IDeviceManager>(_platformManager.DeviceManager);
            // If the platform manager has no device manager, the null is still registered above
            // and this update is skipped.
            _platformManager.DeviceManager?.UpdateLiveTalkingDevices();
            // Runs after the device manager has been registered, so the live player can find it
            // from here on.
            _livePlayManager.Init();

            _loginManager = AppManager.Instance.GetManager<ILoginManager>();
            // Both parameters come from the same system manager that RegisterAllDisplayPlugin and
            // the handlers use later. Their ValueChanged handlers each end in a restart.
            _languageParameter = systemManager.GetParameter<EnumStringParameter>("Language");
            _languageParameter.ValueChanged += OnLanguageChanged;
            _storageDiskParameter = systemManager.GetParameter<EnumStorageDiskParametrer>("StorageDisks");
            _storageDiskParameter.ValueChanged += OnStorageDiskChanged;

            TrayIconManager.Initialize();

            // Runs after every registration above, because it reads the display channel, local
            // data, system, account and platform managers from AppManager.
            RegisterAllDisplayPlugin();
            
            // Threads created later get the invariant culture for both values. Only the current UI
            // thread follows the Language setting. With "Chinese", CurrentCulture and
            // CurrentUICulture are both zh-CN. With any other value, such as "English",
            // CurrentCulture is invariant and CurrentUICulture is en-US.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentCulture = _languageParameter.Value == "Chinese" ? new System.Globalization.CultureInfo("zh-CN") : System.Globalization.CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = _languageParameter.Value == "Chinese" ? new System.Globalization.CultureInfo("zh-CN") : new System.Globalization.CultureInfo("en-US");
            // Gives the remote diagnosis manager CheckScreenNumber, so it can ask how many
            // monitors are attached.
            InitalizeRemoteDiagnosisManager();
            // Application.OnStartup raises the Startup event. Handlers of that event therefore run
            // only after all of the setup above.
            base.OnStartup(e);
            Logger.WriteLineInfo("Start Up finish");
        }

        // Detect the graphics card and decide whether to use hardware acceleration
        private void DetectTheGraphicsCard()
        {
            try
            {
                var searcher = new ManagementObjectSearcher("select * from Win32_VideoController");
                var graphicCards = searcher?.Get();
                if (graphicCards != null)
                {
                    foreach (var card in graphicCards)
                    {
                        // A card with no Name gives null. The list holds no null, so such a card
                        // never matches, and the log line shows an empty name.
                        var name = card["Name"]?.ToString()?.ToLower();
                        if (_graphicCardBlackList.Contains(name))
                        {
                            // Revert to no HW acceleration
                            RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
                            Logger.WriteLineInfo("Disable the hardware acceleration,since there is a graphic card in black list");
                        }
                        Logger.WriteLineInfo("Graphic card name is " + name);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Exception happened while get graphic cards {ex}");
            }
        }

        /// <summary>
        /// The null-conditional call skips the setup when no remote diagnosis manager is
        /// registered. Anything it throws is logged rather than ending startup.
        /// </summary>
        private void InitalizeRemoteDiagnosisManager()
        {
            try
            {
                AppManager.Instance.GetManager<IRemoteDiagnosisManager>()?.SetCheckScreenNumberFunction(CheckScreenNumber);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"InitalizeRemoteDiagnosisManager error:{ex}");
            }
        }

        private void StartLiveNotification(int terminalwidth, int termnalheight)
        {
        }

        private void StopLiveNotification()
        {
        }

        /// <summary>
        /// Counts monitors through WinForms Screen.AllScreens. The remote diagnosis manager calls
        /// it through the function it was given at startup.
        /// </summary>
        private int CheckScreenNumber()
        {
            return System.Windows.Forms.Screen.AllScreens.Count();
        }

        /// <summary>
        /// Called from the constructor before DatFileDecompression.Decompress. It deletes a fixed
        /// set of folders and DLL files under the base directory. It swaps a staged upgrader into
        /// place and removes the force-upgrade executable. Every step sits in one try block. The
        /// first delete, kill or move that throws skips all the steps after it. The error is logged
        /// at info level, and construction goes on.
        /// </summary>
        private void ClearUp()
        {
            try
            {
                var appRootFolder = AppDomain.CurrentDomain.BaseDirectory;
                Logger.WriteLineInfo($"ClearUp root floder {appRootFolder}");
                var carotid3DWeb = Path.Combine(appRootFolder, "Carotid3DWeb");
                if (Directory.Exists(carotid3DWeb))
                {
                    // Recursive delete, so the folder and everything inside it go. A missing
                    // folder is skipped by the Exists check.
                    Directory.Delete(carotid3DWeb, true);
                    Logger.WriteLineInfo("ClearUp Carotid3DWeb over");
                }
                var alsarenDisplay = Path.Combine(appRootFolder, "AlsarenDisplay");
                if (Directory.Exists(alsarenDisplay))
                {
                    Directory.Delete(alsarenDisplay, true);
                    Logger.WriteLineInfo("ClearUp AlsarenDisplay over");
                }
                var webMediaPlayer = Path.Combine(appRootFolder, "WebMediaPalyer");
                if (Directory.Exists(webMediaPlayer))
                {
                    Directory.Delete(webMediaPlayer, true);
                    Logger.WriteLineInfo("ClearUp WebMediaPalyer over");
                }
                var displayPlugin = Path.Combine(appRootFolder, "DisplayPlugin");
                if (Directory.Exists(displayPlugin))
                {
                    Directory.Delete(displayPlugin, true);
                    Logger.WriteLineInfo("ClearUp DisplayPlugin over");
                }
                var cefSharp = Path.Combine(appRootFolder, "CefSharp");
                if (Directory.Exists(cefSharp))
                {
                    Directory.Delete(cefSharp, true);
                    Logger.WriteLineInfo("ClearUp CefSharp over");
                }
                var emgu = Path.Combine(appRootFolder, "Emgu");
                if (Directory.Exists(emgu))
                {
                    Directory.Delete(emgu, true);
                    Logger.WriteLineInfo("ClearUp Emgu over");
                }
                var libvlc = Path.Combine(appRootFolder, "libvlc");
                if (Directory.Exists(libvlc))
                {
                    Directory.Delete(libvlc, true);
                    Logger.WriteLineInfo("ClearUp libvlc over");
                }
                var commonsCLibFolder = Path.Combine(appRootFolder, "Commons", "CLib");
                if (Directory.Exists(Path.Combine(commonsCLibFolder)))
                {
                    Directory.Delete(commonsCLibFolder, true);
                    Logger.WriteLineInfo("ClearUp clib over");
                }
                var commonsX64Folder = Path.Combine(appRootFolder, "Commons", "x64");
                if (Directory.Exists(Path.Combine(commonsX64Folder)))
                {
                    Directory.Delete(commonsX64Folder, true);
                    Logger.WriteLineInfo("ClearUp x64 over");
                }
                var commonX86Folder = Path.Combine(appRootFolder, "Commons", "x86");
                if (Directory.Exists(Path.Combine(commonX86Folder)))
                {
                    Directory.Delete(commonX86Folder, true);
                    Logger.WriteLineInfo("ClearUp x86 over");
                }
                var x86Folder = Path.Combine(appRootFolder, "x86");
                if (Directory.Exists(x86Folder))
                {
                    // Only these three named DLLs are removed. The x86 folder itself and its other
                    // files stay.
                    var rtcMediaEngineDllX86 = Path.Combine(x86Folder, "UCloudRtcMediaEngine.dll");
                    var rtcNetEngineDllX86 = Path.Combine(x86Folder, "UCloudRtcNetEngine.dll");
                    var rtcNativeDllX86 = Path.Combine(x86Folder, "UrtcNativeX86.dll");
                    if(File.Exists(rtcMediaEngineDllX86))
                    {
                        File.Delete(rtcMediaEngineDllX86);
                    }
                    if(File.Exists(rtcNetEngineDllX86))
                    {
                        File.Delete(rtcNetEngineDllX86);
                    }
                    if (File.Exists(rtcNativeDllX86))
                    {
                        File.Delete(rtcNativeDllX86);
                    }
                }
                var x64Folder = Path.Combine(appRootFolder, "x64");
                if (Directory.Exists(x64Folder))
                {
                    var rtcMediaEngineDllX64 = Path.Combine(x64Folder, "UCloudRtcMediaEngine.dll");
                    var rtcNetEngineDllX64 = Path.Combine(x64Folder, "UCloudRtcNetEngine.dll");
                    var rtcNativeDllX64 = Path.Combine(x64Folder, "UrtcNativeX64.dll");
                    if (File.Exists(rtcMediaEngineDllX64))
                    {
                        File.Delete(rtcMediaEngineDllX64);
                    }
                    if (File.Exists(rtcNetEngineDllX64))
                    {
                        File.Delete(rtcNetEngineDllX64);
                    }
                    if (File.Exists(rtcNativeDllX64))
                    {
                        File.Delete(rtcNativeDllX64);
                    }
                }
                // Only DisplayPlugin.dll is removed here. DicomDisplayPlugin.dll, which
                // RegisterAllDisplayPlugin loads from this same folder, stays.
                var rtcDisplayFolder = Path.Combine(appRootFolder, "Displayers", "DisplayPlugin");
                if (Directory.Exists(rtcDisplayFolder))
                {
                    var oldWindowsDisplayFile= Path.Combine(rtcDisplayFolder, "DisplayPlugin.dll");
                    if (File.Exists(Path.Combine(rtcDisplayFolder, "DisplayPlugin.dll")))
                    {
                        File.Delete(oldWindowsDisplayFile);
                    }
                }
                // Staged upgrader swap. If vCloud.Windows.NewUpgrade.exe exists, every running
                // vCloud.Windows.Upgrade process is killed, the old exe is deleted and the new one
                // is renamed to vCloud.Windows.Upgrade.exe. If no old exe exists, the new one is
                // just renamed. File.Move throws when the target exists, which is why the old file
                // goes first.
                var upgradeNewFile = Path.Combine(appRootFolder, "vCloud.Windows.NewUpgrade.exe");
                var upgradeOldFile = Path.Combine(appRootFolder, "vCloud.Windows.Upgrade.exe");
                if (File.Exists(upgradeNewFile))
                {
                    if (File.Exists(upgradeOldFile))
                    {
                        foreach (var process in Process.GetProcessesByName("vCloud.Windows.Upgrade"))
                        {
                            process.Kill();
                        }
                        // Process.Kill does not wait for the process to exit. The 100 ms pause
                        // gives it time to let go of the file. If the file is still locked,
                        // File.Delete throws, and the rest of ClearUp is skipped.
                        Thread.Sleep(100);
                        File.Delete(upgradeOldFile);
                    }
                    File.Move(upgradeNewFile, upgradeOldFile);
                }
                // The .config file is swapped on its own terms. It moves whenever a new config
                // exists, even if no new exe was staged.
                if (File.Exists(upgradeNewFile + ".config"))
                {
                    if (File.Exists(upgradeOldFile + ".config"))
                    {
                        File.Delete(upgradeOldFile + ".config");
                    }
                    File.Move(upgradeNewFile + ".config", upgradeOldFile + ".config");
                }
                // The force-upgrade executable is never kept. On every start its processes are
                // killed and the file is deleted.
                var forceUpgradeOldFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vCloud.Windows.ForceUpgrade.exe");
                if (File.Exists(forceUpgradeOldFile))
                {               
                    foreach (var process in Process.GetProcessesByName("vCloud.Windows.ForceUpgrade"))
                    {
                        process.Kill();
                    }
                    Thread.Sleep(100);
                    File.Delete(forceUpgradeOldFile);                    
                }
                // These library file names are deleted from both the x64 and x86 folders. The
                // paths are built even when a folder is missing, and File.Exists then returns
                // false, so nothing happens.
                List<string> vcLibFiles = new List<string>
                {
                    "avcodec-56.dll",
                    "avdevice-56.dll",
                    "avfilter-5.dll",
                    "avformat-56.dll",
                    "avutil-54.dll",
                    "postproc-53.dll",
                    "swresample-1.dll",
                    "swscale-3.dll"
                };
                foreach (var vCLibFile in vcLibFiles)
                {
                    var vcLibX64File= Path.Combine(x64Folder, vCLibFile);
                    var vcLibX86File = Path.Combine(x86Folder, vCLibFile);
                    if (File.Exists(vcLibX64File)) 
                    {
                        File.Delete(vcLibX64File);
                    }
                    if (File.Exists(vcLibX86File))
                    {
                        File.Delete(vcLibX86File);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineInfo($"ClearUp error {ex}");
            }
        }

        /// <summary>
        /// Passed to the PlatformManager. True stops the system from sleeping and returns at once.
        /// False gives sleep control back through SystemSleepHelper.
        /// </summary>
        private void KeepScreenWake(bool wakeState)
        {
            if(wakeState)
            {
                SystemSleepHelper.PreventSleep();
                return;
            }
            SystemSleepHelper.ResotreSleep();
        }

        /// <summary>
        /// Reads the account id before the modal action runs. Inside the "MovingLocalData" modal,
        /// it saves the user setting and disposes the DbHelper. It then moves the account folder to
        /// "Alsaren.VCloud" on the chosen disk. It saves the common setting only when the move
        /// reports success. If there is no entry for this account, or the entry has no disk,
        /// nothing moves. App resources are disposed and the app restarts either way.
        /// </summary>
        private void OnStorageDiskChanged(object sender, EventArgs eventArgs)
        {
            var systemManager = AppManager.Instance.GetManager<ISystemManager>();
            var accountId = AppManager.Instance.GetManager<ILocalDataManager>().AccountId;
            _mainDispatcher.DoModalAction(() =>
            {
                var storageDiskParameter = systemManager.GetParameter<EnumStorageDiskParametrer>("StorageDisks");
                if (storageDiskParameter != null)
                {
                    // Each account can have its own entry, and only the first entry matching the
                    // current account id is used.
                    var diskInfo = storageDiskParameter.StorageDiskInfos.FirstOrDefault(x => x.AccountId == accountId);
                    systemManager.SaveUserSetting();
                    _platformManager.DbHelper.Dispose();
                    if (diskInfo?.Disk != null)
                    {
                        // For example, a chosen disk of "D:\\" gives "D:\\Alsaren.VCloud".
                        var newDataFolderPath = Path.Combine(diskInfo.Disk, "Alsaren.VCloud");
                        var success = DirectoryHelper.MoveDirectory(_platformManager.AccountIdFolder, newDataFolderPath);
                        if (success)
                        {
                            systemManager.SaveUserCommonSetting();
                        }
                    }
                }
                // DisposeAppResource runs through the dispatcher's Invoke, after the move is
                // finished.
                _mainDispatcher.Invoke(DisposeAppResource);
            }, "MovingLocalData");
            // Runs once DoModalAction returns, whether or not the move succeeded.
            AppRestartHelper.Restart();
        }

        /// <summary>
        /// Saves the common setting first so the new language outlives the restart. It then waits
        /// for log-off to finish before disposing resources and restarting.
        /// </summary>
        private async void OnLanguageChanged(object sender, EventArgs eventArgs)
        {
            AppManager.Instance.GetManager<ISystemManager>().SaveUserCommonSetting();
            await AppManager.Instance.GetManager<ILoginManager>().LogOffAsync(false);
            DisposeAppResource();
            AppRestartHelper.Restart();
        }

        /// <summary>
        /// Handed to the PlatformManager as its restart callback. It takes the same
        /// dispose-then-restart path as the language and disk handlers.
        /// </summary>
        private void RestartApp()
        {
            DisposeAppResource();
            AppRestartHelper.Restart();
        }

        /// <summary>
        /// base.OnExit runs first so the Exit event still fires. Environment.Exit(0) then ends the
        /// process with code 0, whatever ExitEventArgs.ApplicationExitCode holds.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            Logger.WriteLineInfo("APP exiting starting");
            base.OnExit(e);
            Environment.Exit(0);
        }

        ~App()
        {
            // If the App object is ever finalized, this kills the current process outright.
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Runs before each restart. It stops the mic and speaker and removes the tray icon. It
        /// unhooks both parameter handlers. It then disposes all managers, then the plugin
        /// container, then the log engine. All steps share one try, so the first step that throws
        /// skips the rest, and the error is logged.
        /// </summary>
        private void DisposeAppResource()
        {
            try
            {
                _platformManager.DeviceManager.StopPlayMic(MicPlaySource.RemoteCommunication);
                SpeakerPlayHelper.Instance.StopWaveOut();
                TrayIconManager.Destroy();
                _languageParameter.ValueChanged -= OnLanguageChanged;
                _storageDiskParameter.ValueChanged -= OnStorageDiskChanged;
                AppManager.Instance.DisposeAllManagers();
                ClientPluginContainer.Dispose();
                _logEngine?.Dispose();
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"DisposeAppResource ex {ex}");
            }
        }

        /// <summary>
        /// Loads the display plugin from Displayers\DisplayPlugin\DicomDisplayPlugin.dll. If it
        /// loads, the plugin is registered under the name "DicomDisplayPlugin" and made current.
        /// Every plugin in DisplayPluginManager's list is initialized, with a channel manager, a
        /// local data manager and a logger path made for it. If the DLL is missing or fails to
        /// load, no plugin is registered or initialized, and startup goes on.
        /// </summary>
        private void RegisterAllDisplayPlugin()
        {
            try
            {
                var displayPlugin = RegisterDisplayPlugin("Displayers\\DisplayPlugin\\DicomDisplayPlugin", "DicomDisplayPlugin");
                if (null != displayPlugin)
                {
                    DisplayPluginManager.Instance.RegisterDisplayPlugin(displayPlugin.Name, displayPlugin);
                    // The setting object is made once and shared by every plugin. Only LoggerPath
                    // is set again before each Initialize call.
                    var setting = CreateDisplayPluginSetting(out var displayPluginLoggerPath);

                    foreach (IClientDisplayPlugin item in DisplayPluginManager.Instance.DisplayPlugins)
                    {
                        var displayChannelManager = AppManager.Instance.GetManager<IDisplayChannelManager>();
                        var localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();

                        // Share is pointed at the static MultiDisplayPanelViewModel.ShareImage
                        // method.
                        var channelManager = new VidProxyChannelManager(displayChannelManager)
                        {
                            Share = Displayers.AlsarenDisplayer.ViewModels.MultiDisplayPanelViewModel.ShareImage
                        };
                        // The logger folder is the shared log root plus the plugin's name, for
                        // example DisplayPluginLogs\DicomDisplayPlugin.
                        setting.LoggerPath = Path.Combine(displayPluginLoggerPath, item.Name);
                        var platformManager = AppManager.Instance.GetManager<IPlatformManager>();
                        var idManager = new VidLocalDataManager(localDataManager)
                        {
                            IsVelrilorServer = AppManager.IsVelrilorService
                        };
                        item.Initialize(setting, channelManager, new ProxyLocalExamImageManager(), idManager);
                        Logger.WriteLineInfo("Register display plugin :" + item.Name);
                    }
                    DisplayPluginManager.Instance.SetCurrentDisplayPlugin(displayPlugin.Name);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"RegisterAllDisplayPlugin: error:{ex} ");
            }
        }

        /// <summary>
        /// Puts plugin logs in DisplayPluginLogs under VCloudFolder and returns that path through
        /// the out parameter. Language is read once, when the setting is made. A language change
        /// restarts the app, so the next start builds the setting again.
        /// </summary>
        private ProxyDisplayPluginSetting CreateDisplayPluginSetting(out string displayPluginLoggerPath)
        {
            var systemManager = AppManager.Instance.GetManager<ISystemManager>();
            var accountManager = AppManager.Instance.GetManager<IAccountManager>();
            displayPluginLoggerPath = Path.Combine(_platformManager.VCloudFolder, "DisplayPluginLogs");
            var setting = new ProxyDisplayPluginSetting(systemManager, accountManager)
            {
                Language = TranslateHelper.CurrentLanguage
            };
            return setting;
        }
        
        /// <summary>
        /// Loads path plus ".dll" from the base directory and picks the first class type that
        /// implements IClientDisplayPlugin. The plugin's Name is overwritten with the given name.
        /// Any of the following logs and returns null: a missing file, no such type, a type that
        /// CreateInstance cannot build (abstract, or no public parameterless constructor), or types
        /// that fail to load.
        /// </summary>
        private IClientDisplayPlugin RegisterDisplayPlugin(string path, string name)
        {
            try
            {
                var dllPath = path + ".dll";
                if (!string.IsNullOrEmpty(dllPath))
                {
                    string absoulePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dllPath);
                    if (File.Exists(absoulePath))
                    {
                        var type = Assembly.LoadFrom(absoulePath).GetTypes().FirstOrDefault(x => x.IsClass && typeof(IClientDisplayPlugin).IsAssignableFrom(x));
                        if (type != null)
                        {
                            if (Activator.CreateInstance(type) is IClientDisplayPlugin plugin)
                            {
                                plugin.Name = name;
                                return plugin;
                            }
                        }
                    }
                    else
                    {
                        Logger.WriteLineInfo("Load register display plugin  no found file path:" + path + " ");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Load register display plugin Id:{path} ,error:{ex}");
            }
            return null;
        }
        #endregion

        #region Register

        /// <summary>
        /// Needs the client configuration manager, so InitializeCommon must have run first. Cart
        /// builds get the cart splash. Other builds get SplashWindow, passing true only for an
        /// all-in-one build whose local server has not started yet.
        /// </summary>
        private void ShowSplashWindow()
        {
            var clientConfigurationManager = AppManager.Instance.GetManager<IClientConfigurationManager>();
            if (clientConfigurationManager.IsCartSystemVersion)
            {
                Views.CartSystem.CartSystemSplashWindow.ShowSplash();
            }
            else
            {
                SplashWindow.ShowSplash(clientConfigurationManager.IsAllInOneVersion && !clientConfigurationManager.IsLocalServerStarted);
            }
        }

        /// <summary>
        /// Merges one theme dictionary per name into the application resources, in the order
        /// listed. WPF lets a later merged dictionary override an earlier one for the same key. The
        /// two common dictionaries go first and can be overridden by the ones after them.
        /// </summary>
        private void LoadThemesResources()
        {
            var systemManager = AppManager.Instance.GetManager<ISystemManager>();

            var parameter = systemManager.GetParameter<StringParameter>("Host");
            var velrilorService = systemManager.GetParameter<StringParameter>("VelrilorService");
            var commonResource = "Common";
            var commonPictureResource = "GeneralPicture";
            // This is a substring test, so any server host (the Server setting is loaded as Host and
            // Port) that contains the VelrilorService text switches to the Velrilor themes. It also sets the global flag that the display
            // plugins read later.
            if (velrilorService != null && parameter.Value.Contains(velrilorService.Value.ToString()))
            {
                AppManager.IsVelrilorService = true;
                commonResource = "CommonVelrilor";
                commonPictureResource = "GeneralPictureVelrilor";
            }
            string[] resourceArray = new[] {
                commonResource,
                commonPictureResource,
                "Window",
                "Text",
                "Button",
                "ImageButton",
                "SearchTextBox",
                "ComboBox",
                "MultiSelectComboBox",
                "CheckBox",
                "ListBox",
                "ListView",
                "DataGrid",
                "Expander",
                "TabControl",
                "Menu",
                "ScrollBar",
                "ContextMenu",
                "ProgressBar",
                "TreeView",
                "CircleProgressBar",
                "RadioButton",
                "AgentExam",
                "Login",
                "Register", "MainWindow", "Lorvizo", "MyAccount", "System", "Report", "Share", "Community",
                "WorkOrder", "Live", "Term", "Training", "ReportTemplate", "DeviceConfig", "LiveTalking", "AfterSales",
                "RemoteService", "Teaching", "DataStatistics","RemoteDiagnosis", "LectureContest", "DetectionAssistant" };
            // Takes the simple assembly name from a full name of the form "Name, Version=…,
            // Culture=…". Each entry then becomes "/Name;component/Resources/Themes/Button.xaml".
            string prefix = GetType().Assembly.FullName.Split(',').First();
            foreach (var resource in resourceArray)
            {
                var resourceDictionary = new ResourceDictionary { Source = new Uri("/" + prefix + ";component/Resources/Themes/" + resource + ".xaml", UriKind.Relative) };
                Resources.MergedDictionaries.Add(resourceDictionary);
            }
            // Runs only after every theme dictionary has been merged.
            SystemIconContainer.Initialize();
        }

        /// <summary>
        /// Shows and logs the exception. On cart builds it also asks for a restart. The finally
        /// block always ends the process with Environment.Exit(0), even when showing the message
        /// box throws. It never awaits, so it runs through synchronously.
        /// </summary>
        private async void OnCurrentDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                AppManager.Instance.GetManager<IUIManager>().ShowMessageBox("Error", $"DispatcherUnhandledException happened, detail is :{e.Exception}", MessageBoxButtonEnum.Ok);
                Logger.WriteLineError($"DispatcherUnhandledException happened, detail is :{e.Exception}");
                var clientConfigurationManager = AppManager.Instance.GetManager<IClientConfigurationManager>();
                if (clientConfigurationManager != null && clientConfigurationManager.IsCartSystemVersion)
                {
                    AppRestartHelper.Restart();
                }
            }
            finally
            {
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// This event can come from any thread. The message box is therefore shown through the
        /// MainDispatcher's Invoke, and logging and the cart restart follow. The finally block
        /// always ends the process with code 0.
        /// </summary>
        private async void OnDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                var uiManager = AppManager.Instance.GetManager<IUIManager>();
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    uiManager.ShowMessageBox("Error", $"DomainUnhandledException happened, detail is :{e.ExceptionObject}", MessageBoxButtonEnum.Ok);
                });
                Logger.WriteLineError($"DomainUnhandledException happened, detail is :{e.ExceptionObject}");
                var clientConfigurationManager = AppManager.Instance.GetManager<IClientConfigurationManager>();
                if(clientConfigurationManager != null && clientConfigurationManager.IsCartSystemVersion)
                {
                    AppRestartHelper.Restart();
                }
            }
            finally
            {
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Registered with the UI manager in RegistPageCreators, so every message box the UI
        /// manager shows is a MessageBoxWindow.
        /// </summary>
        private Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.IMessageBox CreateMessageBoxWindow(string title, string message, MessageBoxButtonEnum messageBoxButtonEnum, IPage owner, string negativeText, string positiveText)
        {
            return new MessageBoxWindow(title, message, messageBoxButtonEnum, owner, negativeText, positiveText);
        }

        /// <summary>
        /// Handed to the PlatformManager. It hooks both unhandled-exception handlers and registers
        /// the client configuration manager. Everything that reads that manager, such as the
        /// splash, page registration and OnStartup's build checks, depends on this having run.
        /// </summary>
        private void InitializeCommon()
        {
            AppDomain.CurrentDomain.UnhandledException += OnDomainUnhandledException;
            Current.DispatcherUnhandledException += OnCurrentDispatcherUnhandledException;
            AppRegistrations.RegisterClientConfiguration();
        }

        /// <summary>
        /// Returns only the drive root of the install folder. For example, a base directory of
        /// "D:\apps\client\" gives "D:\".
        /// </summary>
        private string GetDataFolderPath()
        {
            var appDomainBaseDir = AppDomain.CurrentDomain.BaseDirectory;
            var appLoction = Path.GetPathRoot(appDomainBaseDir);
            return appLoction;
        }

        /// <summary>
        /// The plugin creators, in AppRegistrations (below) with the start's platform manager.
        /// </summary>
        private void RegisterPluginCreators()
        {
            // Passes the field, so the Training factory reads LoginSource from whatever platform
            // manager this field holds when the factory runs.
            AppRegistrations.RegisterPluginCreators(_platformManager);
        }

        /// <summary>
        /// Maps each view model interface to a factory that builds its window or view when the UI
        /// manager asks for it. Cart builds get CartSystemLoginWindow as the login page and other
        /// builds get LoginWindow. Some views serve several interfaces. ShareWindow serves four
        /// share and group-member interfaces. StudentCourseLiveWindow serves student and assistant
        /// course live. ChatLiveRecipientWindow serves both chat and meeting recipients.
        /// </summary>
        private void RegistPageCreators()
        {
            var uiManager = AppManager.Instance.GetManager<IUIManager>();
            uiManager.RegisterMessageBoxCreator(CreateMessageBoxWindow);
            Logger.WriteLineInfo($"HintMessage: Creating hint message indicator in the App.xaml.cs ");
            uiManager.RegisterHintMessageIndicatorCreator(() => { return new Views.HintMessageIndicator(); });
            Logger.WriteLineInfo($"HintMessage:  hint message indicator Created in App.xaml.cs ");
            var clientConfigurationManager = AppManager.Instance.GetManager<IClientConfigurationManager>();
            if (clientConfigurationManager.IsCartSystemVersion)
            {
                uiManager.RegisterPageCreator<ILoginPageViewModel>(() => { return new CartSystemLoginWindow(); });
            }
            else
            {
                uiManager.RegisterPageCreator<ILoginPageViewModel>(() => { return new LoginWindow(); });
            }
            uiManager.RegisterPageCreator<IRegisterAccountViewModel>(() => { return new Views.RegisterAccount.RegisterAccountWindow(); });
            uiManager.RegisterPageCreator<IAlsarenDisplayPageViewModel>(CreateAlsarenDisplayWindow);
            uiManager.RegisterPageCreator<ILocalExamImagePageViewModel>(() => { return new LocalExamImageWindow(); });
            uiManager.RegisterPageCreator<ILorvizoPageViewModel>(() => { return new LorvizoView(); });
            uiManager.RegisterPageCreator<IMyPageViewModel>(() => { return new Views.Account.AccountDetailView(); });
            uiManager.RegisterPageCreator<IPrintReportPageViewModel>(() => { return new PrintReportWindow(); });
            uiManager.RegisterPageCreator<IContactProfilePageViewModel>(() => { return new Views.Community.ContactView(); });
            uiManager.RegisterPageCreator<IChatDefaultViewModel>(() => { return new Views.Community.ChatDefaultView(); });
            uiManager.RegisterPageCreator<IChatTablePageViewModel>(() => { return new Views.Community.ChatTableView(); });
            uiManager.RegisterPageCreator<IChatTableAppointmentViewModel>(() => { return new Views.Community.ChatTableWindow(); });
            uiManager.RegisterPageCreator<IChatTableUltrasoundVideoModel>(() => { return new Views.Community.Rtc.ChatLiveBigTerminalVideoWindow(); });
            uiManager.RegisterPageCreator<IWorkOrderSystemPageViewModel>(() => { return new Views.WorkOrder.WorkOrderSystemView(); });
            uiManager.RegisterPageCreator<IWorkOrderPageViewModel>(() => { return new Views.WorkOrder.WorkOrderView(); });
            uiManager.RegisterPageCreator<ISystemSettingPageViewModel>(() => { return new Views.SystemSetting.SystemSettingView(); });
            uiManager.RegisterPageCreator<ITerminalsPageViewModel>(() => { return new Views.Live.LiveView(); });
            uiManager.RegisterPageCreator<ITerminalVideoPageViewModel>(() => { return new Views.Live.PlayVideoWindow(); });
            uiManager.RegisterPageCreator<ITermsViewViewModel>(() => { return new Views.Term.DiagnosisTermView(); });
            uiManager.RegisterPageCreator<IReportTemplatePageViewModel>(() => { return new Views.ReportTemplate.ReportTemplateView(); });
            uiManager.RegisterPageCreator<IReportTemplateSaveAsPageViewModel>(() => { return new Views.ReportTemplate.ReportTemplateSaveAsWindow(); });
            uiManager.RegisterPageCreator<IDigitalSignatureNamePageViewModel>(() => { return new Views.ReportTemplate.DigitalSignatureNameWindow(); });
            uiManager.RegisterPageCreator<IAutoFinishRecordSettingViewModel>(() => { return new Views.Lorvizo.Report.AutoFinishRecordSettingWindow(); });
            uiManager.RegisterPageCreator<IShareTerminalsPageViewModel>(() => { return new Views.Live.ShareWindow(); });
            uiManager.RegisterPageCreator<IAddFriendsPageViewModel>(() => { return new Views.Community.AddFriendView(); });
            uiManager.RegisterPageCreator<INewFriendsPageViewModel>(() => { return new Views.Community.NewFriendsView(); });
            uiManager.RegisterPageCreator<IAddGroupMemberPageViewModel>(() => { return new Views.Live.ShareWindow(); });
            uiManager.RegisterPageCreator<IDownloadStatusPageViewModel>(() => { return new Views.Lorvizo.DownloadStatusWindow(); });
            uiManager.RegisterPageCreator<IGroupInfoPageViewModel>(() => { return new Views.Community.GroupInfoView(); });
            // The community's group list, picture picker and remark name pages.
            uiManager.RegisterPageCreator<IGroupListPageViewModel>(() => { return new Views.Community.GroupListWindow(); });
            uiManager.RegisterPageCreator<IGalleryPageViewModel>(() => { return new Views.Controls.GalleryWindow(); });
            uiManager.RegisterPageCreator<ISetRemarkPageViewModel>(() => { return new Views.Community.SetRemarkWindow(); });
            // The records' filter, a new terminal's organization, the account's terminals, an image's grade, a shared
            // record's reports and the report editor's image and term pickers.
            uiManager.RegisterPageCreator<IFilterPageViewModel>(() => { return new Views.Lorvizo.ExamRecordFilterWindow(); });
            uiManager.RegisterPageCreator<ISelectOrganizationPageViewModel>(() => { return new Views.Account.SelectOrganizationWindow(); });
            uiManager.RegisterPageCreator<IMyTerminalPageViewModel>(() => { return new Views.Account.MyTerminalWindow(); });
            // The grade window is always built with null as its argument.
            uiManager.RegisterPageCreator<IImageGradePageViewModel>(() => { return new Views.Lorvizo.ImageGradeWindow(null); });
            uiManager.RegisterPageCreator<IReportsPageViewModel>(() => { return new Views.Lorvizo.ReportsWindow(); });
            uiManager.RegisterPageCreator<ISelectReportImagesPageViewModel>(() => { return new Views.Lorvizo.Report.SelectReportImagesWindow(); });
            uiManager.RegisterPageCreator<ITermCarouselPageViewModel>(() => { return new Views.Lorvizo.Report.TermCarouselWindow(); });
            uiManager.RegisterPageCreator<IDeleteGroupMemberPageViewModel>(() => { return new Views.Live.ShareWindow(); });
            uiManager.RegisterPageCreator<IChooseTerminalPageViewModel>(() => { return new Views.Live.LiveTerminalsWindow(); });
            uiManager.RegisterPageCreator<IExamRecordsPageViewModel>(() => { return new Views.Lorvizo.ExamRecordsWindow(); });
            uiManager.RegisterPageCreator<IImageDisplayPageViewModel>(() => { return new Views.Community.ImageMessageWindow(); });
            uiManager.RegisterPageCreator<IShareExamRecordPageViewModel>(() => { return new Views.Community.ExamRecordWindow(); });
            uiManager.RegisterPageCreator<IShareLorvizoPageViewModel>(() => { return new Views.Lorvizo.ShareLorvizoWindow(); });
            uiManager.RegisterPageCreator<ISendImagePreviewPageViewModel>(() => { return new Views.Community.SendImagePreviewWindow(); });
            uiManager.RegisterPageCreator<IImportTemplateViewModel>(() => { return new Views.Term.ImportTemplateWindow(); });
            uiManager.RegisterPageCreator<IShareExamRecordToFriendsPageViewModel>(() => { return new Views.Live.ShareWindow(); });
            uiManager.RegisterPageCreator<ISendMessagePageViewModel>(() => { return new Views.Lorvizo.SendMessageWindow(); });
            uiManager.RegisterPageCreator<IAlterAvatarPageViewModel>(() => { return new Views.Account.ChangeAvatarWindow(); });
            uiManager.RegisterPageCreator<IAlterPasswordPageViewModel>(() => { return new Views.Account.ChangePasswordWindow(); });
            uiManager.RegisterPageCreator<IAddNewTerminalViewModel>(() => { return new Views.Account.TerminalInfoWindow(); });
            uiManager.RegisterPageCreator<IAlterTerminalImageViewModel>(() => { return new Views.Account.TerminalCoverImageWindow(); });
            uiManager.RegisterPageCreator<IPreviewTerminalCoverPageViewModel>(() => { return new Views.Account.PreviewTerminalCoverWindow(); });
            uiManager.RegisterPageCreator<ITerminalInfoPageViewModel>(() => { return new Views.Account.ChangeTerminalInfoWindow(); });
            uiManager.RegisterPageCreator<ITrainingPageViewModel>(() => { return new Views.Training.TrainingView(); });
            uiManager.RegisterPageCreator<IEditCoursePageViewModel>(() => { return new Views.Training.EditCourseWindow(); });
            uiManager.RegisterPageCreator<IVideoPlayerPageViewModel>(() => { return new Views.Training.CoursePlayback.CoursePlaybackWindow(); });
            uiManager.RegisterPageCreator<IApplyFriendPageViewModel>(() => { return new Views.Community.ApplyFriendView(); });
            uiManager.RegisterPageCreator<ITeacherCourseLivePageViewModel>(() => { return new Views.Training.TeacherCourseLiveWindow(); });
            uiManager.RegisterPageCreator<IGuestCourseLivePageViewModel>(() => { return new Views.Training.GuestCourseLiveWindow(); });
            uiManager.RegisterPageCreator<IHeadImagePreviewViewModel>(() => { return new Views.Community.HeadImagePreviewWindow(); });
            uiManager.RegisterPageCreator<IReportsListViewModel>(() => { return new Views.Community.ReportsListWindow(); });
            uiManager.RegisterPageCreator<ITermItemEditorWindowViewModel>(() => { return new Views.Term.TermItemEditorWindow(); });
            uiManager.RegisterPageCreator<IStudentCourseLivePageViewModel>(() => { return new Views.Training.StudentCourseLiveWindow(); });
            uiManager.RegisterPageCreator<ITeachingPDFPreviewViewModel>(() => { return new Views.Teaching.TeachingPDFViewerView(); });
            uiManager.RegisterPageCreator<IAssistantCourseLivePageViewModel>(() => { return new Views.Training.StudentCourseLiveWindow(); });
            uiManager.RegisterPageCreator<IReportQrCodePageViewModel>(() => { return new Views.Lorvizo.Report.ReportQrCodeWindow(); });
            uiManager.RegisterPageCreator<ICourseDetailPageViewModel>(() => { return new Views.Training.CourseDetailWindow(); });
            uiManager.RegisterPageCreator<IServerSettingPageViewModel>(() => { return new Views.ServerSetting.ServerSettingWindow(); });
            uiManager.RegisterPageCreator<IVideoDetailPageViewModel>(() => { return new Views.Training.VideoDetailWindow(); });
            uiManager.RegisterPageCreator<IRecordCoursePageViewModel>(() => { return new Views.Training.CourseRecordWindow(); });
            uiManager.RegisterPageCreator<ILiveTalkingSenderPageViewModel>(() => { return new Views.Community.LiveTalkingSenderWindow(); });
            uiManager.RegisterPageCreator<ILiveTalkingReceieverPageViewModel>(() => { return new Views.Community.LiveTalkingReceieverWindow(); });
            uiManager.RegisterPageCreator<IRecoverPasswordPageViewModel>(() => { return new Views.RecoverPassword.RecoverPasswordWindow(); });
            uiManager.RegisterPageCreator<IAddOrganizationPageViewModel>(() => { return new Views.Account.AddOrganizationWindow(); });
            uiManager.RegisterPageCreator<ISecretQuestionPageViewModel>(() => { return new Views.Account.SecretQuestionWindow(); });
            uiManager.RegisterPageCreator<IRecoverPasswordByQuestionPageViewModel>(() => { return new Views.Account.RecoverPasswordByQuestionWindow(); });
            uiManager.RegisterPageCreator<ICourseAssistantsViewModel>(() => { return new Views.Training.CourseAssistantsWindow(); });
            uiManager.RegisterPageCreator<IAddAssistantViewModel>(() => { return new Views.Community.AddAssistantWindow(); });
            uiManager.RegisterPageCreator<ICourseGuestsViewModel>(() => { return new Views.Training.CourseGuestsWindow(); });
            uiManager.RegisterPageCreator<IAddGuestViewModel>(() => { return new Views.Training.AddGuestWindow(); });
            uiManager.RegisterPageCreator<IPromoteCoursePageViewModel>(() => { return new Views.Training.PromoteCourseWindow(); });
            uiManager.RegisterPageCreator<IPatchManagementPageViewModel>(() => { return new Views.AfterSales.PatchManagementWindow(); });
            uiManager.RegisterPageCreator<IEditPatchPageViewModel>(() => { return new Views.AfterSales.EditPatchWindow(); });
            uiManager.RegisterPageCreator<IUploadPatchPageViewModel>(() => { return new Views.AfterSales.UploadPatchWindow(); });
            uiManager.RegisterPageCreator<ISelectPatchPageViewModel>(() => { return new Views.AfterSales.SelectPatchWindow(); });
            uiManager.RegisterPageCreator<ISelectSonopostPatchPageViewModel>(() => { return new Views.AfterSales.SelectSonopostPatchWindow(); });
            uiManager.RegisterPageCreator<IAfterSalesPageViewModel>(() => { return new Views.AfterSales.AfterSalesTerminalsView(); });
            uiManager.RegisterPageCreator<ISelectDateRangePageViewModel>(() => { return new Views.AfterSales.SelectDateRangeWindow(); });
            uiManager.RegisterPageCreator<IRemoteServiceLiveViewModel>(() => { return new Views.AfterSales.RemoteServiceLiveWindow(); });
            uiManager.RegisterPageCreator<ITerminalSettingPageViewModel>(() => { return new Views.Account.TerminalSettingWindow(); });
            uiManager.RegisterPageCreator<IAddVersionPageViewModel>(() => { return new Views.AfterSales.AddVersionWindow(); });
            uiManager.RegisterPageCreator<IEditRemarkPageViewModel>(() => { return new Views.AfterSales.EditRemarkWindow(); });
            uiManager.RegisterPageCreator<IAgentManagementViewModel>(() => { return new Views.Agent.AgentManagementView(); });
            uiManager.RegisterPageCreator<INewReportEditorPageViewModel>(() => { return new Views.Lorvizo.Report.NewReportEditorWindow(); });
            uiManager.RegisterPageCreator<INewPreviewReportPageViewModel>(() => { return new Views.Lorvizo.Report.NewPreviewReportWindow(); });
            uiManager.RegisterPageCreator<IReportEditorPageViewModel>(() => { return new Views.Lorvizo.Report.ReportEditorWindow(); });
            uiManager.RegisterPageCreator<IPreviewReportPageViewModel>(() => { return new Views.Lorvizo.Report.PreviewReportWindow(); });
            uiManager.RegisterPageCreator<ICarotidDisplayPageViewModel>(() => { return new Views.Display.CarotidDisplay.CarotidDisplayWindow(); });
            uiManager.RegisterPageCreator<IUserManagementViewModel>(() => { return new Views.BasicData.UserManagement(); });
            uiManager.RegisterPageCreator<IDeviceManagementViewModel>(() => { return new Views.BasicData.DeviceManagement(); });
            uiManager.RegisterPageCreator<IUserDetailDialogViewModel>(() => { return new Views.BasicData.UserDetailDialogView(); });
            uiManager.RegisterPageCreator<IAssignDependenciesDialogViewModel>(() => { return new Views.BasicData.AssignDependenciesDialogView(); });
            uiManager.RegisterPageCreator<IAddDeviceDialogViewModel>(() => { return new Views.BasicData.AddDeviceDialogView(); });
            uiManager.RegisterPageCreator<ITeachingPageViewModel>(() => { return new Views.Teaching.TeachingView(); });
            uiManager.RegisterPageCreator<IAddExamPaperViewModel>(() => { return new Views.Teaching.AddExamPaperView(); });
            uiManager.RegisterPageCreator<IDistributeExamViewModel>(() => { return new Views.Teaching.DistributeExamView(); });
            uiManager.RegisterPageCreator<IImageProcessViewModel>(() => { return new Views.Teaching.ImageProcessView(); });
            uiManager.RegisterPageCreator<ITeachingEditViewModel>(() => { return new Views.Teaching.TeachingEditView(); });
            uiManager.RegisterPageCreator<IEditClassInfoViewModel>(() => { return new Views.Teaching.EditClassInfoView(); });
            uiManager.RegisterPageCreator<IAllocateAssistantViewModel>(() => { return new Views.Teaching.AllocateAssistantView(); });
            uiManager.RegisterPageCreator<IReviewExamDetaliViewModel>(() => { return new Views.Teaching.ReviewExamDetaliView(); });
            uiManager.RegisterPageCreator<IReviewExercisesDetaliViewModel>(() => { return new Views.Teaching.ReviewExercisesDetaliView(); });
            uiManager.RegisterPageCreator<IApplyJoinClassViewModel>(() => { return new Views.Teaching.ApplyJoinClassView(); });
            uiManager.RegisterPageCreator<IClassApplicationListViewModel>(() => { return new Views.Teaching.ClassApplicationListView(); });
            uiManager.RegisterPageCreator<ISelectExamImageViewModel>(() => { return new Views.Teaching.SelectExamImageView(); });
            uiManager.RegisterPageCreator<IAddExercisesViewModel>(() => { return new Views.Teaching.AddExercisesView(); });
            uiManager.RegisterPageCreator<IImagePreviewViewModel>(() => { return new Views.Teaching.ImagePreviewView(); });
            uiManager.RegisterPageCreator<IMutualEvaluationViewModel>(() => { return new Views.Teaching.MutualEvaluationView(); });
            uiManager.RegisterPageCreator<IMutualEvaluationCheckViewModel>(() => { return new Views.Teaching.MutualEvaluationCheckView(); });
            uiManager.RegisterPageCreator<IMutualEvaluationResultViewModel>(() => { return new Views.Teaching.MutualEvaluationResultView(); });
            uiManager.RegisterPageCreator<IMutualEvaluationReviewViewModel>(() => { return new Views.Teaching.MutualEvaluationReviewView(); });
            uiManager.RegisterPageCreator<IUsCoursePageViewModel>(() => { return new Views.Teaching.UsCourseWindow(); });
            uiManager.RegisterPageCreator<ILiveUsCoursePageViewModel>(() => { return new Views.Teaching.LiveUsCourseWindow(); });
            uiManager.RegisterPageCreator<IStudentLiveCoursePageViewModel>(() => { return new Views.Teaching.StudentLiveCourseWindow(); });
            uiManager.RegisterPageCreator<IProbeApplicationSettingPageViewModel>(() => { return new Views.AfterSales.ProbeApplicationSettingWindow(); });
            uiManager.RegisterPageCreator<IAfterSaleSystemSettingPageViewModel>(() => { return new Views.AfterSales.SystemSettingWindow(); });
            uiManager.RegisterPageCreator<IBuyCourseViewModel>(() => { return new Views.Training.BuyCourseWindow(); });
            uiManager.RegisterPageCreator<IBuyVideoViewModel>(() => { return new Views.Training.BuyVideoWindow(); });
            uiManager.RegisterPageCreator<ITrainingPaymentViewModel>(() => { return new Views.Training.TrainingPaymentWindow(); });
            uiManager.RegisterPageCreator<ITrainingServiceAgreementViewModel>(() => { return new Views.Training.TrainingServiceAgreementWindow(); });
            uiManager.RegisterPageCreator<IDataStatisticsViewModel>(() => { return new Views.DataStatistics.DataStatisticsView(); });
            uiManager.RegisterPageCreator<IChatInitiatorPageViewModel>(() => { return new Views.Community.Rtc.ChatLiveInitiatorWindow(); });
            uiManager.RegisterPageCreator<IChatRecipientPageViewModel>(() => { return new Views.Community.Rtc.ChatLiveRecipientWindow(); });
            uiManager.RegisterPageCreator<IRemoteDiagnosisPageViewModel>(() => { return new Views.RemoteDiagnosis.RemoteDiagnosisView(); });
            uiManager.RegisterPageCreator<IAddAppointmentPageViewModel>(() => { return new Views.RemoteDiagnosis.AddConsultationAppointment(); });
            uiManager.RegisterPageCreator<IAudioInputDialogViewModel>(() => { return new Views.RemoteDiagnosis.AudioInputDiaglogWindow(); });
            uiManager.RegisterPageCreator<IConsultationReportEditorPageViewModel>(() => { return new Views.Lorvizo.Report.ConsultationReportEditorWindow(); });
            uiManager.RegisterPageCreator<IConsultationPreviewReportPageViewModel>(() => { return new Views.Lorvizo.Report.ConsultationPreviewReportWindow(); }); 
            uiManager.RegisterPageCreator<IExportConsultationsViewModel>(() => { return new Views.RemoteDiagnosis.ExportConsultationsView(); });
            uiManager.RegisterPageCreator<IConsultationApplymentPageViewModel>(() => { return new Views.RemoteDiagnosis.ConsultationApplymentView(); });
            uiManager.RegisterPageCreator<ILocalDiagnosisVideoPageViewModel>(() => { return new Views.RemoteDiagnosis.LocalDiagnosisVideoWindow(); });
            uiManager.RegisterPageCreator<ILocalDiagnosisImagePageViewModel>(() => { return new Views.RemoteDiagnosis.LocalDiagnosisImageWindow(); });
            uiManager.RegisterPageCreator<IPrinterSettingPageViewModel>(() => { return new Views.AfterSales.PrinterSettingWindow(); });
            uiManager.RegisterPageCreator<IPrinterDriveManagementPageViewModel>(() => { return new Views.AfterSales.PrinterDriveManagementWindow(); });
            uiManager.RegisterPageCreator<IUploadPrinterDrivePageViewModel>(() => { return new Views.AfterSales.UploadPrinterDriveWindow(); });
            uiManager.RegisterPageCreator<IChoosePrinterDrivePageViewModel>(() => { return new Views.AfterSales.ChoosePrinterDriveWindow(); });
            uiManager.RegisterPageCreator<IMonitorRGBSettingPageViewModel>(() => { return new Views.AfterSales.MonitorRGBSettingWindow(); });
            uiManager.RegisterPageCreator<IEnlargeImageViewModel>(() => { return new Views.Lorvizo.Report.EnlargeImageWindow(); });
            uiManager.RegisterPageCreator<IFrontPageViewModel>(() => { return new Views.FrontPage.FrontPageView(); });
            uiManager.RegisterPageCreator<IAnswerContestPageViewModel>(() => { return new Views.FrontPage.AnswerContestPageWindow(); });
            uiManager.RegisterPageCreator<IExamPlayVideoViewModel>(() => { return new Views.FrontPage.ExamPlayVideoWindow(); });
            uiManager.RegisterPageCreator<ICloudDiskViewModel>(() => { return new Views.CloudDisk.ShowCloudDiskView(); });
            uiManager.RegisterPageCreator<IFixNetworkPageViewModel>(() => { return new Views.NetWorkSetting.FixNetWorkSettingWindow(); });
            uiManager.RegisterPageCreator<ILectureContestPageViewModel>(() => { return new Views.FrontPage.LectureContestPageWindow(); });
            uiManager.RegisterPageCreator<ILectureContestDetailViewModel>(() => { return new Views.FrontPage.LectureContestEntryDetailWindow(); });
            uiManager.RegisterPageCreator<ICreateNewExamPageViewModel>(() => { return new Views.Lorvizo.CreateNewExamPageView(); });
            uiManager.RegisterPageCreator<ICaseInformationViewModel>(() => { return new Views.Lorvizo.CaseInformationWindow(); });
            uiManager.RegisterPageCreator<ILogExporterViewModel>(() => { return new Views.SystemSetting.LogExportView(); });

            // These creators exist only on cart builds. On other builds, these view model
            // interfaces have no page creator registered here.
            if (clientConfigurationManager.IsCartSystemVersion)
            {
                uiManager.RegisterPageCreator<IRealTimeVideoViewModel>(() => { return new RealTimeVideoWindow(); });
                uiManager.RegisterPageCreator<INetworkSettingPageViewModel>(() => { return new Views.CartSystem.Network.NetworkSettingWindow(); });
                uiManager.RegisterPageCreator<IAutoStartUpPageViewModel>(() => { return new Views.CartSystem.Network.AutoStartUpWindow(); });
                uiManager.RegisterPageCreator<IDetectionAssistantPageViewModel>(() => { return new Views.SystemSetting.DetectionAssistantWindow(); });
                uiManager.RegisterPageCreator<ILocalAcquisitionModePromptViewModel>(() => { return new LocalAcquisitionModePromptWindow(); });
                uiManager.RegisterPageCreator<IRouterSettingPageViewModel>(() => { return new RouterSettingWindow(); });
            }
            uiManager.RegisterPageCreator<IChooseFriendsViewModel>(() => { return new Views.RemoteDiagnosis.ChooseFriendsWindow(); });
            uiManager.RegisterPageCreator<IMeetingInitiatorPageViewModel>(() => { return new Views.Community.Rtc.MeetingInitiatorWindow(); });
            uiManager.RegisterPageCreator<IMeetingRecipientPageViewModel>(() => { return new Views.Community.Rtc.ChatLiveRecipientWindow(); });
            uiManager.RegisterPageCreator<IWonderfulCaseListViewModel>(() => { return new Views.BastCase.OverseasWonderfulCaseSharingView(); });
            uiManager.RegisterPageCreator<ICrmViewModel>(() => { return new Views.Crm.CrmView(); });
            uiManager.RegisterPageCreator<ICourseParticipantsViewModel>(() => { return new Views.Training.CourseParticipantsWindow(); });
            uiManager.RegisterPageCreator<IAddMemberViewModel>(() => { return new Views.Training.AddMemberWindow(); });
            uiManager.RegisterPageCreator<IParticipantCourseLivePageViewModel>(() => { return new Views.Training.ParticipantCourseLiveWindow(); });
            uiManager.RegisterPageCreator<IExportConsultationRecordViewModel>(() => { return new Views.RemoteDiagnosis.ExportConsultationRecordWindow(); });
            uiManager.RegisterPageCreator<IExportReportPdfViewModel>(() => { return new Views.Lorvizo.ExportReportPdfWindow(); });
            uiManager.RegisterPageCreator<IReportQCScoreWindowViewModel>(() => { return new Views.Lorvizo.Report.ReportQCWindow(); });
            uiManager.RegisterPageCreator<IAddFollowUpRecordViewModel>(() => { return new Views.RemoteDiagnosis.AddFollowUpRecordWindow(); });
            uiManager.RegisterPageCreator<ICreateCaseViewModel>(() => { return new Views.Lorvizo.CreateCaseWindow(); });
            uiManager.RegisterPageCreator<ISelectVideoTypeViewModel>(() => { return new Views.Lorvizo.SelectVideoTypeWindow(); });
            uiManager.RegisterPageCreator<IConsultationEvaluationViewModel>(() => { return new Views.RemoteDiagnosis.ConsultationEvaluationWindow(); });
            uiManager.RegisterPageCreator<IAutomaticLoginVerificationViewModel>(() => { return new AutomaticLoginVerificationWindow(); });
            uiManager.RegisterPageCreator<IChatPlayVideoViewModel>(() => { return new Views.Community.ChatPlayVideoWindow(); });
            uiManager.RegisterPageCreator<IUserDocumentPageViewModel>(() => { return new Views.Controls.UserDocumentWindow(); });
        }

        /// <summary>
        /// The window is built through the MainDispatcher's Invoke, so it is made on the UI thread
        /// even when the UI manager asks from another thread. Invoke waits for the window to be
        /// built, so page is set before it is returned.
        /// </summary>
        private IPage CreateAlsarenDisplayWindow()
        {
            IPage page = null;
            _platformManager.MainDispatcher.Invoke(() =>
            {
                page = new Views.Display.AlsarenDisplayer.AlsarenDisplayWindow();
            });
            return page;
        }

        #region SmartPlayer SDK
        /// <summary>
        /// Creates smartPlayerLogs under VCloudFolder if it is missing and gives that path to the
        /// SDK's log binding. The binding matches the process bitness. Any failure is only logged.
        /// </summary>
        private void InitSetSmartPlayerLogPath()
        {
            try
            {
                var smartPlayerLogPath = Path.Combine(_platformManager.VCloudFolder, "smartPlayerLogs");
                if(!Directory.Exists(smartPlayerLogPath))
                {
                    Directory.CreateDirectory(smartPlayerLogPath);
                }
                if(!Environment.Is64BitProcess)
                {
                    NTSmartLog_x86.NT_SL_SetPath(smartPlayerLogPath);
                }
                else
                {
                    NTSmartLog_x64.NT_SL_SetPath(smartPlayerLogPath);
                }
            }
            catch(Exception ex)
            {
                Logger.WriteLineError($"Init set smart player sdk log path error:{ex}");
            }
        }

        /// <summary>
        /// Sets the client key on the publisher SDK, then on the player SDK, then starts the
        /// publisher. A return value of 0 means success. A nonzero key result logs and returns,
        /// skipping the later steps. A nonzero result from the publisher start throws
        /// InvalidOperationException. Each call goes to the x64 or x86 binding according to
        /// Environment.Is64BitProcess.
        /// </summary>
        private void RegistSmartSDK()
        {
            uint ret = 0;
            if (Environment.Is64BitProcess)
            {
                ret = NTSmartPublisherSDK_x64.NT_PB_SetSDKClientKey("YOUR_SMART_SDK_CLIENT_ID", "YOUR_SMART_SDK_CLIENT_KEY", 0, IntPtr.Zero);
            }
            else
            {
                ret = NTSmartPublisherSDK_x86.NT_PB_SetSDKClientKey("YOUR_SMART_SDK_CLIENT_ID", "YOUR_SMART_SDK_CLIENT_KEY", 0, IntPtr.Zero);
            }
            if (ret != 0)
            {
                Logger.WriteLineError("Regist Publisher failed.");
                return;
            }
            if (Environment.Is64BitProcess)
            {
                ret = NTSmartPlayerSDK_x64.NT_SP_SetSDKClientKey("YOUR_SMART_SDK_CLIENT_ID", "YOUR_SMART_SDK_CLIENT_KEY", 0, IntPtr.Zero);
            }
            else
            {
                ret = NTSmartPlayerSDK_x86.NT_SP_SetSDKClientKey("YOUR_SMART_SDK_CLIENT_ID", "YOUR_SMART_SDK_CLIENT_KEY", 0, IntPtr.Zero);
            }
            if (ret != 0)
            {
                Logger.WriteLineError("Regist Player failed.");
                return;
            }
            if (Environment.Is64BitProcess)
            {
                ret = NTSmartPublisherSDK_x64.NT_PB_Init(0, IntPtr.Zero);
            }
            else
            {
                ret = NTSmartPublisherSDK_x86.NT_PB_Init(0, IntPtr.Zero);
            }
            if (ret != 0)
            {
                throw new InvalidOperationException("Initialize SDK failed.");
            }
        }
        #endregion


        private void RegeditVersion(string newVersion)
        {
            try
            {
                Task.Run(() =>
                {
                    // The relative file name "myversion_" plus the version is looked up in the
                    // current directory, not the base directory. Registration happens only when
                    // that file is absent and the install sits under the roaming AppData
                    // ALSAREN\vCloud path.
                    if (!File.Exists("myversion_" + newVersion) && AppDomain.CurrentDomain.BaseDirectory.EndsWith(@"\AppData\Roaming\ALSAREN\vCloud\"))
                    {
                        Logger.WriteLineInfo("Start register version");
                        AutoStartupHelper.RegisterVersion(newVersion);
                        Logger.WriteLineInfo("End register version");
                    }
                });
            }
            catch (Exception e)
            {
                Logger.WriteLineWarn($"{e}");
            }
        }
        #endregion
        /// <summary>
        /// Runs before OnStartup. The log engine is registered before the first log line. The
        /// upgrade-mutex check comes next, so nothing is deleted while the upgrader runs. ClearUp
        /// then deletes before Decompress writes, and the version comes from the executing
        /// assembly.
        /// </summary>
        public App()
        {
            CommonInitializer.Initialize(Path.Combine(GetDataFolderPath(), AppManager.FlyinsonoFolderName));
            _logEngine = new DefaultLogEngine();
            Logger.RegisterEngine(_logEngine);
            Logger.WriteLineInfo("App constructor......");
            mutex = new Mutex(true, "vCloud.Windows.Upgrade", out var aIsNew);
            if (!aIsNew)
            {
                Logger.WriteLineInfo("VCloud client exiting since upgrade process is on.");
                Environment.Exit(0);
            }
            mutex.ReleaseMutex();
            mutex.Close();
            ClearUp();
            var newVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // Runs after ClearUp has removed the old library files. The decompression for this
            // version writes after the deletions, never before.
            _isVcLibDecompress = DatFileDecompression.Decompress(newVersion);
            RegeditVersion(newVersion);

            // Runs on every start. AppKey is the only value passed.
            AutoStartupHelper.RegisterKey(AppKey);
        }
    }

    /// <summary>
    /// App's start registrations that make no window, apart from App (a WPF Application, which loads nowhere without
    /// WPF), so that they can be made where WPF can't load, as App's start makes them.
    /// </summary>
    internal static class AppRegistrations
    {
        /// <summary>
        /// Read first of all managers: the splash window asks it which build this is.
        /// </summary>
        internal static void RegisterClientConfiguration()
        {
            // A single instance made here is what every later
            // GetManager<IClientConfigurationManager> call in App returns. LocalServerManager also
            // casts it back to this concrete type.
            AppManager.Instance.RegisterManager<IClientConfigurationManager>(new ClientConfigurationManager());
        }

        /// <summary>
        /// These are factories that run only when a plugin is created. The Training factory reads
        /// platformManager.LoginSource at that moment, not at registration time.
        /// </summary>
        internal static void RegisterPluginCreators(IPlatformManager platformManager)
        {
            // Each factory builds a new plugin object when the container calls it. PluginType.CRM
            // is served by ApplicationFeedbackPlugin and AgentFunction by AgentManagementPlugins,
            // so the class names do not always follow the enum names.
            ClientPluginContainer.RegisterClientPluginCreator(PluginType.Lorvizo, () => { return new LorvizoPlugin(); });
            ClientPluginContainer.RegisterClientPluginCreator(PluginType.Community, () => { return new CommunityPlugin(); });             
            ClientPluginContainer.RegisterClientPluginCreator(PluginType.Live, () => { return new LiveTerminalPlugin(); });
            ClientPluginContainer.RegisterClientPluginCreator(PluginType.WorkOrderStystem, () => { return new WorkOrderPlugin(); });
            ClientPluginContainer.RegisterClientPluginCreator(PluginType.DiagnosisTerm, () => { return new DiagnosisTermPlugin(); });
            ClientPluginContainer.RegisterClientPluginCreator(PluginType.Training, () => { return new TrainingPlugin(platformManager.LoginSource); });
            ClientPluginContainer.RegisterClientPluginCreator(PluginType.ReportTemplate, () => { return new ReportTemplatePlugin(); });
            ClientPluginContainer.RegisterClientPluginCreator(PluginType.AfterSales, () => { return new AfterSalesPlugin(); });
            ClientPluginContainer.RegisterClientPluginCreator(PluginType.DeviceManagement, () => { return new DeviceManagementPlugin(); });
            ClientPluginContainer.RegisterClientPluginCreator(PluginType.UserManagement, () => { return new UserManagementPlugin(); });
            ClientPluginContainer.RegisterClientPluginCreator(PluginType.CoursesReplay, () => { return new CoursesReplayPlugin(); });
            ClientPluginContainer.RegisterClientPluginCreator(PluginType.PatchManagement, () => { return new PatchManagerPlugin(); });
            ClientPluginContainer.RegisterClientPluginCreator(PluginType.Teaching, () => { return new TeachingPlugin(); });
            ClientPluginContainer.RegisterClientPluginCreator(PluginType.DataStatistics, () => { return new DataStatisticsPlugin(); });         
            ClientPluginContainer.RegisterClientPluginCreator(PluginType.RemoteDiagnosis, () => { return new RemoteDiagnosisPlugin(); });
            ClientPluginContainer.RegisterClientPluginCreator(PluginType.AIDiagnosis, () => { return new AIDiagnosisPlugin(); });
            ClientPluginContainer.RegisterClientPluginCreator(PluginType.FrontPage, () => { return new FrontPagePlugin(); });
            ClientPluginContainer.RegisterClientPluginCreator(PluginType.AgentFunction, () => { return new AgentManagementPlugins(); });
            ClientPluginContainer.RegisterClientPluginCreator(PluginType.CasePlugin, () => { return new BastCasePlugin(); });
            ClientPluginContainer.RegisterClientPluginCreator(PluginType.CRM, () => { return new ApplicationFeedbackPlugin(); });

        }
    }
}
