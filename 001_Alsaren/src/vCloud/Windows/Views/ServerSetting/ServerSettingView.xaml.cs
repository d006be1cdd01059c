/*
 * Links a server-settings view to its view model: when a ServerSettingTabItemViewModel becomes the
 * DataContext, the view gives FixNetwork a callback that checks whether the current Windows user
 * is an administrator. Whenever the control becomes visible, it asks ServerSetting to set up its
 * default server.
 */
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels;

namespace vCloud.Windows.Views.ServerSetting
{
    /// <summary>
    /// ServerSettingView.xaml 的互動邏輯
    /// </summary>
    public partial class ServerSettingView : UserControl
    {
        public ServerSettingView()
        {
            InitializeComponent();
            // Subscribing in the constructor means a view model assigned later still receives the
            // callback.
            DataContextChanged += OnDataContextChanged;
        }

        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other DataContext type is ignored.
            if (e.NewValue is ServerSettingTabItemViewModel vm)
            {
                vm.FixNetwork.GetIsAdministrator = IsAdministrator;
            }
        }

        public bool IsAdministrator()
        {
            // This checks the current process token, so under UAC a non-elevated administrator
            // returns false.
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This runs only on becoming visible, so it repeats on every re-show.
            if ((bool)e.NewValue == true)
            {
                if (this.DataContext is ServerSettingTabItemViewModel vm)
                {
                    vm.ServerSetting.InitDefaultServer();
                }
            }
        }
    }
}
