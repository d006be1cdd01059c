/*
 * Holds process-wide state: the installed service registry, the main UI dispatcher and thread id,
 * an optional app-setting provider with the OS platform, and backend-context checks. Folder
 * properties derive their paths on each read from RootPath and PathManager values from
 * ResourceManager. ImageRepositoryPath is the exception and is cached after its first read.
 * SetServiceManager must run before the backend methods, and InitializeOsImageVersion must run
 * before IsWin7 or IsX299, because those read state that starts as null.
 */
using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using Microsoft.Win32;
using Alsaren.Infrastructure.Services;
using System.Windows.Threading;
using Alsaren.Infrastructure.Interfaces;
using System.Collections.Generic;


namespace Alsaren.Infrastructure
{
    public static class ServiceManager
    {
        /// <summary>
        /// Guards the service registry, the main dispatcher, the dispatcher provider and the main
        /// thread id.
        /// </summary>
        private static readonly Object ServiceManagerLocker = new Object();


        /// <summary>
        /// When this file exists its contents become the default OS image version; otherwise the
        /// PC_OS resource values are used.
        /// </summary>
        private const String OsImageFile = @"C:\Windows\ALSAREN WES version.txt";
        
        private static IServiceManager _serviceManagerImpl;

        private static Dispatcher _mainDispatcher;
        private static IDispatcherProvider _dispatcherPrivoder;
        private static int _mainThreadId;

        private static String _rootPath;

        private static String _imageRepositoryPath;

        private static IAppSettingProvider _provider;
        private static AlsarenOsPlatform _osPlatform;

        /// <summary>
        /// Created anew by every SetServiceManager call, which discards previously registered
        /// identify functions. It is null before the first call, so the backend methods throw
        /// NullReferenceException until then.
        /// </summary>
        private static BackendIdentifier _backendIdentifier;

        /// <summary>
        /// Null until SetServiceManager installs the registry; callers test for null before setup.
        /// </summary>
        public static IServiceManager Instance
        {
            get { return _serviceManagerImpl; }
        }

        /// <summary>
        /// Null until InitializeOsImageVersion runs.
        /// </summary>
        public static String OsImageVersion { get; private set; }

        public static void SetServiceManager(IServiceManager serviceManager)
        {
            _backendIdentifier = new BackendIdentifier();
            lock (ServiceManagerLocker)
            {
                _serviceManagerImpl = serviceManager;
            }
        }

        /// <summary>
        /// Starts from N/A and replaces it with the file's text minus trailing CR and LF
        /// characters, or with caption and version when either PC_OS value is set. The Product
        /// OSImageVersion resource then overrides whatever was found. A read error is swallowed and
        /// keeps N/A.
        /// </summary>
        public static void InitializeOsImageVersion()
        {
            String version = "N/A";
            if (AlsarenFile.Exists(OsImageFile))
            {               
                try
                {
                    using (StreamReader sr = new AlsarenStreamReader(OsImageFile, null))
                    {
                        version = sr.ReadToEnd();
                        version = version.TrimEnd('\r', '\n');
                    }

                }
                catch { };
            }
            else
            {
                String osCaption = ResourceManager.GetValue("PC_OS", "Caption", String.Empty);
                String osVersion = ResourceManager.GetValue("PC_OS", "Version", String.Empty);
                if (!String.IsNullOrEmpty(osCaption) || !String.IsNullOrEmpty(osVersion))
                {
                    // For Caption Win and Version 10 this gives "Win , 10"; a missing part leaves
                    // that side empty.
                    version = String.Format("{0} , {1}", osCaption, osVersion);
                }
            }

            OsImageVersion = ResourceManager.GetValue("Product", "OSImageVersion", version);
        }

        /// <summary>
        /// 主线程UI线程调度器
        /// </summary>
        public static Dispatcher MainDispatcher
        {
            get
            {
                lock (ServiceManagerLocker)
                {
                    // If no dispatcher was assigned, the first reader's thread dispatcher is
                    // captured and kept, so the first read must come from the UI thread.
                    return _mainDispatcher ?? (_mainDispatcher = Dispatcher.CurrentDispatcher);
                }
            }
        }

