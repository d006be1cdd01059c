/*
 * Code-behind for the system-settings window, which reacts to events from its view model by
 * opening side windows: an LCD test window, a user-manual viewer and a modal time-setting dialog.
 * GenerateViewModel creates and wires the view model on its first call. Later calls refresh the
 * existing view model and scroll the visible settings page back to the top. The LCD window is
 * built up front and reused, being hidden rather than closed. The manual window is created on
 * demand and thrown away when it is closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.SystemSettingModule;
using Alsaren.Modules.SystemSettingModule.ViewModels.DateTime;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Controls.Primitives;


namespace Alsaren.Presentation.Shell.SystemSettingModule
    {
        /// <summary>
        /// Interaction logic for SystemSettingWindow.xaml
        /// </summary>
        public partial class SystemSettingWindow : FunctionWindow, IWindow
        {
            /// <summary>
            /// Created in the constructor and reused for every LCD test selection. It is hidden,
            /// not closed, when the selection clears.
            /// </summary>
            private LCDTestWindow _lcdTestWindow;
            /// <summary>
            /// Null while the manual toggle is off. A fresh window is built on each switch from off
            /// to on.
            /// </summary>
            private UserManualWindow _userManualWindow;
            /// <summary>
            /// The view model created by this window. The event handlers read the current
            /// selections and toggles from it.
            /// </summary>
            private SystemSettingWindowViewModel _viewModel;
            /// <summary>
            /// The most recent time dialog, replaced on every popup request. OnWindowClosed closes
            /// it.
            /// </summary>
            private TimeSettingWindow _timeSettingWindow;

            public SystemSettingWindow()
            {
                InitializeComponent();
                _lcdTestWindow = new LCDTestWindow();
            }

            /// <summary>
            /// After the base call, the DataContext decides the path. If it is not yet a
            /// SystemSettingWindowViewModel, a new one is created, its three events are subscribed
            /// and it becomes the DataContext. Otherwise the existing one is refreshed. Because
            /// events are subscribed only on creation, repeated calls do not stack handlers.
            /// </summary>
            public override void GenerateViewModel(object dataContext)
            {
                base.GenerateViewModel(dataContext);
                SystemSettingWindowViewModel viewModel = this.DataContext as SystemSettingWindowViewModel;
                if (viewModel == null)
                {
                    _viewModel = new SystemSettingWindowViewModel();
                    _viewModel.LcdTestUtility.LcdTestSelectedItemChanged += OnLcdTestSelectedItemChanged;
                    _viewModel.ShowManual.IsCheckedChanged += OnShowManualChanged;
                    _viewModel.GeneralPage.Time.PopupTimeSettingWindow += OnPopupTimeSettingWindow;

                    this.DataContext = _viewModel;
                }
                else
                {
                    viewModel.Refresh();

                    // After clicking the system setting window to toggle on, the setting pages are expected to be 
                    // displayed from the very top. Although reassigning viewModel property to datacontext can do 
                    // this as expection, somehow the scrollbar is not return to top. In this case, I have to
                    // explicitly get the scrollviwer to scroll to the top. 
                    TryScrollViewerScrolToTop();
                }
            }

            /// <summary>
            /// Mirrors the ShowManual toggle. Checked shows the window, creating it if needed.
            /// Unchecked closes it and drops the reference, because a closed WPF window cannot be
            /// shown again.
            /// </summary>
            private void OnShowManualChanged(object sender, EventArgs e)
            {
                if (_viewModel.ShowManual.IsChecked)
                {
                    if (_userManualWindow == null)
                    {
                        _userManualWindow = new UserManualWindow();
                    }
                    _userManualWindow.Show();
                }
                else
                {
                    if (_userManualWindow != null)
                    {
                        _userManualWindow.Close();
                        _userManualWindow = null;
                    }
                }
            }

            /// <summary>
            /// A null or empty SelecteValue hides the test window. Otherwise the selected item "Sub
            /// Pixel Font" shows the subPixel element, and any other item treats the value as an
            /// image URI that fills noramlFill.
            /// </summary>
            private void OnLcdTestSelectedItemChanged(object sender, EventArgs e)
            {
                string value = _viewModel.LcdTestUtility.SelecteValue;
                if (!string.IsNullOrEmpty(value))
                {
                    if (_lcdTestWindow == null)
                    {
                        _lcdTestWindow = new LCDTestWindow();
                    }
                    if (string.Equals(_viewModel.LcdTestUtility.SelectedItem, "Sub Pixel Font"))
                    {
                        _lcdTestWindow.subPixel.Visibility = Visibility.Visible;
                        _lcdTestWindow.noramlFill.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        // The value is parsed as a relative or absolute URI, and a new bitmap
                        // brush is built on every selection change.
                        _lcdTestWindow.noramlFill.Fill = new ImageBrush { ImageSource = new BitmapImage(new Uri(value, UriKind.RelativeOrAbsolute)) };
                        _lcdTestWindow.subPixel.Visibility = Visibility.Hidden;
                        _lcdTestWindow.noramlFill.Visibility = Visibility.Visible;
                    }
                    _lcdTestWindow.Show();
                }
                else
                {
                    if (_lcdTestWindow != null)
                    {
                        // Hidden, not closed, so that the same instance can be shown again on the
                        // next selection.
                        _lcdTestWindow.Visibility = Visibility.Hidden;
                    }
                }
            }

            /// <summary>
            /// Scrolls to the top on every visibility change, whether the viewer is being shown or
            /// hidden.
            /// </summary>
            private void ScrollViewer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
            {
                var scrollViewer = sender as ScrollViewer; // IsVisibleChanged event only registered for AlsarenScrollViewer in xaml.
                if (scrollViewer != null)
                {
                    scrollViewer.ScrollToTop();
                }
            }

            /// <summary>
            /// Walks from the tab control's PART_ItemsHolder grid to the first ContentPresenter
            /// under it. It then looks for the element named Content_ScrollViewer inside the
            /// ContentTemplate applied to that presenter. It returns false at the first step that
            /// finds nothing, and GenerateViewModel ignores the result.
            /// </summary>
            private bool TryScrollViewerScrolToTop()
            {
                // Now the WPF ItemContents is cacheable with VirtualizationMode setting to recycling.
                // So the below method with check the visual tree by get the selected tabitem.
                // GetItems from ItemsSource can not to use.
                var itemHolder = systemSettingTabControl.Template.FindName("PART_ItemsHolder", systemSettingTabControl) as Grid;

                if (itemHolder == null)
                {
                    return false;
                }
                var itemPresenter = FindVisualChild<ContentPresenter>(itemHolder);

                if (itemPresenter == null)
                {
                    return false;
                }

                var scrollViewer = systemSettingTabControl.ContentTemplate.FindName("Content_ScrollViewer", itemPresenter) as ScrollViewer;
                if (scrollViewer == null)
                {
                    return false;
                }
                scrollViewer.ScrollToTop();

                return true;
            }

            /// <summary>
            /// Depth-first, pre-order search that checks each child before descending into it, so
            /// the first match in child order wins. The start object itself is never tested, and
            /// null is returned when nothing matches.
            /// </summary>
            private TChildItem FindVisualChild<TChildItem>(DependencyObject obj) where TChildItem : DependencyObject
            {
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    var child = VisualTreeHelper.GetChild(obj, i);

                    if (child != null && child is TChildItem)
                        return (TChildItem)child;


                    var childOfChild = FindVisualChild<TChildItem>(child);

                    if (childOfChild != null)
                        return childOfChild;
                }

                return null;
            }

            /// <summary>
            /// The time field's enter command opens the time dialog over a fresh snapshot of the clock;
            /// its confirm or close command ends in OnWindowClosed.
            /// </summary>
            private void OnPopupTimeSettingWindow(object sender, EventArgs e)
            {
                var timeSettingViewModel = new TimeSettingViewModel("TimeSetting");
                timeSettingViewModel.WindowClosed += OnWindowClosed;
                _timeSettingWindow = new TimeSettingWindow { DataContext = timeSettingViewModel };
                // Blocks until the dialog closes, either through OnWindowClosed when the view
                // model raises WindowClosed or by the user.
                _timeSettingWindow.ShowDialog();
            }

            /// <summary>
            /// Closing the stored dialog ends the ShowDialog call in OnPopupTimeSettingWindow. The
            /// null check covers a close request that arrives before any dialog was created.
            /// </summary>
            private void OnWindowClosed(object sender, EventArgs eventArgs)
            {
                if (_timeSettingWindow != null)
                {
                    _timeSettingWindow.Close();
                }
            }
        }

    }
