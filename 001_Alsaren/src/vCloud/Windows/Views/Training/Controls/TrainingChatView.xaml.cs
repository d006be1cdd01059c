/*
 * Code-behind for a training chat panel with a chat tab and a members tab, tying scrolling,
 * keyboard and tab events to the view model. The view model from DataContext is tracked in
 * _viewModel, and its send event closes the emoticon popup. Scrolling the message list drives the
 * view model's auto-scroll-to-end flag. On reaching the top, the list loads older messages while
 * keeping the reading position. Member refresh and member paging run only when DataContext is a
 * CourseManagerChatViewModel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using CourseMemberChatViewModel = Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.ChatTablePageViewModel;

namespace vCloud.Windows.Views.Training.Controls
{
    /// <summary>
    ///     TrainingChatView.xaml 的交互逻辑
    /// </summary>
    public partial class TrainingChatView
    {
        private string _scrollGuid = string.Empty;
        /// <summary>
        /// Pending scroll anchor. It is nonzero after older messages are requested and is consumed
        /// by the next ScrollChanged to restore the position.
        /// </summary>
        private double _offset;
        /// <summary>
        /// True while the left button is down over the message list, so leaving the bottom while
        /// dragging turns auto-scroll off; other scroll changes away from the bottom leave the flag
        /// as it is.
        /// </summary>
        private bool _mouseLeftHolding;
        private CourseMemberChatViewModel _viewModel;

        public TrainingChatView()
        {
            InitializeComponent();
        }

        private void UserControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A new DataContext of another type, or null, keeps the old subscription. Switching
            // models unsubscribes first, so only one model's send event is handled.
            if (DataContext is CourseMemberChatViewModel model)
            {
                if (_viewModel != null)
                {
                    _viewModel.MessageSendEvent -= OnMessageSend;
                }
                _viewModel = model;
                _viewModel.MessageSendEvent += OnMessageSend;
            }
        }

        private void OnMessageSend(object sender, SendMessageState e)
        {
            ( EmoticonsPopup).IsOpen = false;
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors inside the tabs, such as the lists;
            // marking those events handled stops them from propagating past this control.
            if (e.Source.GetType() != typeof(TabControl))
            {
                e.Handled = true;
            }
            if (e.AddedItems.Count > 0)
            {
                if (Equals(e.AddedItems[0], MembersTabItem))
                {
                    if( DataContext is CourseManagerChatViewModel model )
                        model.RefreshMembers();
                }
                else if (Equals(e.AddedItems[0], ChatTabItem))
                {
                    // When the chat tab is opened, selects the newest message if there is one,
                    // then gives typing focus to the input box.
                    int count = MessageList.Items.Count;
                    if (count > 0)
                    {
                        MessageList.SelectedIndex = count - 1;
                    }
                    MyEditingTextBox.Focus();
                }
            }
        }

        private async void OnMemberListBoxScrollBarScroll(object sender, ScrollChangedEventArgs e)
        {
            if (e.OriginalSource is ScrollViewer scrollViewer)
            {
                // Requires at least one member, so an empty list does not request more pages.
                if (IsBottomScrollView(scrollViewer) && MembersListBox.Items.Count > 0)
                {
                    if( DataContext is CourseManagerChatViewModel model )
                        model.ShowMoreMembers();
                }
            }
        }

        private bool IsBottomScrollView(ScrollViewer scrollViewer)
        {
            double verticalOffset = scrollViewer.VerticalOffset;
            double viewportHeight = scrollViewer.ViewportHeight;
            double extentHeight = scrollViewer.ExtentHeight;

            // A zero offset never counts as the bottom, so a list that fits without scrolling does
            // not keep asking for more members; the sum must match the extent exactly.
            if (verticalOffset != 0 && verticalOffset + viewportHeight == extentHeight)
            {
                return true;
            }

            return false;
        }

        private void MessageList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.OriginalSource is ScrollViewer scrollViewer)
            {
                // Reaching the exact bottom turns auto-scroll on again.
                if (scrollViewer.VerticalOffset + scrollViewer.ViewportHeight == scrollViewer.ExtentHeight)
                {
                    ScrollViewerAutoToButtomChange(true);
                }
                else if (_mouseLeftHolding)
                {
                    ScrollViewerAutoToButtomChange(false);
                }
                // After older messages were requested, the next change moves the view down by how
                // much the content grew. With _offset at 1 and 300 units added, it scrolls to 301,
                // keeping the previously visible message in place.
                if (_offset > 0)
                {
                    scrollViewer.ScrollToVerticalOffset(_offset + e.ExtentHeightChange);
                    _offset = 0;
                    e.Handled = true;
                }
                else if (scrollViewer.VerticalOffset.Equals(0))
                {
                    // Loads only when the content overflows the viewport, so a short list sitting
                    // at the top does not keep reloading.
                    if (scrollViewer.ExtentHeight > scrollViewer.ViewportHeight)
                    {
                        if (_viewModel != null)
                        {
                            // VerticalOffset is 0 here, so _offset always becomes 1; the minimum
                            // makes it a nonzero flag for the branch above.
                            _offset = scrollViewer.VerticalOffset;
                            if (_offset < 1)
                            {
                                _offset = 1;
                            }
                            _viewModel.RefreshMessagesCommand.Execute();
                        }
                    }
                }
            }
        }

        private void OnTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is TextBox textBox))
            {
                return;
            }
            // Return sends only when the send command is enabled. The key is not marked handled,
            // so the TextBox still receives it.
            if (e.Key == Key.Return && _viewModel != null && _viewModel.SendTextMessageCommand.IsEnabled)
            {
                // Moving focus away first lets a Text binding that updates on lost focus push the
                // typed text to the view model before the command runs; focus is returned
                // afterwards.
                textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                _viewModel.SendTextMessageCommand.Execute();
                textBox.Focus();
            }
        }

        private void EmoticonButtonClick(object sender, RoutedEventArgs e)
        {
            ( EmoticonsPopup).IsOpen = true;
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on both showing and hiding, so the control always reopens on the first tab.
            TabControl.SelectedIndex = 0;
        }

        private void MessageList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _mouseLeftHolding = true;
        }

        private void MessageList_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _mouseLeftHolding = false;
        }

        private void MessageList_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A positive Delta is an upward wheel turn, which stops auto-scroll so new messages do
            // not pull the view back to the end while older ones are being read.
            if (_viewModel?.MessageAutoScrollToEnd == true && e.Delta > 0)
            {
                ScrollViewerAutoToButtomChange(false);
            }
        }

        /// <summary>
        /// Does nothing when no view model is tracked.
        /// </summary>
        private void ScrollViewerAutoToButtomChange(bool value)
        {
            if (_viewModel != null)
            {
                _viewModel.MessageAutoScrollToEnd = value;
            }
        }
    }
}
