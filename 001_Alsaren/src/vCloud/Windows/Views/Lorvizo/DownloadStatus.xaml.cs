/*
 * Code-behind for a user control that, when clicked while its data context is a
 * DownloadStatusViewModel, opens a fixed-size modal DownloadStatusWindow that shares that same
 * view model.
 */
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace vCloud.Windows.Views.Lorvizo
{
    /// <summary>
    /// Interaction logic for DownloadStatus.xaml
    /// </summary>
    public partial class DownloadStatus : UserControl
    {
        public DownloadStatus()
        {
            InitializeComponent();
        }

        private async void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // With any other data context, or none, the click does nothing.
            if (DataContext is DownloadStatusViewModel viewModel)
            {
                var window = new DownloadStatusWindow
                {
                    ViewModel = viewModel,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ResizeMode = ResizeMode.NoResize
                };

                // ShowDialog blocks this handler until the user closes the window.
                window.ShowDialog();
            }
        }
    }
}
