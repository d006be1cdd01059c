/*
 * Lets the user pick a terminal cover image and passes it to the account manager for preview. The
 * click handler filters and size-checks the chosen file before calling ChangeCover, which logs
 * manager failures rather than rethrowing them.
 */
using System;
using System.Windows;
using vCloud.Windows.Views.Controls;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels.AssignTerminal;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using System.Windows.Forms;
using Alsaren.IUS.Common.Utilities;

namespace vCloud.Windows.Views.Account
{
    public partial class ChangeTerminalInfoWindow
    {
        public ChangeTerminalInfoWindow() : base(true, null)
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }

        private void OnClickBrowseImage(object sender, RoutedEventArgs e)
        {
            // With any other view model, or a null one, the click does nothing.
            if (this.ViewModel is TerminalInfoPageViewModel viewModel)
            {
                var fileDialog = new OpenFileDialog()
                {
                    Filter = TranslateHelper.Translate("ImageMessage") + "|*.png;*.jpg;*.jpeg",
                    Multiselect = false
                };
                if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The limit 2 is used in both the check and the hint text, so keep the two
                    // equal; an oversize file shows the hint and skips the preview.
                    if (FileHelper.HasExceededMaxFileSize(fileDialog.FileName, 2))
                    {
                        AppManager.Instance.GetManager<IUIManager>()?.ShowHintMessage(string.Format(TranslateHelper.Translate("ExceededMaxImageSize"), 2));
                        return;
                    }
                    var file = fileDialog.FileName;
                    ChangeCover(file);


                }


            }
        }


        async void ChangeCover(string file)
        {
            // Nothing is awaited, so the preview call runs synchronously on the caller's thread.
            try
            {
                AppManager.Instance.GetManager<IAccountManager>().PreviewTermianlCover(file);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"ChangeTerminalInfoWindow ChangeCover error :{ex}");
            }
        }
    }
}
