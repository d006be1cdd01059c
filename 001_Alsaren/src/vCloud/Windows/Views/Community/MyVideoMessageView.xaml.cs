/*
 * Code-behind for a video message view. Clicking its button opens a playback page for the Video
 * element's source when that source is a local file that exists, and otherwise shows a hint
 * instead.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// MyVideoMessageView.xaml 的交互逻辑
    /// </summary>
    public partial class MyVideoMessageView : UserControl
    {
        public MyVideoMessageView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var uiManager = AppManager.Instance.GetManager<IUIManager>();
            // The source must be an absolute URI before reading LocalPath, because Uri.LocalPath
            // throws on relative URIs.
            if (Video.Source != null && Video.Source.IsAbsoluteUri && File.Exists(Video.Source.LocalPath))
            {
                // The playback view model receives the full URI string, not the local path.
                ChatPlayVideoViewModel playVideoViewModel = new ChatPlayVideoViewModel(Video.Source.ToString());
                uiManager.ShowPageAsync<IChatPlayVideoViewModel>(playVideoViewModel);
                return;
            }
            uiManager.ShowHintMessage("TheVideoHasNotBeenLoadedYet");
        }
    }
}
