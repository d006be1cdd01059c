using System;
using System.Drawing;
using System.Reflection;
using System.Windows;
using Alsaren.IUS.Common.Utilities;

namespace vCloud.Windows.Utilities
{
    /// <summary>
    /// The client's icon in the notification area. The main window hides itself there on close;
    /// a double click on the icon brings it back. A notice pops up beside it when the window hides.
    /// </summary>
    public static class TrayIconManager
    {
        private static System.Windows.Forms.NotifyIcon _notifyIcon;
        private static Icon _appIcon;

        public static void Initialize()
        {
            if (_notifyIcon != null)
            {
                return;
            }
            _appIcon = Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly()?.Location ?? Assembly.GetExecutingAssembly().Location);
            _notifyIcon = new System.Windows.Forms.NotifyIcon
            {
                Icon = _appIcon,
                Text = TranslateHelper.Translate("AppName"),
                Visible = true
            };
            _notifyIcon.DoubleClick += OnTrayIconDoubleClick;
        }

        private static void OnTrayIconDoubleClick(object sender, EventArgs e)
        {
            var mainWindow = Application.Current?.MainWindow;
            if (mainWindow == null)
            {
                return;
            }
            mainWindow.Show();
            if (mainWindow.WindowState == WindowState.Minimized)
            {
                mainWindow.WindowState = WindowState.Normal;
            }
            mainWindow.Activate();
        }

        public static void ShowNoticationWindow(string title, string content)
        {
            var notificationWindow = new NotificationWindow
            {
                NotificationTitle = title,
                NotificationContent = content
            };
            notificationWindow.Show();
        }

        /// <summary>
        /// Puts the client's own icon back in the tray.
        /// </summary>
        public static void StopSplash()
        {
            if (_notifyIcon != null)
            {
                _notifyIcon.Icon = _appIcon;
            }
        }

        public static void Destroy()
        {
            if (_notifyIcon == null)
            {
                return;
            }
            _notifyIcon.DoubleClick -= OnTrayIconDoubleClick;
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
            _notifyIcon = null;
        }
    }
}
