/*
 * Shows the group manager's groups as a list of cell view models and narrows that list by a search
 * keyword. The constructor builds a master list, _groups, from the manager's current groups and
 * exposes a collection built from it as Groups. A search replaces Groups with a filtered
 * collection, and clearing the search text restores the full list. Add and remove events from the
 * manager are applied to both lists on the main dispatcher. Dispose detaches both handlers before
 * the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    internal class GroupListPageViewModel : BasePageViewModel, IGroupListPageViewModel, ISearchViewModel
    {
        private readonly IPlatformManager _platformManager;
        private readonly IGroupManager _groupManager;
        /// <summary>
        /// Master list of every group cell. Groups holds either all of these objects or a subset of
        /// them, so a cell removed by reference leaves both lists together.
        /// </summary>
        private readonly List<GroupListCellViewModel> _groups;
        public PrimarySearchBarViewModel SearchViewModel { get;}
        public ObservableCollection<GroupListCellViewModel> Groups { get; private set; }
        public GroupListPageViewModel()
        {
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _groupManager = AppManager.Instance.GetManager<IGroupManager>();
            _groups = _groupManager.Groups.Select(m => new GroupListCellViewModel(m)).ToList();
            Groups = new ObservableCollection<GroupListCellViewModel>(_groups);
            SearchViewModel = new PrimarySearchBarViewModel(GetFilterData);
            SearchViewModel.PropertyChanged += OnPropertyChanged;
            _groupManager.AddressCollectionChanged += OnGroupsChanged;
        }

        private void GetFilterData()
        {
            var keyword = SearchViewModel.SearchBarText;

            // Uses a case-sensitive substring match on the name: with keyword "Team", "Team A" is
            // kept and "team b" is not. A new collection is assigned, so the notification that
            // follows is what makes the view rebind.
            var filterList = _groups.Where(c => c.Name.Contains(keyword)).ToList();
            Groups = new ObservableCollection<GroupListCellViewModel>(filterList);
            OnPropertyChanged(() => Groups);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SearchViewModel.SearchBarText))
            {
                // Only blank text is handled here, and it restores the full list. Non-blank text
                // is filtered through the callback given to the search bar.
                if (string.IsNullOrWhiteSpace(SearchViewModel.SearchBarText))
                {
                    Groups = new ObservableCollection<GroupListCellViewModel>(_groups);
                    OnPropertyChanged(() => Groups);
                }
            }
        }

        private void OnGroupsChanged(object sender, CollectionChangedArgs<LocalGroupAddress> e)
        {
            // Both list updates run through the platform's main dispatcher, so the bound
            // collections are changed on that thread. Adds are applied before removes.
            _platformManager.MainDispatcher.Invoke(() =>
            {
                if (e.AddedItems != null && e.AddedItems.Any())
                {
                    AddGroups(e.AddedItems);
                }

                if (e.RemovedItems != null && e.RemovedItems.Any())
                {
                    RemoveGroups(e.RemovedItems);
                }
            });
        }

        private void AddGroups(IEnumerable<LocalGroupAddress> groupAddresses)
        {
            foreach (var groupAddress in groupAddresses)
            {
                // Skips any group whose Id is already present, so an add event that repeats a
                // known group changes nothing.
                var exist = _groups.FirstOrDefault(u => u.Id == groupAddress.Id);
                if (exist == null)
                {
                    var group = new GroupListCellViewModel(groupAddress);
                    // New groups appear first in both lists. The visible collection gets the
                    // insert whatever keyword is active.
                    _groups.Insert(0, group);
                    Groups.Insert(0, group);
                }
            }
        }

        private void RemoveGroups(IEnumerable<LocalGroupAddress> groupAddresses)
        {
            var newIds = groupAddresses.Select(u => u.Id);

            // Matches by Id and materializes the result first, because removing from _groups while
            // the Where query still enumerates it would throw. A cell that the current filter hid
            // from Groups is simply not found there, and Remove returns false.
            var removedAddresses = _groups.Where(u => newIds.Contains(u.Id)).ToList();

            foreach (var removedAddress in removedAddresses)
            {
                _groups.Remove(removedAddress);
                Groups.Remove(removedAddress);
            }
        }

        public override void Dispose()
        {
            SearchViewModel.PropertyChanged -= OnPropertyChanged;
            _groupManager.AddressCollectionChanged -= OnGroupsChanged;
            base.Dispose();
        }
    }
}
