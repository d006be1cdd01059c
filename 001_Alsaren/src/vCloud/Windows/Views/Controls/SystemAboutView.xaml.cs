using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels;
using System.Windows;
using vCloud.Windows.Helpers;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using DialogResult = System.Windows.Forms.DialogResult;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// SystemAboutView.xaml 的交互逻辑
    /// </summary>
    public partial class SystemAboutView : UserControl
    {
        /// <summary>
        /// True only between the start and the end of an awaited log copy. The click handler runs
        /// on the UI thread, so a click that arrives during the await sees true and returns without
        /// opening a second dialog.
        /// </summary>
        private bool _isExporting;
        public SystemAboutView()
        {
            InitializeComponent();
            if (OemHelper.IsOemVersion)
            {
                AboutLogo.Source = new BitmapImage(OemHelper.AboutLogo);
            }
            DataContextChanged += OnDataContextChanged;
            if (OemHelper.IsCarotid)
            {
                VersionTextBlock.Text = "1.0.0.0";
            }

            if (AppManager.Instance.GetManager<IClientConfigurationManager>().IsAllInOneVersion
                && !OemHelper.IsCarotid) //颈动脉屏蔽支架相关的信息
            {
                SoftwareModel.Visibility = Visibility.Visible;
            }
        }

        private void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Any other data context type, including null, leaves the text as it was unless the
            // OEM branch below replaces it.
            if (e.NewValue is AboutViewModel aboutVM)
            {
                Contact.Text = aboutVM.Contact;
                CopyRight.Text = aboutVM.Copyright;
            }
            if (OemHelper.IsOemVersion)
            {
                Contact.Text = OemHelper.Contact;
                CopyRight.Text = OemHelper.CopyRight;
            }
        }

        private async void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            if (_isExporting)
            {
                return;
            }
            if (!(this.DataContext is AboutViewModel vm))
                return;
            var dlg = new FolderBrowserDialog();
            // Cancelling the folder dialog changes nothing: the flag and the description stay as
            // they were.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                vm.ExportLogCommand.Description = Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("LogExporting");
                var filePath = dlg.SelectedPath;
                _isExporting = true;
                var ret = await ClientLogExportHelper.CopyClientLogs(filePath, 7);
                // A false result only shows a hint. The flag is still cleared and the label
                // restored below, so the user can export again.
                if (!ret)
                {
                    AppManager.Instance.GetManager<IUIManager>().ShowHintMessage("ExportFailed");
                }
                _isExporting = false;
                vm.ExportLogCommand.Description = Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("ExportLog");
            }
        }
    }
}
