/*
 * Code-behind for the after-sales system settings modal window. It listens to the view model's
 * ScrollToEnd event and responds by scrolling a ScrollViewer inside the TabControl to the bottom
 * on the main dispatcher. MouseWheelCommand re-raises a wheel event on the ListBox under the
 * pointer and on any ListBox enclosing it, so nested lists can pass scrolling along. On close it
 * cancels the view model's current task, then calls Exit.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels;
using vCloud.Windows.Helpers;

namespace vCloud.Windows.Views.AfterSales
{
    /// <summary>SystemSettingWindow.xaml 的互動邏輯</summary>
    public partial class SystemSettingWindow : ModalWindow
    {
        public ICommand MouseWheelCommand { get; set; }

        /// <summary>Initializes a new instance of the <see cref="SystemSettingWindow" /> class.</summary>
        public SystemSettingWindow()
            : base(true, null)
        {
            this.InitializeComponent();
            this.CaptionElements = new FrameworkElement[] { this.Header };
            this.MouseWheelCommand = new RelayCommand(this.OnMouseWheel);
        }

        /// <inheritdoc />
        protected override void OnViewModelChanged()
        {
            base.OnViewModelChanged();
            if (this.ViewModel is AfterSaleSystemSettingPageViewModel viewModel)
            {
                // Subscribes the new view model's ScrollToEnd event; the matching unsubscribe is
                // in OnViewModelChanging.
                viewModel.ScrollToEnd += this.OnScrollToEnd;
            }
        }

        protected virtual void OnViewModelChanging()
        {
            base.OnViewModelChanging();
            if (this.ViewModel is AfterSaleSystemSettingPageViewModel viewModel)
            {
                viewModel.ScrollToEnd -= this.OnScrollToEnd;
            }
        }

        /// <summary>Called when [view model scroll to end].</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnScrollToEnd(object sender, System.EventArgs e)
        {
            // Visual-tree access must happen on the UI thread, and Invoke blocks the raising
            // thread until the scroll is done.
            AppManager.Instance.GetManager<Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.IPlatformManager>().MainDispatcher.Invoke(() =>
            {
                ScrollViewer scrollViewer = UIHelper.FindVisualChild<ScrollViewer>(this.TabControl);
                if (scrollViewer != null)
                {
                    scrollViewer.ScrollToEnd();
                }
            });
        }

        /// <summary>Called when [mouse wheel].</summary>
        /// <param name="e"></param>
        private void OnMouseWheel(object e)
        {
            // The parameter is the raw MouseWheelEventArgs; anything else is ignored.
            MouseWheelEventArgs e2 = e as MouseWheelEventArgs;
            if (e2 == null)
            {
                return;
            }
            // Starts from the element under the pointer and finds the nearest enclosing ListBox;
            // outside any ListBox nothing happens.
            ListBox currentParent = UIHelper.FindVisualParent<ListBox>(e2.OriginalSource as DependencyObject);
            if (currentParent == null)
            {
                return;
            }
            ListBox parent = UIHelper.FindVisualParent<ListBox>(currentParent);

            if (parent != null)
            {
                // Raised on the outer ListBox with Source set to the inner one, so a list nested
                // inside another list can still scroll the outer one.
                MouseWheelEventArgs arg = new MouseWheelEventArgs(e2.MouseDevice, e2.Timestamp, e2.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = currentParent
                };
                parent.RaiseEvent(arg);
            }

            // A fresh args object is used for each raise, so a Handled flag set during the first
            // raise does not carry into this one.
            MouseWheelEventArgs arg2 = new MouseWheelEventArgs(e2.MouseDevice, e2.Timestamp, e2.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = currentParent
            };
            currentParent.RaiseEvent(arg2);
        }

        protected async override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            if (this.DataContext is AfterSaleSystemSettingPageViewModel settingPageViewModel)
            {
                await settingPageViewModel.CancelCurrentTask();
                await settingPageViewModel.Exit();
            }
        }
    }
}
