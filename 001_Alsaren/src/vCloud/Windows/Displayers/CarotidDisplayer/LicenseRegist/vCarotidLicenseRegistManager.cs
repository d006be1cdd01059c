/*
 * Adds backup and restore data options to a settings group for OEM builds or the all-in-one
 * version, and only when the client also has server management permission. It holds no resources,
 * so Dispose does nothing.
 */
using Newtonsoft.Json;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels;


namespace vCloud.Windows.Displayers.CarotidDisplayer.LicenseRegist
{
    public class vCarotidLicenseRegistManager : IvCarotidLicenseRegistManager
	{
		public void LoadDataSettings(SettingOptionGroupViewModel groupViewModel)
		{
			var platformManager = AppManager.Instance.GetManager<IPlatformManager>();

            var clientConfigurationManager = AppManager.Instance.GetManager<IClientConfigurationManager>();
			// Both options are added together or not at all; lacking either condition leaves the
			// group unchanged.
			if (platformManager.IsCarotidOem || clientConfigurationManager.IsAllInOneVersion)
			{
				if (clientConfigurationManager.HasServerManagementPermission)
				{
					groupViewModel.AddOption(new BackupDataOptionViewModel());
					groupViewModel.AddOption(new RestoreDataOptionViewModel());

				}
			}

		}

		public void Dispose()
		{
		}
	}
}
