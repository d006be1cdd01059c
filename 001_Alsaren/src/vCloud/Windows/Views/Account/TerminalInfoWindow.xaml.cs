/*
 * Code-behind for a modal terminal info window. It lets the user browse for a cover image, rejects
 * oversized files, and hands the chosen path to the account manager for preview. It also opens an
 * add-organization page bound to the current add-terminal view model, recenters the window on the
 * primary screen after every resize, and blocks clipboard commands on a password box. The image
 * action checks ViewModel and the organization action checks DataContext. Each does nothing unless
 * that value is an AddNewTerminalViewModel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using vCloud.Windows.Views.Controls;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels.AssignTerminal;

namespace vCloud.Windows.Views.Account
{
    /// <summary>
    /// TerminalInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TerminalInfoWindow : ModalWindow
    {
        public TerminalInfoWindow() : base(true)
        {
            this.InitializeComponent();
            this.CaptionElements = new[] { Header };
        }

        private void OnClickBrowseImage(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel is AddNewTerminalViewModel addNewTerminalViewModel)
            {
                var ofd = new OpenFileDialog
                {
                    Filter = TranslateHelper.Translate("ImageMessage") + "|*.png;*.jpg;*.jpeg",
                    Multiselect = false
                };
                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The same limit, 2, goes to the size check and is formatted into the
                    // translated hint. Oversized files return here without touching the cover.
                    if (FileHelper.HasExceededMaxFileSize(ofd.FileName, 2))
                    {
                        AppManager.Instance.GetManager<IUIManager>()?.ShowHintMessage(string.Format(TranslateHelper.Translate("ExceededMaxImageSize"), 2));

                        return;
                    }

                    var fileName = ofd.FileName;
                    ChangeCover(fileName);
                }
            }
        }

        private void ChangeCover(string file)
        {
            // The cover preview is handled by the account manager, not by this window.
            AppManager.Instance.GetManager<IAccountManager>().PreviewTermianlCover(file);
        }

        /// <summary>
        /// This handler is async void, so the catch is the only place its failures surface; they
        /// are logged and not rethrown.
        /// </summary>
        private async void AddOrganization(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (this.DataContext is AddNewTerminalViewModel addNewTerminalViewModel)
                {
                    await AppManager.Instance.GetManager<IUIManager>().ShowPageAsync<IAddOrganizationPageViewModel>(new AddOrganizationPageViewModel(addNewTerminalViewModel), false, false);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"AddOrganization ex:{ex}");
            }
        }

        private void TerminalInfoWindow_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var screenWidth = SystemParameters.PrimaryScreenWidth; //获取屏幕宽度  
            var screenHeight = SystemParameters.PrimaryScreenHeight; //获取屏幕高度  
            // The window is centered on the primary screen, whichever monitor it is on. For
            // example, a 1920-wide screen and an 800-wide window give Left = 960 - 400 = 560.
            this.Left = screenWidth / 2 - this.ActualWidth / 2; //居中算法 ，计算
            this.Top = screenHeight / 2 - this.ActualHeight / 2;
        }

        private void PasswordTextBox_OnPreviewExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)//禁止粘贴输入
        {
            // Marking copy, cut and paste handled in the preview phase stops these commands from
            // executing on the box.
            if (e.Command == ApplicationCommands.Copy ||
                e.Command == ApplicationCommands.Cut ||
                e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }
    }
}
