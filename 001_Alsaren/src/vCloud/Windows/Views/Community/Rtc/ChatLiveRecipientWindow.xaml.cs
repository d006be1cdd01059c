/*
 * Slides the recipient window in from beyond the right edge of the primary screen to its
 * horizontal centre over half a second once loaded, vertically centred in the work area.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace vCloud.Windows.Views.Community.Rtc
{
    public partial class ChatLiveRecipientWindow
    {
        private readonly DoubleAnimation _doubleAnimation;

        public ChatLiveRecipientWindow()
        {
            InitializeComponent();

            CaptionElements = new FrameworkElement[] { Header };
            WindowStartupLocation = WindowStartupLocation.Manual;

            var primaryScreenWidth = SystemParameters.PrimaryScreenWidth;
            var primaryScreenHeight = SystemParameters.WorkArea.Height;

            Left = primaryScreenWidth;
            Top = (primaryScreenHeight - Height) / 2;

            // With a 1920-wide screen and a 400-wide window, Left animates from 1920 to 760.
            _doubleAnimation = new DoubleAnimation(primaryScreenWidth, (primaryScreenWidth - Width) / 2, TimeSpan.FromSeconds(0.5));
        }

        protected override void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            base.OnLoaded(sender, routedEventArgs);

            BeginAnimation(LeftProperty, _doubleAnimation);
        }
    }
}
