/*
 * Handles the code-behind of a live talking view, where mouse-down on a member list item is
 * intercepted and turned into selection, camera-position and live-visibility calls on the
 * ChatRoomViewModel held in DataContext. When the DataContext arrives, the view sizes itself from
 * the primary screen height. It then subscribes to the remote diagnosis manager's screen-state
 * event and the view model's load-end event, and both route to IsAllScreens, which adjusts the
 * first list item when more than one monitor is present. The subscriptions are removed only when
 * the hosting window closes, and that closing hook exists only after Loaded has run.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
// (no Managers.RemoteDiagnosis namespace: the remote diagnosis manager used here is in Managers.Interfaces)
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Screen = System.Windows.Forms.Screen;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// ChatRTCLiveTalkingView.xaml 的交互逻辑
    /// </summary>
    public partial class ChatRTCLiveTalkingView
    {
        private object _lastSelectedItem = null;
        private DateTime _lastSelectionChangedTime = DateTime.Now;

        /// <summary>
        /// Fetched once in the constructor from the shared AppManager; its event is subscribed in
        /// the DataContext handler and unsubscribed on window closing.
        /// </summary>
        private IRemoteDiagnosisManager _remoteDiagnosisManager;
        /// <summary>
        /// Cached on each DataContext change so the closing and hangup handlers can reach the view
        /// model; null when the DataContext is not a ChatRoomViewModel.
        /// </summary>
        private ChatRoomViewModel _viewModel;

        /// <summary>
        ///     构造函数
        /// </summary>
        public ChatRTCLiveTalkingView()
        {
            InitializeComponent();
            _remoteDiagnosisManager = AppManager.Instance.GetManager<IRemoteDiagnosisManager>();
        }

        /// <summary>
        /// Preview handler for list items that decides selection itself and usually sets e.Handled,
        /// so the ListBox's own mouse-down handling does not also run. Outside an appointment it
        /// only selects; in an appointment the outcome depends on whether SelectedLvie and the
        /// clicked item's DataContext are ChatTerminalViewModel instances.
        /// </summary>
        private void ItemOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ListBoxItem item = sender as ListBoxItem;
                if (item == null) return; 

                ChatRoomViewModel chatRoomViewModel = DataContext as ChatRoomViewModel;
                if (chatRoomViewModel == null)
                    return;

                var list = Helpers.UIHelper.FindVisualParent<ListBox>(item);
                if (!chatRoomViewModel.IsAppointment)
                {
                    //点击同一个先切换到其他画面，再点击切换到其他画面上的相同画面，是显示不正常的，通过block重复点击判断
                    var selectedTerminalViewModel = item.Content as ChatTerminalViewModel;
                    // Returning here leaves the event unhandled and the item unselected by this
                    // handler, so the default mouse-down handling proceeds.
                    if (selectedTerminalViewModel != null && selectedTerminalViewModel.IsBlockSelectedItemPreviewMouseDown)
                    {
                        return;
                    }
                    item.IsSelected = true;
                    e.Handled = true;
                    return;
                }

                //如果是展开的情况下
                if (chatRoomViewModel.SelectedLvie != null)
                {
                    var terminalLiveVideoViewModel = chatRoomViewModel.SelectedLvie as ChatTerminalViewModel;

                    // Case: a terminal is currently expanded and a terminal item is clicked; the
                    // expanded terminal gets OnCameraPositionChanged(true).
                    if (terminalLiveVideoViewModel != null && item.DataContext is ChatTerminalViewModel)
                    {
                        terminalLiveVideoViewModel.OnCameraPositionChanged(true);
                        item.IsSelected = true;
                        e.Handled = true;
                        return;
                    }
                }
                if (!(chatRoomViewModel.SelectedLvie is ChatTerminalViewModel))
                {
                    // Case: no terminal is expanded and a terminal item is clicked; the clicked
                    // terminal gets OnCameraPositionChanged(false).
                    var terminalViewModel = item.DataContext as ChatTerminalViewModel;
                    if (terminalViewModel != null)
                    {
                        item.IsSelected = true;
                        terminalViewModel?.OnCameraPositionChanged(false);
                        var terminalInfo = terminalViewModel.TerminalInfo;
                        // When both terminal live and camera live are enabled, the selected-live
                        // view is left as it is; otherwise, including a null TerminalInfo, it is
                        // hidden through SetSelectedLiveVisibleStatus(false).
                        if (terminalInfo != null && terminalInfo.TerminalLiveEnabled && terminalInfo.CameraLiveEnabled)
                        {
                            e.Handled = true;
                            return;
                        }
                        chatRoomViewModel.SetSelectedLiveVisibleStatus(false);
                        e.Handled = true;
                        return;
                    }
                }
                // Reached only when the clicked item's DataContext is not a ChatTerminalViewModel;
                // if a terminal is expanded, it is told OnCameraPositionChanged(true).
                var chatTerminalViewModel = chatRoomViewModel.SelectedLvie as ChatTerminalViewModel;
                if (chatTerminalViewModel != null)
                {
                    item.IsSelected = true;
                    chatTerminalViewModel?.OnCameraPositionChanged(true);
                    e.Handled = true;
                    return;
                }
                if (!(chatRoomViewModel.SelectedLvie is ChatTerminalViewModel))
                {
                    // Remaining case, with no terminal on either side: remote and local members
                    // hide the selected-live view, and any other item is only selected.
                    var item1 = item.DataContext as ChatTerminalViewModel;
                    if (item1 == null)
                    {
                        item.IsSelected = true;
                        if (item.DataContext is ChatRemoteMemberViewModel)
                        {
                            chatRoomViewModel.SetSelectedLiveVisibleStatus(false);
                        }
                        else if (item.DataContext is ChatLocalMemberViewModel)
                        {
                            chatRoomViewModel.SetSelectedLiveVisibleStatus(false);
                        }
                        e.Handled = true;
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors are logged at info level and swallowed, so a failed switch leaves the
                // click unhandled unless Handled was already set.
                Logger.WriteLineInfo(string.Format("Error happened when switch live view {0} ", exception));
            }
        }

        #region EventHandler

        /// <summary>
        /// Runs on every DataContext change, so each change subscribes both events again for the
        /// current view model.
        /// </summary>
        private void chatLiveRoomView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _viewModel = DataContext as ChatRoomViewModel;
            if (_viewModel != null)
            {
                if (_viewModel.IsAppointment)
                {
                    // Example: with a primary screen height of 1080 this gives 1030 for
                    // appointments and 900 in the else branch; the int cast truncates any
                    // fractional height before the subtraction.
                    g.Height = (int)(System.Windows.SystemParameters.PrimaryScreenHeight) - 50;

                }
                else
                {
                    g.Height = (int)(System.Windows.SystemParameters.PrimaryScreenHeight) - 180;
                }

                _remoteDiagnosisManager.TerminalLiveScreenStateChanged += OnTerminalLiveScreenStateChanged;
                _viewModel.LoadEndChanged += OnLoadEndChanged;
            }
        }

        private void OnLoadEndChanged(object sender, bool e)
        {
            // The bool argument is ignored; load end only triggers a re-check through
            // IsAllScreens.
            IsAllScreens();
        }


        private void OnTerminalLiveScreenStateChanged(object sender, TerminalScreenState e)
        {

            // Any state other than None triggers the re-check, and None is ignored.
            if (e != TerminalScreenState.None)
            {
                IsAllScreens();
            }

        }

        /// <summary>
        /// Acts only with more than one monitor and a non-empty member list, and inspects just the
        /// first list item. If that item is a terminal whose TerminalInfo is null or lacks terminal
        /// or camera live, the terminal is hidden and the selection is set.
        /// </summary>
        private void IsAllScreens()
        {
            try
            {
                if (Screen.AllScreens.Count() <= 1)
                {
                    return;
                }
                if (ChatMemberList.Items.Count <= 0)
                {
                    return;
                }
                var item = ChatMemberList.Items[0];
                var terminalLiveVideoViewModel = item as ChatTerminalViewModel;
                if (terminalLiveVideoViewModel != null)
                {
                    var chatTerminalViewModel = terminalLiveVideoViewModel;
                    //吩咐的情况时,判断属于哪个终端显示
                    if (chatTerminalViewModel.IsFenPing)
                    {
                        var terminalInfo = chatTerminalViewModel.TerminalInfo;
                        if (terminalInfo == null || !terminalInfo.TerminalLiveEnabled || !terminalInfo.CameraLiveEnabled)
                        {
                            ChatMemberList.SelectedValue = ChatMemberList.Items[1];
                            chatTerminalViewModel.OnCameraPositionChanged(false);
                            chatTerminalViewModel.IsVisible = false;
                        }
                    }
                    else
                    {
                        var terminalInfo = chatTerminalViewModel.TerminalInfo;
                        if (terminalInfo == null || !terminalInfo.TerminalLiveEnabled || !terminalInfo.CameraLiveEnabled)
                        {
                            ChatMemberList.SelectedValue = ChatMemberList.Items[0];
                            chatTerminalViewModel.OnCameraPositionChanged(true);
                            chatTerminalViewModel.IsVisible = false;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.WriteLineError(string.Format("IsAllScreens Error:{0}", exception));
            }
        }

        private void ChatMemberList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }


        private void chatLiveRoomView_Loaded(object sender, RoutedEventArgs e)
        {
            // GetWindow needs the view to be inside a window's tree, which holds once Loaded
            // fires, so the closing hook is attached here.
            Window.GetWindow(this).Closing += ChatRTCLiveTalkingView_Closing;
        }

        private void ChatRTCLiveTalkingView_Closing(object sender, CancelEventArgs e)
        {

            // Detaching stops the manager's event and the view model from keeping references to
            // this view after its window closes.
            _remoteDiagnosisManager.TerminalLiveScreenStateChanged -= OnTerminalLiveScreenStateChanged;
            _viewModel.LoadEndChanged -= OnLoadEndChanged;
        }


        private void HangupButton_MouseEnter(object sender, MouseEventArgs e)
        {
            Logger.WriteLineInfo("Hangup button mouse is mouse enter");
        }

        private void HangupButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Logger.WriteLineInfo("Hangup button mouse is mouse up");
        }

        /// <summary>
        /// Hangup passes false to the view model's CloseCommand; without a view model it only logs.
        /// </summary>
        private void HangupButton_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel == null)
            {
                Logger.WriteLineInfo("Hangup button mouse is mouse up");
                return;
            }
            Logger.WriteLineInfo("Hangup button  is clicked");
            _viewModel.CloseCommand.Execute(false);
        }

        #endregion
    }
    /// <summary>
    /// Derives from ListBoxItem without adding any members.
    /// </summary>
    public class AddListBoxItem : ListBoxItem
    {
    }
    public class RemoveListBoxItem : ListBoxItem
    {
    }
}
