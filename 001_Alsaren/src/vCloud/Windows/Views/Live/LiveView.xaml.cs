/*
 * Shows a terminal list that scrolls back to the top whenever its view model reports a refresh,
 * and asks the view model for more items once the user scrolls to the very bottom. The view model
 * is taken from DataContext each time the base reports a view-model change. Its ShowMoreCommand is
 * run through the ButtonCommand alias.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using vCloud.Windows.Utilities;
using Command = Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.ButtonCommand;
using System;
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Live
{
    /// <summary>
    /// LiveView.xaml 的交互逻辑
    /// </summary>
    public partial class LiveView
    {
        private TerminalsBaseViewModel _viewModel;

        public LiveView()
        {
            InitializeComponent();
        }


        protected override void OnViewModelChanged()
        {
            base.OnViewModelChanged();
            // A DataContext that is not a TerminalsBaseViewModel leaves _viewModel null, and no
            // refresh handler is attached.
            _viewModel = DataContext as TerminalsBaseViewModel;
            if (_viewModel != null)
            {
                _viewModel.TerminalsRefreshed += OnTerminalRefreshed;
            }
        }

        private void OnTerminalRefreshed(object sender, bool e)
        {
            // The scroll runs through the platform manager's main dispatcher with a blocking
            // Invoke. The bool argument of the event is not used.
            AppManager.Instance.GetManager<IPlatformManager>().MainDispatcher.Invoke(() =>
                                                                                     {
                                                                                         // FindVisualChild searches the list's visual tree
                                                                                         // for its ScrollViewer. If it returns null, nothing
                                                                                         // scrolls.
                                                                                         var scroller =
                                                                                             TerminalList
                                                                                                 .FindVisualChild<
                                                                                                     ScrollViewer>();
                                                                                         scroller?.ScrollToTop();
                                                                                     });
        }

        private void ListBoxScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.OriginalSource is ScrollViewer scroller)
            {
                // A list with nothing to scroll has a ScrollableHeight of 0 and never requests
                // more items.
                if (scroller.ScrollableHeight > 0)
                {
                    // Exact equality is used. With ScrollableHeight 500, an offset of 500 runs
                    // ShowMore and an offset of 499.5 does not.
                    if (scroller.ScrollableHeight.Equals(scroller.VerticalOffset))
                    {
                        if (DataContext is TerminalsBaseViewModel viewModel)
                        {
                            ((Command)viewModel.ShowMoreCommand).Execute(null);
                        }
                    }
                }
            }
        }
    }
}