        /// <summary>
        /// 开发人员在入口启动调用，指定主UI线程(方便调用系统线程上下文）
        /// Unless a dispatcher provider was assigned, the WPF one is installed, so CurrentDispatcher
        /// works from then on.
        /// </summary>
        public static void AssignMainDispatcher()
        {
            lock (ServiceManagerLocker)
            {
                _mainDispatcher = Dispatcher.CurrentDispatcher;
                if (_dispatcherPrivoder == null)
                {
                    _dispatcherPrivoder = new WpfDispatcherProvider();
                }
            }
        }

        /// <summary>
        /// Throws InvalidOperationException until a provider is set by AssignDispatcherProvider or
        /// AssignMainDispatcher.
        /// </summary>
        public static IDispatcher CurrentDispatcher
        {
            get
            {
                lock (ServiceManagerLocker)
                {
                    return DispatcherFromCurrentThread();
                }
            }
        }

        /// <summary>
        /// Zero until AssignMainThreadId is called; nothing here fills it in automatically.
        /// </summary>
        public static int MainThreadId
        {
            get
            {
                lock (ServiceManagerLocker)
                {
                    return _mainThreadId;
                }
            }
        }

        public static void AssignMainThreadId(int mainThreadId)
        {
            lock (ServiceManagerLocker)
            {
                _mainThreadId = mainThreadId;
            }
        }

        /// <summary>
        /// A second assignment is logged but still replaces the provider. A null provider throws
        /// and leaves the current state unchanged.
        /// </summary>
        public static void AssignDispatcherProvider(IDispatcherProvider dispatcherProvider)
        {
            lock (ServiceManagerLocker)
            {
                if (_dispatcherPrivoder != null)
                {
                    Logger.WriteLineError("Why you assign dispatcher twice??");
                }
                if (dispatcherProvider == null)
                {
                    throw new ArgumentException("Null dispatcherProvider");
                }
                _dispatcherPrivoder = dispatcherProvider;
            }
        }

        /// <summary>
        /// Takes precedence over every other RootPath rule; assigning null restores the derived
        /// resolution.
        /// </summary>
        public static void AssignRootPath(string rootPath)
        {
            _rootPath = rootPath;
        }

        /// <summary>
        /// Same result as CurrentDispatcher, but without taking the shared lock.
        /// </summary>
        public static IDispatcher DispatcherFromCurrentThread()
        {
            if (_dispatcherPrivoder == null)
            {
                throw new InvalidOperationException("Null dispatcherProvider");
            }

            return _dispatcherPrivoder.DispatcherFromCurrentThread();
        }       
        
        private static void EnsureServiceManager()
        {
            if(_serviceManagerImpl == null)
            {
                throw new InvalidOperationException("Service manager is not initialized yet.");
            }
        }

        /// <summary>
        /// Until this runs, AppSettings reads the app.config, and Os holds the enum's default
        /// value.
        /// </summary>
        public static void RegisterAppSettingProvider(IAppSettingProvider provider, AlsarenOsPlatform os)
        {
            _provider = provider;
            _osPlatform = os;
        }

        /// <summary>
        /// Without a provider, reads app.config and treats a missing or empty value as absent. It
        /// then returns defaultValue, or an empty string when that is null, and a configuration
        /// error is logged and also yields the default. With a provider, the call is passed through
        /// unchanged.
        /// </summary>
        public static String AppSettings(String key, String defaultValue)
        {
            if (_provider == null)
            {
                string value = defaultValue;
                try
                {
                    value = ConfigurationManager.AppSettings[key];
                }
                catch (ConfigurationErrorsException e)
                {
                    Logger.WriteLineVerbose("SystemSettingImpl, exception:" + e);
                }
                return string.IsNullOrEmpty(value) ? defaultValue ?? string.Empty : value;
            }
            else
            {
                return _provider.AppSettings(key, defaultValue);
            }
        }

