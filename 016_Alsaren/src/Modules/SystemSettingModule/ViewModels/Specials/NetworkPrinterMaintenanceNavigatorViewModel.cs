/*
 * Settings entry that opens the network printer maintenance window. The command is created only
 * when the "Product-OptionalFeatures"/"Network Printer" setting is "1"; otherwise
 * MaintainNetworkPrinter stays null.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

using System.Windows.Input;

using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
	public class NetworkPrinterMaintenanceNavigatorViewModel : NamedViewModelBase
	{
		public ICommand MaintainNetworkPrinter { get; private set; }

		public NetworkPrinterMaintenanceNavigatorViewModel(string name)
			: base(name)
		{
            if ("1" ==
                ResourceManager.AppSettings("Product-OptionalFeatures", "Network Printer", "0"))
			{
				MaintainNetworkPrinter = new ButtonCommand("MaintainNetworkPrinter", OnMaintain);
			}
		}

		/// <summary>
		/// Creates the window by name through the UI service and shows it, so each run creates a
		/// new window.
		/// </summary>
		void OnMaintain(object parameter)
		{
			var uiService = ServiceManager.Instance.GetService<IUiService>();
			var window = uiService.CreateWindow("NetworkPrinterMaintenanceWindow", null);
			uiService.ShowUi(window);
		}
	}
}
