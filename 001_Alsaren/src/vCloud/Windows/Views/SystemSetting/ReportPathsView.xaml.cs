/*
 * Code-behind for a WPF control that lets the user pick a report storage folder with a Windows
 * Forms dialog, writes it into the bound view model's selected entry and saves user settings.
 */
namespace vCloud.Windows.Views.SystemSetting
{
    using System.Windows;
    using System.Windows.Controls;
    using Alsaren.vCloud.Common.Client.Shared.Managers;
    using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
    using Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels;
    using Forms = System.Windows.Forms;

    /// <summary>
    /// ReportPathsView.xaml 的交互逻辑
    /// </summary>
    public partial class ReportPathsView : UserControl
    {
        public ReportPathsView()
        {
            this.InitializeComponent();
        }

        private void OnClickSelect(object sender, RoutedEventArgs e)
        {
            var dialog = new Forms.FolderBrowserDialog();
            if (dialog.ShowDialog() == Forms.DialogResult.OK)
            {
                var vm = this.DataContext as ReportStoragePathOptionViewModel;
                // If the DataContext is not this view model or no entry is selected, the chosen
                // folder is discarded and nothing is saved.
                if (vm?.SelectedPathInfo != null)
                {
                    vm.SelectedPathInfo.Path = dialog.SelectedPath;
                    // Saving runs after the assignment so the new path is persisted.
                    AppManager.Instance.GetManager<ISystemManager>().SaveUserSetting();
                }
            }
        }
    }
}
