/*
 * Modal playback window that fixes its size at 800 by 600, centres itself on the primary screen
 * when built, and disposes its player when closed.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// Interaction logic for ChatPlayVideoWindow.xaml
    /// </summary>
    public partial class ChatPlayVideoWindow : ModalWindow
    {
        public ChatPlayVideoWindow()
                : base(true, null)
        {
            InitializeComponent();
	
	        double height = SystemParameters.FullPrimaryScreenHeight;
	        double width  = SystemParameters.FullPrimaryScreenWidth;
            this.Width  = 800;
            this.Height = 600;

            // For example, a 1920 by 1040 screen area gives Top (1040-600)/2 = 220 and Left
            // (1920-800)/2 = 560.
            Top = ((height) - (this.Height))/2;
            Left = ((width) - (this.Width))/2;
        }
        
        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
        
        private void Video_MediaEnded(object sender, RoutedEventArgs e)
        {

        }

        private void Video_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {


        }

        private void Video_Loaded(object sender, RoutedEventArgs e)
        {

        }

        protected override void OnClosed(EventArgs e)
        {
            // The null check lets closing finish even when no player exists; it runs before
            // base.OnClosed raises Closed.
            coursePlaybackPlayer?.Dispose();

            base.OnClosed(e);
        }
    }
}
