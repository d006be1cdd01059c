/*
 * Code-behind for the time-setting dialog. Its constructor makes the UI service's owner window the
 * dialog's owner when one is set, shows the "No" cursor when the FactoryDebug debugShowCursor
 * setting is "1", and registers the window with MonitorConfiguration. UpdateLocation then places
 * the dialog on the secondary monitor.
 */
using System.Windows;
using System.Windows.Input;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Services.StorageVolumeService.Utilities;

namespace Alsaren.Presentation.Shell.SystemSettingModule
{
    /// <summary>
    /// Interaction logic for TimeSettingWindow.xaml
    /// </summary>
    public partial class TimeSettingWindow : Window, ILocationUpdater
    {
        public TimeSettingWindow()
        {
            InitializeComponent();

            var uiService = ServiceManager.Instance.GetService<IUiService>();
            if (uiService.OwnerWindow != null)
            {
                this.Owner = uiService.OwnerWindow;
            }

            if (ResourceManager.AppSettings("FactoryDebug", "debugShowCursor", "0") == "1")
            {
                this.Cursor = Cursors.No;
            }

            MonitorConfiguration.AddWindow(this);

        }

        /// <summary>
        /// Puts the top-left corner 40% across and 20% down the secondary monitor's bounds. For
        /// example, bounds at X=1920, Y=0, 1920 wide and 1080 high give Left 2688 and Top 216. With
        /// no secondary monitor, the position is left unchanged.
        /// </summary>
        void ILocationUpdater.UpdateLocation()
        {
            if (MonitorConfiguration.SecondaryMonitor != null)
            {
                var rect = MonitorConfiguration.SecondaryMonitor.Bounds;
                this.Top = rect.Y + 0.2 * rect.Height;
                this.Left = rect.X + 0.4 * rect.Width;
            }
        }

    }
}
