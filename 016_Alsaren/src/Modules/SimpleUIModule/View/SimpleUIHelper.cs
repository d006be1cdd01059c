/*
 * Decides once whether the simplified UI is on, and only then registers the simple-UI probe
 * services and configuration provider and builds the simple-UI mode view model providers. Every
 * entry point checks IsSimpleUi first. With it off, each call does nothing or returns an empty
 * list.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Services;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.ProbApplicationModule;
using Alsaren.Mode.Interfaces.ProbeAndApplications;
using Alsaren.Modules.SimpleUIModule.View.V2;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;

using Alsaren.Services.SystemServices;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.Modules.SimpleUIModule.View
{
    public static class SimpleUiHelper
    {
        public static bool IsSimpleUi { get; private set; }
        /// <summary>
        /// The static constructor runs on first use of the class, so the system setting manager
        /// must already be obtainable at that moment.
        /// </summary>
        static SimpleUiHelper()
        {
            bool isSimpleUi = false;
            // Simple UI needs the optional-feature setting to be "1" and then either the SimpleUI
            // system parameter set to true or the AlwaysUseSimpleUILayout setting equal to "1". If
            // the feature setting is anything but "1", the parameter is never read.
            if ("1" == ResourceManager.AppSettings("Product-OptionalFeatures", "SimpleUI", "0"))
            {
                var sysSettingMgr = ServiceManager.Instance.GetService<ISystemSettingManager>();
                var simpleUIItem = sysSettingMgr.Parameters.GetItem<BoolParameter>("SimpleUI");
                if (simpleUIItem.Value)
                {
                    isSimpleUi = true;
                }
                else
                {
                    var simpleUiSet = ResourceManager.AppSettings("Product-GeneralSpecification", "AlwaysUseSimpleUILayout", "0");
                    if ("1" == simpleUiSet)
                        isSimpleUi = true;
                }
            }
            
            IsSimpleUi = isSimpleUi;
        }

        public static void InitializeSimpleUiService(IServiceManager serviceManagerImpl )
        {
            if (IsSimpleUi)
            {
                var pacPvd = new V2.SimpleUiProbeAppConfigProvider();
                // The simple-UI probe application configuration provider is registered only when
                // IsSimpleUi is true.
                ProbeApplicationConfigurationManager.RegisterProbeApplicationConfigurationProvider(pacPvd);
            }
        }

        public static void InitializeSimpleUiProbeService(IServiceManager serviceManagerImpl, IProbeManager probeManager)
        {
            if (IsSimpleUi)
            {
                // Registers two services built on the same probe manager.
                serviceManagerImpl.RegisterService(typeof(Mode.Interfaces.ProbeAndApplications.IParametersService),
                    new ParametersServiceImpl(probeManager));
                serviceManagerImpl.RegisterService(typeof(IProbeService), new SimpleUIProbeServiceImpl(probeManager));
            }
        }

        public static IReadableList<IModeViewModelProvider> GenerateModeViewModelProviders()
        {
            NotificationList<IModeViewModelProvider> vms = new NotificationList<IModeViewModelProvider>();
            if (IsSimpleUi)
            {
                // All eight providers share one probe application view model instance; with simple
                // UI off the returned list is empty.
                var app = new SimpleUIProbeApplicationViewModel();
                vms.Add(new SimpleUITissueViewModelProvider(app));
                vms.Add(new SimpleUIFlowViewModelProvider(app));
                vms.Add(new SimpleUIDopplerViewModelProvider(app));
                vms.Add(new SimpleUIMModeViewModelProvider(app));
                vms.Add(new SimpleUIDicomViewModelProvider(app));
                vms.Add(new SimpleUIAviViewModelProvider(app));
                vms.Add(new SimpleUIImgViewModelProvider(app));
                vms.Add(new SimpleUIEIViewModelProvider(app));
            }
            return vms;
        }
    }
}
