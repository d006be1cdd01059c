/*
 * Code-behind for a modal terminal settings window whose browse handler lets the user pick one
 * image. A file that fails the size check with limit 2 is rejected with a translated hint;
 * otherwise its path goes to the account manager for a cover preview. The handler does nothing
 * unless ViewModel is a TerminalSettingPageViewModel.
 */
using System.Windows;
using System.Windows.Forms;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels.AssignTerminal;

namespace vCloud.Windows.Views.Account
{
    /// <summary>
    /// TerminalSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TerminalSettingWindow : ModalWindow
    {
        public TerminalSettingWindow() : base(true)
        {
            InitializeComponent();
        }

        private void OnClickBrowseImage(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel is TerminalSettingPageViewModel)
            {
                // The filter's description comes from the translated "ImageMessage" string, and
                // its pattern accepts png, jpg and jpeg files.
                var dialog = new OpenFileDialog
                {
                    Filter = TranslateHelper.Translate("ImageMessage") + "|*.png;*.jpg;*.jpeg",
                    Multiselect = false
                };
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    //Limits the size of the upload file
                    if (FileHelper.HasExceededMaxFileSize(dialog.FileName, 2))
                    {
                        // The null-conditional call skips the hint if no UI manager is returned,
                        // but the method returns either way.
                        AppManager.Instance.GetManager<IUIManager>()?.ShowHintMessage(string.Format(
                            TranslateHelper.Translate("ExceededMaxImageSize"), 2));
                        return;
                    }

                    var file = dialog.FileName;
                    ChangeCover(file);
                }
            }
        }

        private void ChangeCover(string file)
        {
            // Hands the chosen path to the account manager.
            AppManager.Instance.GetManager<IAccountManager>().PreviewTermianlCover(file);
        }

    }
}
