/*
 * Keeps one client manager per interface type in a dictionary and hands each out by that type.
 * Initialize points CommonParameters.DataFolder at the platform's folder and runs the platform's
 * common setup. It then registers the managers in a fixed order, mixed with platform steps for
 * themes, splash, page creators and plugin creators, and finally reads the client manager's
 * connection state. Callers fetch managers through GetManager<T>, DisposeAllManagers tears them
 * down, and ClearCacheManager reaches only the managers that also implement ICacheManager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Alsaren.IUS.Common;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Account;
using Alsaren.vCloud.Common.Client.Shared.Managers.Community;
using Alsaren.vCloud.Common.Client.Shared.Managers.DiagnosisTerm;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.LiveUS;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo;
using Alsaren.vCloud.Common.Client.Shared.Managers.Report;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate;
using Alsaren.vCloud.Common.Client.Shared.Managers.Training;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;

namespace Alsaren.vCloud.Common.Client.Shared.Managers
{
    internal class AppManager
    {
        /// <summary>
        /// Keyed by the generic argument T given at registration, not by the object's runtime type,
        /// so a manager is found only under the type it was registered as.
        /// </summary>
        private readonly Dictionary<Type, IClientManager> _managers = new Dictionary<Type, IClientManager>();
        /// <summary>
        /// Static, and set only after every registration in RegisterCommonManagers has succeeded;
        /// while it is true, a further Initialize skips registration.
        /// </summary>
        private static bool _initialized;
        private static AppManager _instance;
        /// <summary>
        /// Created on first access; later reads return the same object.
        /// </summary>
        public static AppManager Instance => _instance ?? (_instance = new AppManager());

        /// <summary>
        /// Name of the client's data folder under the drive root; the same folder as
        /// IPlatformManager.VCloudFolder.
        /// </summary>
        public const string FlyinsonoFolderName = "Alsaren.VCloud";

        /// <summary>
        /// Set at start when the configured server is the Velrilor service; the themes and
        /// displays read it.
        /// </summary>
        public static bool IsVelrilorService { get; set; }

        /// <summary>
        /// Set on Htyk service installs, which use the on-screen keyboard.
        /// </summary>
        public static bool IsHtykService { get; set; }

        /// <summary>
        /// Begins a run with an empty registry, so the Initialize that follows registers every
        /// manager.
        /// </summary>
        public void Start()
        {
            Clear();
            _initialized = false;
        }

        public void Clear()
        {
            _managers.Clear();
        }

        /// <summary>
        /// A second registration under the same T throws DuplicateNameException rather than
        /// replacing the first. Example: RegisterManager&lt;ILoginManager&gt;(new LoginManager())
        /// stores under ILoginManager, so GetManager&lt;ILoginManager&gt; finds it while
        /// GetManager&lt;LoginManager&gt; throws.
        /// </summary>
        public void RegisterManager<T>(T instance)
           where T : IClientManager
        {
            var key = typeof(T);
            if (_managers.ContainsKey(key))
            {
                throw new DuplicateNameException(string.Format("Type {0} already exists.", key));
            }
            _managers[key] = instance;
        }

        /// <summary>
        /// Disposes the manager before removing it; an absent type throws, reusing
        /// DuplicateNameException.
        /// </summary>
        private void UnRegisterManager<T>()
           where T : IClientManager
        {
            var key = typeof(T);

            if (!_managers.ContainsKey(key))
            {
                throw new DuplicateNameException(string.Format("Type {0} does not exists.", key));
            }

            _managers[key].Dispose();
            _managers.Remove(key);
        }

        /// <summary>
        /// Each Dispose runs in its own try, so a failing manager is logged and the rest are still
        /// disposed. Entries stay in the dictionary afterwards until Clear or Start removes them.
        /// </summary>
        public void DisposeAllManagers()
        {
            foreach (var clientManager in _managers)
            {
                try
                {
                    Logger.WriteLineInfo($"Disposing - {clientManager.Key?.Name}");
                    clientManager.Value.Dispose();
                    Logger.WriteLineInfo($"Disposed - {clientManager.Key?.Name}");
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError( $"Dispose Manager {clientManager.Key} failed, ex: {ex}");
                }
            }
        }

        /// <summary>
        /// Throws NullReferenceException for a type never registered, so callers must run after
        /// Initialize has registered it.
        /// </summary>
        public T GetManager<T>()
           where T : IClientManager
        {
            var type = typeof(T);
            if (_managers.ContainsKey(type))
            {
                return (T)_managers[type];
            }
            throw new NullReferenceException(string.Format("Can not find instance for type{0}", type));
        }

        /// <summary>
        /// Exceptions are logged and swallowed. If registration fails partway, the registry stays
        /// partly filled and _initialized stays false. Calling Initialize again without Start then
        /// throws DuplicateNameException at the platform manager's registration, which again is
        /// only logged.
        /// </summary>
        public void Initialize(IPlatformManager platformManager)
        {
            try
            {
                // Set before the platform setup and before any manager is constructed.
                CommonParameters.DataFolder = platformManager.VCloudFolder;
                platformManager.InitializeCommon();
                RegisterCommonManagers(platformManager);
                CheckClientVersion();
            }
            catch (Exception e)
            {
                Logger.WriteLineError( $"Initialize Error:{e}");
            }
        }

        public void ClearCacheManager()
        {
            foreach (var manager in _managers.Values)
            {
                var cacheManager = manager as ICacheManager;
                cacheManager?.ClearCache();
            }
        }

        private void RegisterCommonManagers(IPlatformManager platformManager)
        {
            if (_initialized)
            {
                Logger.WriteLineInfo("Has been Initialized");
                return;
            }
            // T is inferred as IPlatformManager from the parameter type, which is the key
            // GetSystemTermFilePath later looks up.
            RegisterManager(platformManager);            
            RegisterManager<ILoginManager>(new LoginManager());
            RegisterManager<ILocalDataManager>(new LocalDataManager());
            RegisterManager<ISystemManager>(new SystemManager());
            // The themes read the server setting, so they load once the system manager is there.
            platformManager.LoadThemesResources();
            
            platformManager.ShowSplashWindow();
            
            RegisterManager<IUIManager>(new UIManager());
            platformManager.RegisterPageCreators();
            
            RegisterManager<IvCloudClientManager>(new vCloudClientManager());            
            RegisterManager<IAccountManager>(new AccountManager());
            RegisterManager<IRegisterAccountManager>(new RegisterAccountManager());

            RegisterManager<IMessageManager>(new MessageManager());
            RegisterManager<IGroupManager>(new GroupManager());
            RegisterManager<IContactsManager>(new ContactsManager());
            
            RegisterManager<ILiveUSManager>(new LiveUSManager());
            RegisterManager<IScreenStatusManager>(new ScreenStatusManager());
            RegisterManager<IExamRecordManager>(new ExamRecordManager());
            RegisterManager<IExamDataManager>(new ExamDataManager());
            RegisterManager<IDisplayChannelManager>(new DisplayChannelManager());
            RegisterManager<ILocalExamImageManager>(new LocalExamImageManager());
            
            RegisterManager<IReportManager>(new ReportManager());
            RegisterManager<IReportTemplateManager>(new ReportTemplateManager());

            // Passes GetSystemTermFilePath as a delegate, so each path is built on demand from the
            // platform's TermsFolder.
            RegisterManager<IDiagnosisTermManager>(new DiagnosisTermManager(GetSystemTermFilePath,"/Terminology"));
            
            RegisterManager<ITrainingManager>(new TrainingManager());
            RegisterManager<ITeachingManager>(new TeachingManager());

            RegisterManager<IWorkOrderManager>(new WorkorderManager());
            RegisterManager<IDrawManager>(new DrawManager());

            // Plugin creators come last; the flag is set only if every step above returned without
            // throwing.
            platformManager.RegisterPluginCreators();
            _initialized = true;
        }
        
        private void CheckClientVersion()
        {
            // The value is discarded, so the step only evaluates the IsConnected getter. It
            // throws, and Initialize catches it, if the client manager is not registered.
            _ = GetManager<IvCloudClientManager>().IsConnected;
        }

        /// <summary>
        /// Example: TermsFolder Terms, template Abdomen and language en give Terms/Abdomen/en.json,
        /// with the platform's separator. The interpolated string has no placeholders left, so
        /// string.Format returns it unchanged.
        /// </summary>
        private string GetSystemTermFilePath(string selectedTemplateName, string language)
        {
            return System.IO.Path.Combine(GetManager<IPlatformManager>().TermsFolder, selectedTemplateName, string.Format($"{language}.json"));
        }
    }
}
