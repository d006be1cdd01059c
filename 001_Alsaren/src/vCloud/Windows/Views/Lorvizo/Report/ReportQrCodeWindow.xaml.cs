/*
 * Shows a report QR code window whose button copies the view model's QR code image bytes to the
 * clipboard, then shows a success or failure hint.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using vCloud.Windows.Helpers;
using vCloud.Windows.Views.Controls;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;

namespace vCloud.Windows.Views.Lorvizo.Report
{
    /// <summary>
    /// 报告二维码界面
    /// </summary>
    public partial class ReportQrCodeWindow
    {
         
        /// <summary>
        /// 构造方法
        /// </summary>
        public ReportQrCodeWindow() : base(true, null)
        {
            InitializeComponent();
            // Registers Header as the only caption element of this window.
            CaptionElements = new FrameworkElement[] { Header };
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // If DataContext is null or is not a ReportQrCodePageViewModel, the click does
            // nothing.
            ReportQrCodePageViewModel viewModel = DataContext as ReportQrCodePageViewModel;
            if (viewModel != null)
            {
                IUIManager uiManager = AppManager.Instance.GetManager<IUIManager>();
                try
                {
                    // Converting the bytes to a bitmap and writing to the clipboard both run
                    // inside the try, so an error in either shows the failure hint.
                    Clipboard.SetImage(BitmapSourceHelper.BytesToBitmapSource(viewModel.QrCodeData,""));
                    uiManager.ShowHintMessage("CopyToClipboardSuccess");
                }
                catch (Exception exception)
                {
                    // The exception is not rethrown. The user gets a hint, and the full exception
                    // text is logged at info level.
                    uiManager.ShowHintMessage("CopyToClipboardFailed");
                    Logger.WriteLineInfo($"copy qr code failed.{exception}");
                }
                
            }
        }
    }
}
