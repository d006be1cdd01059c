/*
 * Modal window for uploading a printer driver archive. Browse picks a zip file, fills PathTxt with
 * its path and NameTxt with the file name minus its extension. Focusing an input clears the view
 * model's error message, and closing the window calls CancelUploading on the view model.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels;

namespace vCloud.Windows.Views.AfterSales
{
    /// <summary>
    /// UploadPrinterDriveWindow.xaml 的互動邏輯
    /// </summary>
    public partial class UploadPrinterDriveWindow : ModalWindow
    {
        public UploadPrinterDriveWindow()
            : base(true, null)
        {
            this.InitializeComponent();
            this.CaptionElements = new FrameworkElement[] { this.Header };
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (this.DataContext is UploadPrinterDrivePageViewModel viewModel)
            {
                // CancelUploading is not awaited; the close proceeds as soon as it returns.
                viewModel.CancelUploading();
            }
        }

        private void GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (this.DataContext is UploadPrinterDrivePageViewModel viewModel)
            {
                viewModel.ErrorMsg = string.Empty;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                Filter = "Zip Files|*.zip",
                Multiselect = true
            };

            if (openFileDialog.ShowDialog() == true)
            {
                // With Multiselect on, only the first chosen file is used.
                this.PathTxt.Text = openFileDialog.FileName;
                var fi = new FileInfo(openFileDialog.FileName);
                var sExtension = fi.Extension;
                // Replace removes every occurrence of the extension text: "driver.v2.zip" has
                // Extension ".zip" and becomes "driver.v2".
                this.NameTxt.Text = fi.Name.Replace(sExtension, string.Empty);
            }
        }
    }
}
