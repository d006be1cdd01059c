/*
 * Shared base for community pages that carry a search bar plus buttons for group chats, adding
 * friends and creating groups. Each SearchBarText change calls the subclass's FilterData, and
 * FilterData is also handed to the search bar as its own callback, so subclasses only implement
 * the filtering. Every command opens a page through the UI manager fetched once in the
 * constructor. Dispose unhooks the search-bar handler after the base dispose has run.
 */
using Alsaren.IUS.Common.Log;
using System;
using System.ComponentModel;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    public abstract class CommunityViewModelBase : ViewModel, ISearchViewModel
    {
        public PrimarySearchBarViewModel SearchViewModel { get; } 
        public ICommand GroupChatCommand { get;  }
        public ICommand AddFriendCommand { get; }

        public ICommand CreateGroupChatCommand { get;  }

        protected IUIManager UIManager { get; }

        protected CommunityViewModelBase()
        {
            IsVisible = false;
            UIManager = AppManager.Instance.GetManager<IUIManager>();

            SearchViewModel = new PrimarySearchBarViewModel(FilterData);
            GroupChatCommand = new ButtonCommand(OnStartGroupChat);
            AddFriendCommand = new RelayCommand(OnAddFriend);
            CreateGroupChatCommand = new RelayCommand(OnCreateChatGroup);

            // Dispose removes this handler again, so the two must stay paired.
            SearchViewModel.PropertyChanged += OnSearchTextPropertyChanged;
        }

        private void OnSearchTextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PrimarySearchBarViewModel.SearchBarText))
            {
                FilterData();
            }
        }

        /// <summary>
        /// The handler is async void, so no caller can observe a failure; exceptions from opening
        /// the page are caught and logged here instead.
        /// </summary>
        private async void OnCreateChatGroup()
        {
            try
            {
                await UIManager.ShowPageAsync<IAddGroupMemberPageViewModel>(new AddGroupMemberPageViewModel(), false, false);
            }
            catch (Exception ex)
            {
                 Logger.WriteLineError($"OnCreateChatGroup ex:{ex}");
            }
        }

        private async void OnStartGroupChat(object obj)
        {
            await UIManager.ShowPageAsync<IGroupListPageViewModel>(new GroupListPageViewModel(), false, true);
        }

        private async void OnAddFriend()
        {
            try
            {
                await UIManager.ShowPageAsync<Interfaces.IAddFriendsPageViewModel>(new AddFriendsPageViewModel(), false, false);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"OnAddFriend ex:{ex}");
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            SearchViewModel.PropertyChanged -= OnSearchTextPropertyChanged;
        }

        /// <summary>
        /// Runs on every SearchBarText change and also whenever PrimarySearchBarViewModel invokes
        /// the callback it was given.
        /// </summary>
        protected abstract void FilterData();

    }
}
