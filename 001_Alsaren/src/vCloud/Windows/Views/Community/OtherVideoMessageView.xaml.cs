/*
 * Code-behind for a received video message view. A right-click opens its context menu. The
 * download item asks for a .mp4 target path, then has the message manager store the video named by
 * the view model's TableId and VideoToken there, and reports success or failure as a hint. The
 * play button opens a playback page only when the source file exists locally.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.Other;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// OtherVideoMessageView.xaml 的交互逻辑
    /// </summary>
    public partial class OtherVideoMessageView : UserControl
    {
        /// <summary>
        /// Fetched once in the constructor and shared by the download and play handlers.
        /// </summary>
        private IUIManager uiManager;

        public OtherVideoMessageView()
        {
            InitializeComponent();
            uiManager = AppManager.Instance.GetManager<IUIManager>();
        }

        private async void MenuItemDownload_OnClick(object sender, RoutedEventArgs e)
        {
            // When DataContext is not this view model, the handler does nothing.
            OtherVideoMessageViewModel vm = this.DataContext as OtherVideoMessageViewModel;
            try
            {
                if (vm != null)
                {
                    SaveFileDialog dialog = new SaveFileDialog();
                    // The default name is a fixed prefix, a 14-digit timestamp, then the unpadded
                    // millisecond count, so 7 ms appends "7" and 250 ms appends "250".
                    string fileName = "杏聆荟" + DateTime.Now.ToString("yyyyMMddHHmmss") + DateTime.Now.Millisecond.ToString();
                    dialog.DefaultExt = ".mp4";
                    dialog.FileName = fileName;
                    dialog.Filter = TranslateHelper.Translate("Video") + " (.mp4)|*.mp4";
                    // ShowDialog returns a nullable bool, and only true continues, so cancelling
                    // stores nothing.
                    var reslut = dialog.ShowDialog();
                    if (reslut == true)
                    {
                        var storeResult = await AppManager.Instance.GetManager<IMessageManager>().StoreMessageVideoToLocalAsync(vm.TableId, vm.VideoToken, dialog.FileName);
                        uiManager.ShowHintMessage(storeResult ? ("SaveVideoSuccess") : ("SaveVideoFail"));
                    }
                }
            }
            catch (Exception exception)
            {
                // Because this handler is async void, exceptions from the dialog or the store are
                // caught and logged here, and no hint is shown.
                Logger.WriteLineError($"OnClickDownload{exception}");
            }
        }

        private void OtherVideoMessageView_OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The context menu is opened from the preview right-button press.
            menu.IsOpen = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (Video.Source != null && File.Exists(Video.Source.LocalPath))
            {
                ChatPlayVideoViewModel playVideoViewModel = new ChatPlayVideoViewModel(Video.Source.ToString());
                uiManager.ShowPageAsync<IChatPlayVideoViewModel>(playVideoViewModel);
                return;
            }
            uiManager.ShowHintMessage("TheVideoHasNotBeenLoadedYet");
        }
    }
}
