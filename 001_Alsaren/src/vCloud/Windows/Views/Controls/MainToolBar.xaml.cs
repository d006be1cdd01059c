/*
 * A toolbar control that keeps its ListBox selection in step with the page the UI manager shows,
 * and toggles the chat and contacts side panels of the MainPageViewModel in its DataContext. Its
 * managers are fetched from AppManager when it is constructed, and its logo image is replaced in
 * the OEM cases. The chat and contacts click handlers first navigate to the chat page when needed.
 * Each then flips its own panel, closes the other, and selects its own list item, so after any
 * click at most one panel is open. ListBox_SelectionChanged then pins the selection while a
 * ChatTableView is shown, or closes both panels when another item is chosen.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using vCloud.Windows.Helpers;
using vCloud.Windows.Views.Community;
using vCloud.Windows.Views.FrontPage;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// MainToolBar.xaml 的交互逻辑
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public partial class MainToolBar : UserControl
    {
        private readonly IUIManager _uiManager;

        private readonly IRemoteDiagnosisManager _remoteDiagnosisManager;

        public MainToolBar()
        {
            InitializeComponent();
            // Managers are resolved once, here, so AppManager must be able to supply them before
            // the toolbar is constructed.
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _remoteDiagnosisManager = AppManager.Instance.GetManager<IRemoteDiagnosisManager>();

            //更换MainToolBar.xaml中LogoImage的Source
            if (OemHelper.IsOemVersion && Alsaren.IUS.Common.Utilities.TranslateHelper.CurrentLanguage == "Chinese")
                LogoImage.Source = new BitmapImage(OemHelper.MainToolBarLogo);

            //更换MainToolBar.xaml中LogoImage的Source
            if (OemHelper.IsCarotid)
                LogoImage.Source = new BitmapImage(OemHelper.MainToolBarLogo);
        }

        /// <summary>
        /// Only a ListBoxItem sender changes the selection; any other sender leaves it as it is.
        /// </summary>
        private void SetSelectedItemForListBox(object sender)
        {
            if (sender is ListBoxItem selectedItem)
                ListBox.SelectedItem = selectedItem;
        }

        /// <summary>
        /// async void because it is an event handler, so an exception after the await is raised on
        /// the dispatcher and never reaches a caller.
        /// </summary>
        private async void OnClickChatView(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is MainPageViewModel viewModel && viewModel.ChatPage != null)
            {
                // Navigation runs whenever the current page is not a ChatTableView, which includes
                // the case where ChatDefaultView is already shown.
                if (!(_uiManager.CurrentMainContentPage is ChatTableView))
                {
                    //进入聊天页面
                    await _uiManager.ShowPageAsync<IChatDefaultViewModel>(null, false);
                }
                // The page is read again after the await, so the toggle only happens if a chat
                // default or table view is now current; otherwise nothing changes.
                switch (_uiManager.CurrentMainContentPage)
                {
                    case ChatDefaultView _:
                    case ChatTableView _:
                        {
                            //当前表格页面可访问
                            viewModel.ChatPage.ChatTab.IsVisible = !viewModel.ChatPage.ChatTab.IsVisible;
                            // Closing contacts after toggling chat keeps at most one panel open.
                            // For example, with contacts open and chat closed, a click sets chat
                            // to true and contacts to false.
                            if (viewModel.ChatPage.ContactsTab.IsVisible)
                            {
                                viewModel.ChatPage.ContactsTab.IsVisible = false;
                            }

                            // Setting the selection fires ListBox_SelectionChanged. Because
                            // chatItem is one of its two exempt items, that handler leaves the
                            // panels as they were set here.
                            ListBox.SelectedItem = chatItem;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Plain menu items only become the selection; closing the panels is left to
        /// ListBox_SelectionChanged.
        /// </summary>
        private void OnToolMenuClick(object sender, MouseButtonEventArgs e)
        {
            SetSelectedItemForListBox(sender);
        }

        /// <summary>
        /// Mirrors OnClickChatView with the roles of ContactsTab and ChatTab swapped.
        /// </summary>
        private async void OnClickContactsView(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is MainPageViewModel viewModel && viewModel.ChatPage != null)
            {
                if (!(_uiManager.CurrentMainContentPage is ChatTableView))
                {
                    //进入聊天页面
                    await _uiManager.ShowPageAsync<IChatDefaultViewModel>(null, false);
                }
                switch (_uiManager.CurrentMainContentPage)
                {
                    case ChatDefaultView _:
                    case ChatTableView _:
                        {
                            //当前表格页面可访问
                            viewModel.ChatPage.ContactsTab.IsVisible = !viewModel.ChatPage.ContactsTab.IsVisible;
                            if (viewModel.ChatPage.ChatTab.IsVisible)
                            {
                                viewModel.ChatPage.ChatTab.IsVisible = false;
                            }

                            // Like chatItem, contactItem is exempt in ListBox_SelectionChanged, so
                            // this selection does not close the panels.
                            ListBox.SelectedItem = contactItem;
                            break;
                        }
                }
            }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (_uiManager.CurrentMainContentPage)
            {
                // While a ChatTableView is current, any selection other than the chat or contacts
                // item is set back to chatItem. That re-enters this handler with an exempt item,
                // so nothing further happens.
                case ChatTableView _
                    when ListBox.SelectedItem != chatItem && ListBox.SelectedItem != contactItem:
                    ListBox.SelectedItem = chatItem;
                    break;
                default:
                    {
                        // On any other page, choosing an item other than chat or contacts closes
                        // both panels. Choosing chat or contacts leaves the panels as the click
                        // handlers set them.
                        if (ListBox.SelectedItem != chatItem && ListBox.SelectedItem != contactItem)
                        {
                            //其他情况关闭聊天侧边栏，联系人侧边栏
                            if (DataContext is MainPageViewModel viewModel && viewModel.ChatPage != null)
                            {
                                // Each tab is checked for null on its own, so a missing tab does
                                // not stop the other from closing.
                                if (viewModel.ChatPage.ChatTab != null)
                                    viewModel.ChatPage.ChatTab.IsVisible = false;

                                if (viewModel.ChatPage.ContactsTab != null)
                                    viewModel.ChatPage.ContactsTab.IsVisible = false;
                            }
                        }

                        break;
                    }
            }
        }

        private void OnClickFrontPageView(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is MainPageViewModel viewModel && viewModel.FrontPage != null)
            {
                // No navigation happens when FrontPageView is already current; otherwise the view
                // model's ClickCommand switches pages, called with a null parameter.
                if (!(_uiManager.CurrentMainContentPage is FrontPageView))
                {
                    viewModel.FrontPage.ClickCommand.Execute(null);
                }
            }
        }
    }
}
