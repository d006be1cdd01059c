/*
 * Lets the user pick a PNG or JPEG image as the new account avatar and uploads it on submit.
 * Browsing rejects files over the limit of 4 given to FileHelper.HasExceededMaxFileSize. An
 * accepted file gives a 128x128 thumbnail and the full image bytes to the view model, and its path
 * is kept in _filePath. Submitting uploads that path through the account manager, clears it on
 * success, and then closes the window whatever happened. Browse must run first, or submit only
 * closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.IUS.Common.Client;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Microsoft.Win32;
using System.IO;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels;
using FileHelper = Alsaren.vCloud.Common.Client.Shared.Common.Utilities.FileHelper;

namespace vCloud.Windows.Views.Account
{
    /// <summary>
    /// ChangeAvatarWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChangeAvatarWindow : ModalWindow
    {
        /// <summary>
        /// Path of the last accepted image; null or empty means there is nothing to upload, so
        /// submit only closes the window.
        /// </summary>
        private string _filePath;

        public ChangeAvatarWindow() : base(true, null)
        {
            InitializeComponent();
            CaptionElements = new[] { Header };
        }

        private void OnBrowseImageMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                Filter = $"{TranslateHelper.Translate("ImageMessage")}|*.png;*.jpg;*.jpeg",
                Multiselect = true
            };
            // ShowDialog returns a nullable bool, so comparing with true treats both cancel and
            // null as no selection.
            if (dialog.ShowDialog() == true)
            {
                // FileName holds a single path even when several files are selected.
                var filePath = dialog.FileName;
                // If ViewModel is not an AlterAvatarPageViewMode, the chosen file is ignored.
                if (ViewModel is AlterAvatarPageViewMode viewMode)
                {
                    // An oversized file shows a hint with the limit 4 put into the translated
                    // text, and leaves the view model and _filePath unchanged.
                    if (FileHelper.HasExceededMaxFileSize(filePath, 4))
                    {
                        var uiManager = AppManager.Instance.GetManager<IUIManager>();
                        uiManager?.ShowHintMessage(string.Format(TranslateHelper.Translate("ExceededMaxImageSize"),
                            4));
                        return;
                    }

                    var imageBytes = AppManager.Instance.GetManager<IPlatformManager>().ImageHelper.CreateImageThumbnail(filePath, 128, 128, true);
                    viewMode.SmallAvatarBytes = imageBytes.ToArray();
                    viewMode.Avatar = File.ReadAllBytes(filePath);
                    // The path is stored only after both byte arrays are set, so submit uploads
                    // the same file the view model shows.
                    _filePath = filePath;
                }
            }
        }

        private async void OnClickSubmit(object sender, RoutedEventArgs e)
        {
            try
            {
                // Submit reads the view model from DataContext, while browsing read it from
                // ViewModel.
                if (!string.IsNullOrEmpty(_filePath) && DataContext is AlterAvatarPageViewMode viewMode)
                {
                    try
                    {
                        IAccountManager accountManager = AppManager.Instance.GetManager<IAccountManager>();
                        viewMode.IsBusy = true;
                        // The path is cleared only when the upload returns true. On false or an
                        // exception it stays set, but the window still closes below.
                        if (await accountManager.ChangeAccountAvatarAsync(_filePath))
                        {
                            _filePath = string.Empty;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError($"ChangeAvatarWindow upload avatar failed,ex：{ex}");
                    }
                    finally
                    {
                        // Runs even when the upload throws, so the busy state never stays set.
                        viewMode.IsBusy = false; 
                    }
                }

                // This is an async void handler, so nothing awaits it. The outer catch logs
                // anything thrown here, including from Close, instead of letting it escape.
                Close();
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"changeAvatarWindow OnClickSubmit error :{exception}");
            }
        }
    }
}