        /// <summary>
        /// Without a registered provider the pair is dropped silently; app.config is never written.
        /// </summary>
        public static void AppSettingAddKeyValue(String key, String value)
        {
            if (_provider != null)
            {
                _provider.AddKeyValue(key, value);
            }
        }
     

        #region Get path from app.config

        /// <summary>
        /// Recomputed on every read, taking the first that applies: the assigned root, the current
        /// directory in design mode, the MainModulePath setting, then the AppDomain base directory.
        /// </summary>
        public static String RootPath
        {
            get
            {
                if (_rootPath != null)
                {
                    return _rootPath;
                }
                else if (IsInDesignMode)
                {
                    return System.Environment.CurrentDirectory;
                }

                String value = AppSettings("MainModulePath", "");

                if (String.IsNullOrEmpty(value))
                {
                    return AppDomain.CurrentDomain.BaseDirectory;
                }
                else
                {
                    return value;
                }
            }
        }

        /// <summary>
        /// True only when Os is Windows and the executing assembly's location contains
        /// VisualStudio.
        /// </summary>
        public static Boolean IsInDesignMode
        {
            get
            {
                if (Os.IsWin())
                {
                    var location = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    if ((location != null) && location.Contains("VisualStudio"))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// An empty setting falls back to c:/Userdefined. A value starting with a dot or holding no
        /// colon is made relative to RootPath, so Userdefined becomes RootPath/Userdefined. A value
        /// with a colon, such as d:/Data, is used as is. The backslash test is reached only by
        /// values that start with a backslash and also contain a colon.
        /// </summary>
        public static String UserDefinedPath
        {
            get
            {
                String path = ResourceManager.AppSettings("PathManager", "UserdefinedFolder", "c:/Userdefined");

                String value = String.Empty;
                if (String.IsNullOrEmpty(path))
                {
                    value = @"c:/Userdefined";
                }
                else if(path[0] == '.' || !path.Contains(":"))
                {
                    value = Path.Combine(RootPath, path);
                }               
                else if(path[0] == '\\')
                {
                    value = @"c:/Userdefined";
                }
                else
                {
                    value = path;
                }

                return value;
            }
        }


        /// <summary>
        /// Returns an empty string when the ProductDefault setting is empty or its full path is not
        /// an existing directory; a relative setting is resolved against RootPath.
        /// </summary>
        public static String ProductDefaultPath
        {
            get
            {
                String folder = ResourceManager.GetValue<String>("PathManager", "ProductDefault", String.Empty);
                if (!String.IsNullOrEmpty(folder))
                {
                    folder = Path.GetFullPath( Path.Combine(RootPath, folder));
                    if (!AlsarenDirectory.Exists(folder))
                    {
                        folder = String.Empty;
                    }
                }

                return folder;
            }
        }

        /// <summary>
        /// Resolved once and cached for the process, so later setting changes or RootPath
        /// assignments are not seen. ApplicableSceneMode 0 selects ImageRepository and any other
        /// value selects VetImageRepository. A relative value such as Images becomes RootPath, then
        /// a separator, then Images.
        /// </summary>
        public static String ImageRepositoryPath
        {
            get
            {
                if (_imageRepositoryPath == null)
                {
                    if (ResourceManager.GetValue<int>("Product-GeneralSpecification", "ApplicableSceneMode", 0) == 0)
                    {
                        _imageRepositoryPath = ResourceManager.AppSettings("PathManager", "ImageRepository", @"d://UltrasoundImages");
                        if (!System.IO.Path.IsPathRooted(_imageRepositoryPath))
                        {
                            _imageRepositoryPath = Path.Combine(new string[] { String.Format("{0}{1}{2}", RootPath, Path.DirectorySeparatorChar, _imageRepositoryPath) });
                        }
                    }
                    else
                    {
                        _imageRepositoryPath = ResourceManager.AppSettings("PathManager", "VetImageRepository", @"d://UltrasoundImages_Vet");
                        if (!System.IO.Path.IsPathRooted(_imageRepositoryPath))
                        {
                            _imageRepositoryPath = Path.Combine(new string[] { String.Format("{0}{1}{2}", RootPath, Path.DirectorySeparatorChar, _imageRepositoryPath) });
                        }
                    }
                }

                return _imageRepositoryPath;
            }
        }

        /// <summary>
        /// Unlike the other default folders, this throws ArgumentException when the directory is
        /// missing. An empty FactoryDefault setting makes the path RootPath itself.
        /// </summary>
        public static String FactoryDefaultPath
        {
            get
            {
                string path = Path.GetFullPath(Path.Combine(RootPath, ResourceManager.GetValue<String>("PathManager", "FactoryDefault", String.Empty)));
                if (!AlsarenDirectory.Exists(path))
                {
                    throw new ArgumentException(String.Format("Path {0} not exists", path));
                }

                return path;
            }
        }

        /// <summary>
        /// Follows the same rules as ProductDefaultPath, using the PackageDefault setting: empty
        /// when unset or when the directory is missing.
        /// </summary>
        public static String PackageDefaultPath
        {
            get
            {
                String folder = ResourceManager.GetValue<String>("PathManager", "PackageDefault", String.Empty);
                if (!String.IsNullOrEmpty(folder))
                {
                    folder = Path.GetFullPath(Path.Combine(RootPath, folder));
                    if (!AlsarenDirectory.Exists(folder))
                    {
                        folder = String.Empty;
                    }
                }

                return folder;
            }
        }

        /// <summary>
        /// Only UploadRepository is recognised, and other keys throw NotSupportedException. On
        /// Android the setting is combined with RootPath, and Path.Combine keeps the setting alone
        /// when it is already rooted.
        /// </summary>
        public static String GetPath(String key)
        {
            if (key == "UploadRepository")
            {
                String path = ResourceManager.GetValue<String>("PathManager", "UploadRepository", @"d:/UploadRepository");
                if (Os == AlsarenOsPlatform.Android)
                {
                    return System.IO.Path.Combine(RootPath, path);
                }
                else
                {
                    return path;
                }
            }
            else
            {
                throw new NotSupportedException(String.Format("ServiceManager.GetPath({0}) not supported", key));
            }
        }

        /// <summary>
        /// Uses the same resolution rules as UserDefinedPath, with c:/AlsarenServiceTools as the
        /// fallback.
        /// </summary>
        public static String AlsarenServiceToolsPath
        {
            get
            {
                String path = ResourceManager.AppSettings("PathManager", "AlsarenServiceTools", "c:/AlsarenServiceTools");

                String value = String.Empty;
                if (String.IsNullOrEmpty(path))
                {
                    value = @"c:/AlsarenServiceTools";
                }
                else if (path[0] == '.' || !path.Contains(":"))
                {
                    value = Path.Combine(RootPath, path);
                }
                else if (path[0] == '\\')
                {
                    value = @"c:/AlsarenServiceTools";
                }
                else
                {
                    value = path;
                }

                return value;
            }
        }

        #endregion 


        #region backend

        /// <summary>
        /// Registering an existing key replaces its function.
        /// </summary>
        public static void RegisterBackendIdentifyFunc(String key, Func<Boolean> identifyFunc)
        {
            _backendIdentifier.RegisterBackendIdentifyFunc(key, identifyFunc);
        }

        /// <summary>
        /// True as soon as any registered function returns true; false when none is registered or
        /// all return false.
        /// </summary>
        public static Boolean IsInBackendStorageContext()
        {
            return _backendIdentifier.IsInBackend();
        }

        private class BackendIdentifier
        {
            private Dictionary<String, Func<Boolean> > _identifyFuncMap;
            public BackendIdentifier()
            {
                _identifyFuncMap = new Dictionary<String, Func<Boolean> >();
            }

            public void RegisterBackendIdentifyFunc(String key, Func<Boolean> identifyFunc)
            {
                if (String.IsNullOrEmpty(key))
                {
                    throw new ArgumentNullException("key");
                }

                if (identifyFunc == null)
                {
                    throw new ArgumentNullException("identifyFunc");
                }

                // Locks the dictionary's SyncRoot so that concurrent registrations are serialised.
                lock (((System.Collections.ICollection)_identifyFuncMap).SyncRoot)
                {
                    _identifyFuncMap[key] = identifyFunc;
                }
            }

            public bool IsInBackend()
            {
                // Functions run in dictionary order and stop at the first true; one that throws is
                // logged and counts as false, so the rest still run.
                foreach(var kv in _identifyFuncMap)
                {
                    try
                    {
                        if (kv.Value.Invoke())
                        {
                            return true;
                        }
                    }
                    catch(Exception ex)
                    {
                        Logger.WriteLineError(String.Format("IsInBackend: Fail. key:{0}, error:{1}.", kv.Key, ex));
                    }
                }
                return false;
            }
        }

        #endregion

        #region os

        /// <summary>
        /// Read by IsInDesignMode, IsWin7 and GetPath to choose platform-specific behaviour.
        /// </summary>
        public static AlsarenOsPlatform Os
        {
            get { return _osPlatform; }
        }

        /// <summary>
        /// Throws NullReferenceException if OsImageVersion was never initialized; the prefix test
        /// is a plain string comparison on the version text.
        /// </summary>
        public static Boolean IsWin7
        {
            get
            {
                return Os.IsWin() && OsImageVersion.StartsWith("1");
            }
        }

        /// <summary>
        /// Splits the version on dots and checks the fourth part. 1.2.3.1405 gives true, while a
        /// version with fewer than four parts, such as N/A, gives false.
        /// </summary>
        public static Boolean IsX299
        {
            get
            {
                var items = OsImageVersion.Split('.');
                return ((items.Length >= 4) && items[3].StartsWith("14"));
            }
        }

        public static Boolean IsBlackImageDetected
        {
            get; set;
        }

        /// <summary>
        /// True only when the registry value Enabled under the Volume0 key parses to the integer 1.
        /// A missing key or value gives false, and any error, including a non-numeric value, is
        /// logged and gives false.
        /// </summary>
        public static bool IsEWFOpened()
        {
            try
            {
                RegistryKey EWFKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\ewf\Parameters\Protected\Volume0");
                bool isEWFOpen = false;
                if (EWFKey != null)
                {
                    var EWFCheckValue = EWFKey.GetValue("Enabled");
                    if (EWFCheckValue != null)
                    {
                        int enableValue = int.Parse(EWFCheckValue.ToString());
                        if (enableValue == 1)
                        {
                            isEWFOpen = true;
                        }
                        else
                        {
                            isEWFOpen = false;
                        }
                    }
                }
                return isEWFOpen;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("IsEWFOpened failed. ex:{0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 是否支持异步存储功能（产品定制文件中配置AsyncStorageSupport=1，并可由系统参数关闭）
        /// </summary>
        private static bool? _isAsyncStorageSupport = null;
        /// <summary>
        /// The first read after the service registry exists computes the value and caches it; reads
        /// before that return false without caching. The system parameter turns the feature off
        /// only when it equals False exactly, and a missing setting service leaves it on.
        /// </summary>
        public static bool IsAsyncStorageSupport
        {
            get
            {
                if (!_isAsyncStorageSupport.HasValue && Instance != null)
                {
                    bool oldVersionDefaultValue = ResourceManager.GetValue("Product-OptionalFeatures", "AsyncStorageSupport", 0) == 1;
                    if (oldVersionDefaultValue)//需要从参数数据库中抓取结果
                    {
                        var systemSettingService = Instance.GetService<ISystemSettingValues>();
                        if (systemSettingService != null && systemSettingService.GetParameterValue("AsyncStorageSupport") == false.ToString(CultureInfo.InvariantCulture))
                        {
                            _isAsyncStorageSupport = false;
                            return false;
                        }
                        _isAsyncStorageSupport = true;
                        return true;
                    }
                    _isAsyncStorageSupport = false;
                    return false;
                }
                if (_isAsyncStorageSupport.HasValue)
                {
                    return _isAsyncStorageSupport.Value;
                }
                return false;
            }
        }

        #endregion
    }

}
