using System.Linq;
using System.Windows;

namespace vCloud.Windows
{
    /// <summary>
    /// Base of the client's dialogs and pages shown over another window. The owner is the window
    /// given, else the client's active window when the page is shown; displayCloseButton tells the
    /// window's style whether to draw the close button.
    /// </summary>
    public class ModalWindow : BaseWindow
    {
        public static readonly DependencyProperty DisplayCloseButtonProperty =
            DependencyProperty.Register("DisplayCloseButton", typeof(bool), typeof(ModalWindow), new PropertyMetadata(true));

        public ModalWindow(bool displayCloseButton = true, Window ownerWindow = null)
        {
            DisplayCloseButton = displayCloseButton;
            if (ownerWindow != null)
            {
                Owner = ownerWindow;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
        }

        public bool DisplayCloseButton
        {
            get { return (bool)GetValue(DisplayCloseButtonProperty); }
            set { SetValue(DisplayCloseButtonProperty, value); }
        }

        /// <summary>
        /// False for a page whose caller goes on once it is shown (ReportsWindow), which then shows modelessly.
        /// </summary>
        protected virtual bool ShowsAsDialog => true;

        /// <summary>
        /// A modal window's show ends when it closes (ShowDialog), so an awaited ShowPageAsync returns then, with the
        /// page's result (the log-on, a dialog's Submit); a closed window is left to the base, which only logs.
        /// </summary>
        protected override void DoShow()
        {
            if (sw)
            {
                base.DoShow();
                return;
            }
            if (Owner == null && Application.Current != null && Application.Current.MainWindow != this)
            {
                var activeWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w != this);
                if (activeWindow != null && activeWindow.IsVisible)
                {
                    Owner = activeWindow;
                }
            }
            MaximizeToSecondaryMonitor(this);
            if (ShowsAsDialog)
            {
                ShowDialog();
            }
            else
            {
                Show();
            }
        }
    }
}
