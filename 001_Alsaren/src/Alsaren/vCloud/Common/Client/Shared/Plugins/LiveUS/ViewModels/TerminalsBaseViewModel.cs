/*
 * Keeps a paged list of terminal view models that mirrors the ILiveUSManager terminal list, sorted
 * online first and then newest CreateTime first. Refreshes ask the manager to reload, passing the
 * search text as access code. The manager's TerminalsChanged event, ShowMore and successful
 * refreshes all go through UpdateTerminals. UpdateTerminals trims the list to the shown count,
 * merges it into Terminals on the main dispatcher and drops entries that are no longer listed.
 * Mobile-device logins also rebuild the line view models by column count. During a relogin, every
 * terminal is marked offline, and a forced reload follows when it completes. Dispose detaches the
 * three manager event handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels
{
    /// <summary>
    /// Live US(手机版和平板适用)列表ViewModel
    /// </summary>
    public abstract class TerminalsBaseViewModel 
        : LineListViewModel<TerminalsLineViewModel>
        , ISearchViewModel
    {
        #region Internal Properties

        private readonly ILiveUSManager _liveUsManager;
        private readonly IvCloudClientManager _clientManager;
        private readonly IPlatformManager _platformManager;

        /// <summary>
        /// The flat Terminals list shows the manager's list a page at a time; ShowMoreCommand adds the next.
        /// </summary>
        private const int PageSize = 20;
        /// <summary>
        /// Starts at one page, grows by PageSize on each ShowMore and is reset on each refresh; for
        /// example, with 45 terminals the list shows 20, then 40, then all 45, at which point
        /// ShowMore is hidden.
        /// </summary>
        private int _shownCount = PageSize;

        #endregion

        #region Public Properties

        /// <summary>
        /// Raised after every merge done by UpdateTerminals.
        /// </summary>
        public event EventHandler TerminalsUpdated;

        /// <summary>
        /// Raised when a load has listed the first page again (the list view scrolls to its top).
        /// </summary>
        public event EventHandler<bool> TerminalsRefreshed;

        #endregion

        #region Public View Properties

        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                // Setting the same value raises no notification.
                if (_isRefreshing == value) return;
                _isRefreshing = value;
                OnPropertyChanged(() => IsRefreshing);
            }
        }

        private int _columnsNum;
        public int ColumnNums
        {
            get { return _columnsNum; }
            set
            {
                // Setting the same count does nothing, so no reload happens.
                if (_columnsNum == value) return;
                _columnsNum = value;

                // Sorts the manager's whole list rather than only the shown page; a null list
                // stays null.
                var terminals = _liveUsManager.Terminals
                    ?.OrderByDescending(m => m.IsOnline)
                    .ThenByDescending(x => x.CreateTime).ToList();

                ReloadLineViewModels(terminals, value);
            }
        }

        public ObservableCollection<TerminalViewModel> Terminals { get; }

        #endregion

        #region Public ICommands

        public ICommand RefreshTerminalsCommand { get; }
        public ButtonCommand ShowMoreCommand { get; }
        public PrimarySearchBarViewModel SearchViewModel { get; }

        #endregion

        protected TerminalsBaseViewModel()
        {
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _lineItemsSource = new ObservableCollection<TerminalsLineViewModel>();

            _liveUsManager = AppManager.Instance.GetManager<ILiveUSManager>();
            _liveUsManager.TerminalsChanged += OnTerminalsChanged;

            _clientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            _clientManager.AccountRelogining += OnAccountRelogining;
            _clientManager.AccountRelogin += OnAccountRelogin;

            // The command parameter reaches LoadTerminals, where a bool true forces the refresh.
            RefreshTerminalsCommand = new ButtonCommand(LoadTerminals);
            SearchViewModel = new PrimarySearchBarViewModel(SearchTerminals);
            ShowMoreCommand = new ButtonCommand(ShowMoreTerminals, "ShowMore");

            // The first page is filled from the manager's list already held, without waiting on
            // any fetch.
            if (_liveUsManager.Terminals != null
                && _liveUsManager.Terminals.Any())
            {
                var terminalViewModels = _liveUsManager.Terminals
                    .OrderByDescending(m => m.IsOnline)
                    .ThenByDescending(m => m.CreateTime)
                    .Take(_shownCount)
                    .Select(m => new TerminalViewModel(m, false));
                Terminals = new ObservableCollection<TerminalViewModel>(terminalViewModels);
            }
            else
            {
                Terminals = new ObservableCollection<TerminalViewModel>();
            }
        }

        #region ILiveUSManager Events

        private void OnAccountRelogin(object sender, EventArgs e)
        {
            // When a relogin completes, the list is reloaded with forceRefresh set.
            LoadTerminals(true);
        }

        private void OnAccountRelogining(object sender, EventArgs e)
        {
            // Each terminal shows as offline while the relogin runs; the next update restores the
            // real state.
            foreach (var terminal in Terminals)
            {
                terminal.IsTerminalOnline = false;
            }
        }
        
        private void OnTerminalsChanged(object sender, EventArgs e)
        {
            try
            {
                // A null list reaches UpdateTerminals, whose Count access throws; the catch logs
                // the exception and the finally still clears IsRefreshing.
                var terminals = _liveUsManager.Terminals?
                    .OrderByDescending(m => m.IsOnline)
                    .ThenByDescending(m => m.CreateTime).ToList();
                // Line view models are rebuilt only for mobile-device logins, while Terminals is
                // updated on every platform.
                if (_platformManager.LoginSource == Protocol.Infrastructures.LoginSource.MobileDevice)
                {
                    ReloadLineViewModels(terminals, ColumnNums);
                }
                UpdateTerminals(terminals);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"TerminalsBaseViewModel Load Changed Terminals Exception: {ex}");
            }
            finally
            {
                IsRefreshing = false;
            }
        }
        
        private void UpdateTerminals(IList<TerminalInfo> terminals)
        {
            // Computed from the full count before trimming; for example, 25 terminals with 20
            // shown makes it visible, and the list is then cut to 20.
            ShowMoreCommand.IsVisible = terminals.Count > _shownCount;
            terminals = terminals.Take(_shownCount).ToList();
            // New entries are added and reordered first, then anything not in the trimmed list is
            // removed.
            AddNewTerminals(terminals);
            RemoveDeletedTerminals(terminals);
            TerminalsUpdated?.Invoke(this, EventArgs.Empty);
        }

        private void AddNewTerminals(IList<TerminalInfo> terminals)
        {
            // Runs synchronously on the main dispatcher, because Terminals is changed here.
            AppManager.Instance.GetManager<IPlatformManager>().MainDispatcher.Invoke(() =>
            {
                // Each terminal is moved to index i; for example, with [B, A] and a new order [A,
                // C], A moves to 0, giving [A, B], and C is added and moved to 1, giving [A, C,
                // B]. RemoveDeletedTerminals then drops B.
                for (var i = 0; i < terminals.Count; i++)
                {
                    var terminal = terminals[i];
                    var viewModel = Terminals?.FirstOrDefault(m => m.CurrentTerminalInfo.Id == terminal.Id);
                    if (viewModel != null)
                    {
                        // An existing view model keeps its instance; only its online flag is
                        // updated from the new data.
                        viewModel.IsTerminalOnline = terminal.IsOnline;
                    }
                    else
                    {
                        viewModel = new TerminalViewModel(terminal, false);
                        Terminals.Add(viewModel);
                    }

                    var index = Terminals.IndexOf(viewModel);
                    Terminals.Move(index, i);
                }
            });
        }

        private void RemoveDeletedTerminals(IEnumerable<TerminalInfo> terminals)
        {
            AppManager.Instance.GetManager<IPlatformManager>().MainDispatcher.Invoke(() =>
            {
                // Any view model whose id is missing from the trimmed list is removed, including
                // entries pushed past _shownCount.
                var newIds = terminals.Select(m => m.Id);
                var deleteViewModels = Terminals
                    .Where(m => !newIds.Contains(m.CurrentTerminalInfo.Id))
                    .ToList();
                foreach (var deleted in deleteViewModels)
                {
                    Terminals.Remove(deleted);
                }
            });
        }

        #endregion

        #region ICommands Methods

        protected void LoadTerminals(object obj)
        {
            bool forceRefresh = false;
            try
            {
                if (obj != null)
                {
                    // A parameter that is not a bool throws here; the catch logs it and the
                    // refresh continues with false.
                    forceRefresh = (bool)obj;
                }
            }
            catch(Exception ex)
            {
                Logger.WriteLineError($"LoadTerminals ex:{ex}");
            }
            
            RefreshTerminals(forceRefresh);
        }

        protected void SearchTerminals()
        {
            // A search is a non-forced refresh that uses the current search bar text.
            RefreshTerminals(false);
        }

        /// <summary>
        /// The list scrolled to its end: the next page of the manager's list is shown.
        /// </summary>
        private void ShowMoreTerminals(object o)
        {
            // Skipped when no further page exists, a refresh is running, or the manager has no
            // list.
            if (!ShowMoreCommand.IsVisible || IsBusy || _liveUsManager.Terminals == null)
            {
                return;
            }
            _shownCount += PageSize;
            UpdateTerminals(_liveUsManager.Terminals
                .OrderByDescending(m => m.IsOnline)
                .ThenByDescending(m => m.CreateTime).ToList());
        }
        
        private async void RefreshTerminals(bool forceRefresh)
        {
            try
            {
                IsRefreshing = true;
                IsBusy = true;
                // Search stays disabled until the finally block runs.
                SearchViewModel.IsEnabled = false;

                var accessCode = string.Empty;
                // Empty search text leaves the access code empty.
                if (!string.IsNullOrEmpty(SearchViewModel.SearchBarText))
                {
                    accessCode = SearchViewModel.SearchBarText;
                }

                // Reset before the fetch, so a refresh always starts again from the first page.
                _shownCount = PageSize;
                var result = await _liveUsManager.RefreshTerminalsAsync(accessCode, forceRefresh);

                // On failure a hint is shown and the current Terminals are kept.
                if (!result)
                {
                    var uiManager = AppManager.Instance.GetManager<IUIManager>();
                    uiManager.ShowHintMessage("CanNotGetUSListFromServer");
                }
                else if (_liveUsManager.Terminals != null)
                {
                    UpdateTerminals(_liveUsManager.Terminals
                        .OrderByDescending(m => m.IsOnline)
                        .ThenByDescending(m => m.CreateTime).ToList());
                    // Raised only after a successful fetch that produced a non-null list.
                    TerminalsRefreshed?.Invoke(this, true);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"RefreshTerminals ex:{ex}");
            }
            finally
            {
                // These flags are restored whether the fetch succeeded, failed or threw.
                IsRefreshing = false;
                IsBusy = false;
                SearchViewModel.IsEnabled = true;
            }
        }

        #endregion

        #region IDisposable Implemention
        
        public override void Dispose()
        {
            _clientManager.AccountRelogining -= OnAccountRelogining;
            _clientManager.AccountRelogin -= OnAccountRelogin;
            _liveUsManager.TerminalsChanged -= OnTerminalsChanged;
        }

        #endregion
    }
}
