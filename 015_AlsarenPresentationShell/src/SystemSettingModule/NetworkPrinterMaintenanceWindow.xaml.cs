/*
 * Function window for network printer maintenance. After the base view-model step, it keeps any
 * NetworkPrinterMaintenanceViewModel already set as DataContext and otherwise creates a new one.
 * The dataContext argument itself is never assigned here.
 */
using System.Windows;
using Alsaren.Modules.SystemSettingModule.ViewModels.Specials;
using Alsaren.Presentation.Controls.Commons;


namespace Alsaren.Presentation.Shell.SystemSettingModule
{
    /// <summary>
    /// NetworkPrinterMaintenanceWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NetworkPrinterMaintenanceWindow : FunctionWindow
    {
        NetworkPrinterMaintenanceViewModel _navigatorViewModel;

        public NetworkPrinterMaintenanceWindow()
        {
            InitializeComponent();
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);

            NetworkPrinterMaintenanceViewModel meterVM = this.DataContext as NetworkPrinterMaintenanceViewModel;
            // Only a missing or differently typed DataContext leads to a new instance, which is
            // held in _navigatorViewModel.
            if (meterVM == null)
            {
                _navigatorViewModel = new NetworkPrinterMaintenanceViewModel();
                this.DataContext = _navigatorViewModel;
            }
        }
    }
}
