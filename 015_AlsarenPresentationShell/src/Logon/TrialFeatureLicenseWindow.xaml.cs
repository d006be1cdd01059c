/*
 * Shows a message in a window whose placement depends on the monitor setup. The constructor fills
 * in the text and registers the window through MonitorConfiguration.AddWindow. The explicit
 * ILocationUpdater.UpdateLocation member does the positioning. With a secondary monitor the window
 * snaps to that monitor's top-left corner. Otherwise it uses a stored position and switches to a
 * bordered, non-topmost, non-touch look.
 */
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Services.StorageVolumeService.Utilities;

namespace Alsaren.Presentation.Shell.Logon
{
    /// <summary>
    /// Interaction logic for TrialFeatureLicenseWindow.xaml
    /// </summary>
    public partial class TrialFeatureLicenseWindow : ILocationUpdater
    {
        public TrialFeatureLicenseWindow(string message)
        {
            InitializeComponent();
            // messageTextBlock exists only after InitializeComponent has loaded the XAML, so the
            // text is assigned after that call.
            messageTextBlock.Text = message;
            MonitorConfiguration.AddWindow(this);
        }

        void ILocationUpdater.UpdateLocation()
        {
            if (MonitorConfiguration.SecondaryMonitor != null)
            {
                var loc = MonitorConfiguration.SecondaryMonitor.Bounds;
                this.Top = loc.Y;
                this.Left = loc.X;
            }
            else
            {
                // Both coordinates are read as strings that default to "0". int.Parse throws if a
                // stored value is not a whole number.
                var left = ResourceManager.AppSettings("TouchWindowPos", "Left", "0");
                var top = ResourceManager.AppSettings("TouchWindowPos", "Top", "0");
                this.Left = int.Parse(left);
                this.Top = int.Parse(top);
                WindowStyle = WindowStyle.ThreeDBorderWindow;
                Topmost = false;
                SetValue(Controls.Primitives.AlsarenScrollViewer.SupportTouchProperty, false);
            }
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
