/*
 * Code-behind for a modal window that lets the user pick one PNG or JPEG file and hands it to the
 * account manager as the cover image of the terminal held by the window's view model. The browse
 * handler does nothing unless the view model is a TerminalInfoPageViewModel. It rejects files over
 * the size limit with a translated hint. Otherwise it starts the upload without waiting for it,
 * and upload errors are only logged.
 */
using System.Windows;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels.AssignTerminal;

namespace vCloud.Windows.Views.Account
{
    /// <summary>
    /// Interaction logic for ChangeCoverImageWindow.xaml
    /// </summary>
    public partial class ChangeCoverImageWindow : ModalWindow
    {
        public ChangeCoverImageWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }

        private void OnClickBrowseImage(object sender, RoutedEventArgs e)
        {
            if (ViewModel is TerminalInfoPageViewModel dataContext)
            {
                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog
                {
                    Filter = $"{TranslateHelper.Translate("ImageMessage")}|*.png;*.jpg;*.jpeg",
                    Multiselect = false
                };
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The limit 2 is passed to FileHelper and also formatted into the hint text,
                    // so both must change together.
                    if (FileHelper.HasExceededMaxFileSize(openFileDialog.FileName, 2))
                    {
                        // If no IUIManager is registered, the null-conditional call skips the
                        // hint, but the file is still rejected.
                        var uiManager = AppManager.Instance.GetManager<IUIManager>();
                        uiManager?.ShowHintMessage(string.Format(TranslateHelper.Translate("ExceededMaxImageSize"), 2));
                        return;
                    }

                    string filePath = openFileDialog.FileName;
                    ChangeCover(filePath, dataContext.TerminalId);
                }
            }
        }

        /// <summary>
        /// The click handler calls this without awaiting it. An exception from fetching the manager
        /// or from the upload is caught and logged here, because an async void method has no caller
        /// that could receive it.
        /// </summary>
        private async void ChangeCover(string file, string terminalId)
        {
            try
            {
                var accountManager = AppManager.Instance.GetManager<IAccountManager>();
                await accountManager.ChangeTermianlCoverAsync(file, terminalId);
            }
            catch (System.Exception ex)
            {
                Logger.WriteLineError($"ChangeCoverImageWindow ChangeCover error :{ex}");
            }
        }
    }
}
