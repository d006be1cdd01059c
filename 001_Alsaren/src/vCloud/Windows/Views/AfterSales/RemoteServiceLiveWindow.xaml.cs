/*
 * Code-behind for a live-view window. It forwards mouse-wheel scrolling from an inner list box to
 * an enclosing one through MouseWheelCommand. It hides the window before base close handling and
 * disposes a RemoteServiceLiveViewModel on closing. On F1 during live playback, it writes the
 * terminal's URL list to a desktop text file.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels;
using vCloud.Windows.Helpers;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.AfterSales
{
    public partial class RemoteServiceLiveWindow
    {
        public RemoteServiceLiveWindow() : base(true, null)
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
            NeedShowOnSecondaryScreen = true;
            MouseWheelCommand = new RelayCommand(OnModeParametersPreviewMouseWheel);
        }

        public ICommand MouseWheelCommand { get; set; }

        private void OnModeParametersPreviewMouseWheel(object e)
        {
            if (!(e is MouseWheelEventArgs args))
                return;

            // This is the nearest ListBox above the element under the wheel; without one, nothing
            // is raised.
            var grid = UIHelper.FindVisualParent<ListBox>(args.OriginalSource as DependencyObject);
            if (grid == null)
                return;

            // Searching from that ListBox finds an enclosing one, which is present only with
            // nested lists.
            var parent = UIHelper.FindVisualParent<ListBox>(grid);
            if (parent != null)
            {
                // A fresh args object copies device, timestamp and delta so the outer list gets
                // its own event, sourced from the inner list.
                var eventArgs = new MouseWheelEventArgs(args.MouseDevice, args.Timestamp, args.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = grid
                };
                parent.RaiseEvent(eventArgs);
            }
            MouseWheelEventArgs args1 = new MouseWheelEventArgs(args.MouseDevice, args.Timestamp, args.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = grid
            };
            // The inner list also gets its own copy, whether or not an outer list exists.
            grid.RaiseEvent(args1);
        }

        protected override void OnClosedRequest(object sender, System.EventArgs eventArgs)
        {
            // Invoke blocks until the window is hidden on its UI thread, so hiding finishes before
            // base close handling.
            this.Dispatcher.Invoke(() =>
            {
                Hide();
            });
            base.OnClosedRequest(sender, eventArgs);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (DataContext is RemoteServiceLiveViewModel viewModel)
            {
                viewModel.Dispose();
            }
        }

        private void ModalWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1 && DataContext is RemoteServiceLiveViewModel rvl)
            {
                //采集URL到桌面
                if (rvl.TerminalPlayer.IsLive)
                {
                    var liveUSManager = AppManager.Instance.GetManager<ILiveUSManager>();
                    var urllist = liveUSManager.GetUrlFromRequest("", rvl.TerminalPlayer.Terminal.Id);
                    // The file is named from the translated VideoLink text plus .txt, and
                    // WriteAllLines overwrites any earlier file on each F1 press.
                    System.IO.File.WriteAllLines(System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory) + @"\" + TranslateHelper.Translate("VideoLink") + ".txt", urllist);
                }
            }

        }
    }
}
