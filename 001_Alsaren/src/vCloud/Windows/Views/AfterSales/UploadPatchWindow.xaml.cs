/*
 * Upload-patch modal window whose Browse button opens a file dialog filtered by the view model's
 * mode and writes the chosen path into PathTxt; focusing an input clears the view model's error
 * message.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels;
using TextBox = System.Windows.Controls.TextBox;

namespace vCloud.Windows.Views.AfterSales
{
    /// <summary>
    /// UploadPatchWindow.xaml 的互動邏輯
    /// </summary>
    public partial class UploadPatchWindow : ModalWindow
    {
        public UploadPatchWindow()
            : base(true, null)
        {
            this.InitializeComponent();
            this.CaptionElements = new FrameworkElement[] { this.Header };
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            UploadPatchPageViewModel up2 = this.ViewModel as UploadPatchPageViewModel;
            // Zip archives are offered when IsWinSonoPost or ShowVersionInfo is true, APK files
            // otherwise; for example IsWinSonoPost false and ShowVersionInfo true gives *.zip.
            var tempStr = (up2.IsWinSonoPost||up2.ShowVersionInfo) ? "Zip Files|*.zip" : "Apk Files|*.apk";
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                Filter = tempStr,
                Multiselect = true,
            };

            if (openFileDialog.ShowDialog() == true)
            {
                // With Multiselect on, FileName holds only the first chosen file, so only one path
                // reaches PathTxt.
                this.PathTxt.Text = openFileDialog.FileName;
            }
        }

        private void GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (this.DataContext is UploadPatchPageViewModel viewModel)
            {
                viewModel.ErrorMsg = string.Empty;
            }
        }
    }
}
