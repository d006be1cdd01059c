/*
 * Routes access to the probe and application configuration through a static provider that can be
 * swapped out, and resolves the current application through a static event. Instance and
 * NewInstance delegate to whichever provider was registered last. GetCurrentApplication raises
 * CurrentApplicationRetrieve with fresh arguments and returns whatever a handler put into
 * Application, or null when none did. ApplicationInfoProvider forwards to that method, so it can
 * be given to ProbeTypeInfo as an IApplicationInfoProvider.
 */
using System;

namespace Alsaren.Models.Base.ProbeAndApplications
{
    public class ApplicationRetrieveEventArgs : EventArgs
    {
        public string ApplicationId { get; private set; }

        public ApplicationInfo Application { get; set; }

        public ApplicationRetrieveEventArgs(string applicationId)
        {
            ApplicationId = applicationId;
            Application = null;
        }
    }

    public class ProbeApplicationConfigurationManager
    {
        /// <summary>
        /// Handlers answer by setting Application on the arguments; when several handlers set it,
        /// the last one wins. The sender is always null.
        /// </summary>
        public static event EventHandler<ApplicationRetrieveEventArgs> CurrentApplicationRetrieve;

        static ProbeApplicationConfigurationManager()
        {
            _provider = new DefaultProbeApplicationConfigurationProvider();
        }

        private static void OnCurrentApplicationRetrieve(ApplicationRetrieveEventArgs e)
        {
            EventHandler<ApplicationRetrieveEventArgs> handler = CurrentApplicationRetrieve;
            if (handler != null) handler(null, e);
        }

        /// <summary>
        /// Set to the built-in provider by the static constructor; registering another replaces it
        /// for every later Instance and NewInstance call.
        /// </summary>
        private static IProbeApplicationConfigurationProvider _provider;

        /// <summary>
        /// The built-in provider serves until another is registered.
        /// </summary>
        public static ProbeApplicationConfiguration Instance
        {
            get
            {
                return _provider.Get();
            }
        }

        public static ProbeApplicationConfiguration NewInstance
        {
            get
            {
                return _provider.GetNew();
            }
        }

        public static void RegisterProbeApplicationConfigurationProvider(IProbeApplicationConfigurationProvider provider)
        {
            _provider = provider;
        }

        public static ApplicationInfo GetCurrentApplication(string applicationId)
        {
            var args = new ApplicationRetrieveEventArgs(applicationId);
            OnCurrentApplicationRetrieve(args);
            return args.Application;
        }
    }
    public class ApplicationInfoProvider : IApplicationInfoProvider
    {
        private static ApplicationInfoProvider _instance;

        public ApplicationInfo GetCurrentApplication(string applicationId)
        {
            return ProbeApplicationConfigurationManager.GetCurrentApplication(applicationId);
        }

        public static ApplicationInfoProvider Instance
        {
            // Returns _instance when it is set, otherwise a new provider object on each access.
            get { return _instance ?? new ApplicationInfoProvider(); }
        }
    }
}
