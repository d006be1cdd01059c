// Written for the build: the page of IAlsarenDisplayPageViewModel (App.CreateAlsarenDisplayWindow), declared nowhere
// in the first commit. Laid out like CarotidDisplayWindow; holds only what its callers use, and the multi-display panel.
using System.Windows;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer
{
    /// <summary>
    /// The window hosting the Alsaren display panel. The panel switches it to and from full screen.
    /// </summary>
    public partial class AlsarenDisplayWindow : BaseWindow
    {
        public AlsarenDisplayWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[]
            {
                Header
            };
        }

        /// <summary>
        /// Hides the caption and border and covers the screen.
        /// </summary>
        public void ToFullScreenMode()
        {
            Header.Visibility = Visibility.Collapsed;
            WindowStyle = WindowStyle.None;
            WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Shows the caption again; the window stays maximized.
        /// </summary>
        public void ToNormalScreenMode()
        {
            Header.Visibility = Visibility.Visible;
        }
    }
}
