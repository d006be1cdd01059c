/*
 * Hosts a terminal chooser whose data context, when it is a ChooseTerminalPageViewModel, has its
 * terminals initialized after the window loads and uninitialized after it closes.
 */
using System;
using System.Windows;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using vCloud.Windows.Utilities;

namespace vCloud.Windows.Views.Live
{
    public partial class LiveTerminalsWindow
    {
        public LiveTerminalsWindow() : base(true)
        {
            InitializeComponent();

            CaptionElements = new FrameworkElement[] { Header };
        }

        protected override void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            base.OnLoaded(sender, routedEventArgs);
            (DataContext as ChooseTerminalPageViewModel)?.InitTerminals();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            (DataContext as ChooseTerminalPageViewModel)?.UnInitTerminals();
        }
    }
}
