/*
 * Slides the window in from the right edge of the primary screen to its horizontal centre over
 * half a second once it has loaded, keeping it vertically centred in the work area.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// Interaction logic for LiveTalkingReceieverWindow.xaml
    /// </summary>
    public partial class LiveTalkingReceieverWindow
    {
        private readonly DoubleAnimation _doubleAnimation;

        /// <summary>
        /// Initializes the <see cref="LiveTalkingReceieverWindow"/> class.
        /// </summary>
        public LiveTalkingReceieverWindow()
        {
            this.InitializeComponent();
            
            this.CaptionElements = new FrameworkElement[] { this.Header };
            
            this.WindowStartupLocation = WindowStartupLocation.Manual;
            
            double right = SystemParameters.PrimaryScreenWidth;
            double bottom = SystemParameters.WorkArea.Height;
            
            this.Left = right;
            this.Top = (bottom - this.Height) / 2;

            // With a 1920-pixel screen and a 400-pixel-wide window this is 760, so the animation
            // runs from 1920 down to 760.
            double startLeft = (right - this.Width) / 2;
            
            this._doubleAnimation = new DoubleAnimation(right, startLeft, TimeSpan.FromSeconds(0.5));
        }

        protected override void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            base.OnLoaded(sender, routedEventArgs);
            
            // Animates Left from the off-screen start; with the default fill behaviour the window
            // stays at the final position.
            this.BeginAnimation(LeftProperty, this._doubleAnimation);
        }
    }
}
