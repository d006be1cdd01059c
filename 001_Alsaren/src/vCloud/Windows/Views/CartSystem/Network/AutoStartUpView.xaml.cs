/*
 * Lets the user pick an .exe or .msi file and passes the chosen path to the AutoStartUpViewModel
 * bound as DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Infrastructure.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using vCloud.Windows.CartSystem.Network;

namespace vCloud.Windows.Views.CartSystem.Network
{
    /// <summary>
    /// AutoStartUpView.xaml 的交互逻辑
    /// </summary>
    public partial class AutoStartUpView : UserControl
    {
        public AutoStartUpView()
        {
            InitializeComponent();
        }

        private void BtnChooseFileClick(object sender, RoutedEventArgs e)
        {
            var dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Title = TranslateHelper.Translate("FilePath");
            dlg.FileName = string.Empty;
            //Filiter值
            dlg.Filter = "(*.exe;*.msi)|*.exe;*.msi";
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;
            // Only an OK result is passed on. Cancelling changes nothing, and so does a
            // DataContext of any other type.
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var vmodel = this.DataContext as AutoStartUpViewModel;
                vmodel?.OnChooseFileCommandExcute(dlg.FileName);
            }
        }
    }
}
