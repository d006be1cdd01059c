/*
 * Static holder for the application-wide service manager and the main UI dispatcher, plus helpers
 * that resolve settings, folders and feature flags. The service manager and dispatcher are shared
 * state guarded by one lock. The path properties read PathManager settings through ResourceManager
 * and resolve relative values against RootPath. IsAsyncStorageSupport combines a ResourceManager
 * product setting with a value from the ISystemSettingValues service, so both
 * ResourceManager.Initialize and SetServiceManager must have run before its answer is cached.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Windows.Threading;
using Microsoft.Win32;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Infrastructure
{
    /// <summary>
    /// 服务管理者
    /// </summary>
    public static class ServiceManager
    {
        private static readonly object ServiceManagerLocker = new object();
        /// <summary>
        /// Set only through SetServiceManager; passing null is accepted and clears it.
        /// </summary>
        private static Services.IServiceManager _serviceManagerImpl;

        private static Dispatcher _mainDispatcher;
        /// <summary>
        /// 单实例字段
        /// </summary>
        public static Services.IServiceManager Instance
        {
            // Read without the lock; it stays null until SetServiceManager is called.
            get { return _serviceManagerImpl; }
        }


        /// <summary>
        /// 设置服务管理器
        /// </summary>
        /// <param name="serviceManager">服务管理器</param>
        public static void SetServiceManager(Services.IServiceManager serviceManager)
        {
            lock (ServiceManagerLocker)
            {
                _serviceManagerImpl = serviceManager;
            }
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
                    // If AssignMainDispatcher was never called, this captures and keeps the
                    // dispatcher of whichever thread reads the property first, so that first read
                    // must happen on the UI thread.
                    return _mainDispatcher ?? (_mainDispatcher = Dispatcher.CurrentDispatcher);
                }
            }
        }
        /// <summary>
        /// 开发人员在入口启动调用，指定主UI线程(方便调用系统线程上下文）
        /// </summary>
        public static void AssignMainDispatcher()
        {
            lock (ServiceManagerLocker)
            {
                // Overwrites any dispatcher that MainDispatcher captured earlier.
                _mainDispatcher = Dispatcher.CurrentDispatcher;
            }
        }

        static void EnsureServiceManager()
        {
            // Throws InvalidOperationException while no service manager has been set.
            if (_serviceManagerImpl == null)
            {
                throw new InvalidOperationException("Service manager is not initialized yet.");
            }
        }

        /// <summary>
        /// 获取App.Config(config和内置Config会有一定冲突）
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>组合值</returns>
        public static string AppSettings(string key, string defaultValue)
        {
            string value = defaultValue;
            try
            {
                // A missing key yields null here, and the return line then turns it into the
                // default.
                value = ConfigurationManager.AppSettings[key];
            }
            catch (ConfigurationErrorsException e)
            {
                Logger.WriteLineVerbose("SystemSettingImpl, exception:" + e);
            }
            // Null or empty values fall back to the default, and a null default becomes
            // string.Empty, so the result is never null.
            return string.IsNullOrEmpty(value) ? defaultValue ?? string.Empty : value;
        }

        /// <summary>
        /// 程序所在的主目录
        /// </summary>
        public static string RootPath
        {
            get
            {
                if (DesignTimeHelper.IsInDesignMode)
                {
                    //This determines whether an application is in design mode or not 
                    //by using VisualStudio's DesignMode property  
                    return Environment.CurrentDirectory;
                }
                string mainModulePath = ConfigurationManager.AppSettings["MainModulePath"];
                // A MainModulePath entry in the app config overrides the application base
                // directory.
                return !string.IsNullOrEmpty(mainModulePath) ? mainModulePath : AppDomain.CurrentDomain.BaseDirectory;
            }
        }

        /// <summary>
        ///  用户自定义文件夹路径（相对路径基于程序主目录，以\开头的路径使用默认路径）
        /// </summary>
        public static string UserDefinedPath
        {
            get
            {
                var userdefined = ResourceManager.AppSettings("PathManager", "UserdefinedFolder", @"c:\Userdefined");
                // An empty setting returns the built-in default folder.
                if (string.IsNullOrEmpty(userdefined))
                    return @"c:\Userdefined";
                // A value that starts with '.' or contains no ':' is treated as relative; for
                // example, "Userdefined" becomes RootPath combined with "Userdefined".
                if (userdefined[0] == '.' || !userdefined.Contains(":"))
                {
                    //相對路徑的情況
                    return Path.Combine(RootPath, userdefined);
                }
                //絕對路徑的情況
                return userdefined[0] == '\\' ? @"c:\Userdefined" : userdefined;
            }
        }

        /// <summary>
        /// Resolved by the same rules as UserDefinedPath, using the AlsarenServiceTools setting and
        /// its own default folder.
        /// </summary>
        public static string AlsarenServiceToolsPath
        {
            get
            {
                var vinoservicetools = ResourceManager.AppSettings("PathManager", "AlsarenServiceTools", @"c:\AlsarenServiceTools");
                if (string.IsNullOrEmpty(vinoservicetools))
                    return @"c:\AlsarenServiceTools";

                if (vinoservicetools[0] == '.' || !vinoservicetools.Contains(":"))
                {
                    //相对路径的情况
                    return Path.Combine(RootPath, vinoservicetools);
                }
                //绝对路径的情况
                return vinoservicetools[0] == '\\' ? @"c:\AlsarenServiceTools" : vinoservicetools;
            }
        }

        /// <summary>
        /// Reports whether the registry marks EWF protection on Volume0 as enabled: true only when
        /// the "Enabled" value parses to 1, and false when the key or value is missing.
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
                        // A value that is not an integer throws here and is caught below, which
                        // gives false.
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
                // Registry access errors and parse errors are logged and reported as not opened.
                Logger.WriteLineError("IsEWFOpened failed. ex:{0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 是否支持异步存储功能（产品定制文件中配置AsyncStorageSupport=1，并可由系统参数关闭）
        /// </summary>
        private static bool? _isAsyncStorageSupport = null;
        public static bool IsAsyncStorageSupport
        {
            get
            {
                // The result is cached only once Instance is set; before that, every read returns
                // false without caching, so later reads can still give a different answer.
                if (!_isAsyncStorageSupport.HasValue && Instance != null)
                {
                    // The product setting AsyncStorageSupport must equal 1 for the feature to be
                    // enabled; any other value caches false.
                    bool oldVersionDefaultValue = ResourceManager.GetValue("Product-OptionalFeatures", "AsyncStorageSupport", 0) == 1;
                    if (oldVersionDefaultValue)//需要从参数数据库中抓取结果
                    {
                        var systemSettingService = Instance.GetService<ISystemSettingValues>();
                        // The system parameter can only switch the feature off, and does so only
                        // when it equals "False"; a missing service or any other value leaves the
                        // feature on.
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
    }
}
