/*
 * Modal window model that pairs the install and uninstall child view models for network printers.
 * Activation forwards OnActive to the install model, refreshes the list of installed printers, and
 * subscribes so that each completed install refreshes that list again. Deactivation forwards
 * OnDeActive to the install model and removes the subscription.
 */
using System;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels.Specials;
using Alsaren.Services.SystemServices;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
	public class NetworkPrinterMaintenanceViewModel : ModalUiViewModel
	{
		public UninstallNetworkPrinterViewModel UninstallNetworkPrinterViewModel { get; private set; }

		public InstallNetworkPrinterViewModel InstallNetworkPrinterViewModel { get; private set; }

		public NetworkPrinterMaintenanceViewModel()
		{
			Cancel.Description = "Exit";

			this.UninstallNetworkPrinterViewModel = new UninstallNetworkPrinterViewModel();
			this.InstallNetworkPrinterViewModel = new InstallNetworkPrinterViewModel();
		}

		public override void OnActive()
		{
			base.OnActive();
			this.InstallNetworkPrinterViewModel.OnActive();
			this.UninstallNetworkPrinterViewModel.DiscoverInstalledPrinters();
			// Added on every activation and removed in OnDeActive; the two must stay paired, or
			// the handler would be attached more than once.
			this.InstallNetworkPrinterViewModel.NetworkPrinterInstalledEventHandler +=
				this.OnNetworkPrinterInstalled;
		}

		public override void OnDeActive()
		{
			base.OnDeActive();
			this.InstallNetworkPrinterViewModel.OnDeActive();
			this.InstallNetworkPrinterViewModel.NetworkPrinterInstalledEventHandler -=
				this.OnNetworkPrinterInstalled;
		}

		/// <summary>
		/// Rediscovers installed printers so that the uninstall list includes the printer just
		/// installed.
		/// </summary>
		void OnNetworkPrinterInstalled(object sender, EventArgs args)
		{
			this.UninstallNetworkPrinterViewModel.DiscoverInstalledPrinters();
		}
	}
}
