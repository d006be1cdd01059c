/*
 * Presents a list of exam records as a main-menu tab and handles searching, paging, selection and
 * removal of those records. The constructor gets its managers from AppManager, clears the record
 * cache and subscribes to filter, manager and per-record events. These subscriptions are undone in
 * Dispose. Every search entry point (search command, fuzzy search, filter search, filter internal
 * execution) sets the filter keyword and calls SearchLatestExamRecords, whose result rebuilds
 * ExamRecords in OnSearchExamRecordsDone. ExecuteSearchMore appends only records whose Ids are not
 * yet listed. Selecting a record passes it to the record manager and loads its exam data.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Collections.ObjectModel;
    using global::System.Linq;
    using global::System.Windows.Input;
    using Alsaren.IUS.Common.Log;
    using Alsaren.IUS.Common.Utilities;
    using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
    using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
    using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
    using Alsaren.vCloud.Common.Client.Shared.Managers;
    using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
    using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
    using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
    using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo;
    using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
    using Alsaren.vCloud.Protocol.Infrastructures;

    internal class LorvizoTabViewModel : MainMenuItemViewModel, ILorvizoPageViewModel, ISearchViewModel
    {
        #region Fields

        private readonly IExamRecordManager _examRecordManager;
        private readonly IExamDataManager _examDataManager;
        private readonly IPlatformManager _platformManager;
        private readonly IUIManager _uiManager;
        /// <summary>
        /// Set only on a cart system and null otherwise, which is why Dispose checks it before
        /// unsubscribing.
        /// </summary>
        private readonly IRealTimeVideoManager _realTimeVideoManager;

        private bool _isInShareMode;
        /// <summary>
        /// Reset to false whenever a record's finish or recover operation ends.
        /// </summary>
        private bool _isTodoMenu;
        /// <summary>
        /// On iOS, paging shows progress through this flag; other platforms use IsBusy.
        /// </summary>
        private bool _isLoadingMore;
        /// <summary>
        /// Backing field for the selection; each change is copied to
        /// _examRecordManager.SelectedExamRecord in OnSelectedExamChanged.
        /// </summary>
        private ExamRecordViewModel _selectedExamRecord;
        /// <summary>
        /// The keyword source for searches on PC; other OS types read SearchViewModel.SearchBarText
        /// instead.
        /// </summary>
        private string _searchText;

        #endregion

        #region Properties

        public FilterViewModel Filter { get; }

        /// <summary>
        /// The whole collection instance is replaced after each search, so views must rebind
        /// through the property-changed notification rather than collection-changed events.
        /// </summary>
        public ObservableCollection<ExamRecordViewModel> ExamRecords { get; set; }

        public ButtonCommand SearchCommand { get; }

        /// <summary>
        /// Its IsVisible flag works as a "more pages may exist" marker: searches and paging set it,
        /// and ExecuteSearchMore returns at once while it is false.
        /// </summary>
        public ButtonCommand SearchMoreCommand { get; }

        public ExamRecordDetailViewModel ExamRecordDetail { get; }

        public PrimarySearchBarViewModel SearchViewModel { get; }

        public ICommand ShowFilterDetailCommand { get; }

        public ICommand ShowFilterCommand { get; }

        public bool IsInShareMode
        {
            get { return _isInShareMode; }

            set
            {
                // Notifies only on a real change, while IsTodoMenu and IsLoadingMore notify on
                // every assignment.
                if (value != _isInShareMode)
                {
                    _isInShareMode = value;
                    OnPropertyChanged("IsInShareMode");
                }
            }
        }

        public bool IsTodoMenu
        {
            get { return _isTodoMenu; }

            set
            {
                _isTodoMenu = value;
                OnPropertyChanged("IsTodoMenu");
            }
        }

        public bool IsLoadingMore
        {
            get { return _isLoadingMore; }

            set
            {
                _isLoadingMore = value;
                OnPropertyChanged("IsLoadingMore");
            }
        }

        public ExamRecordViewModel SelectedExamRecord
        {
            get
            {
                return _selectedExamRecord;
            }

            set
            {

                if (_selectedExamRecord != value)
                {
                    // On non-PC platforms a null assignment is ignored, so clearing the list
                    // selection keeps the previous record selected. On PC, null clears it and
                    // passes null on to the manager.
                    if (_platformManager.OSType != OSType.PC && value == null)
                    {
                        return;
                    }

                    _selectedExamRecord = value;
                    OnPropertyChanged("SelectedExamRecord");
                    // OnSelectedExamChanged is async void, so the setter returns before the exam
                    // data has loaded.
                    OnSelectedExamChanged();
                }
            }
        }

        public DownloadStatusViewModel DownloadStatus { get; }

        public string SearchText
        {
            get { return _searchText; }

            set
            {
                _searchText = value;
                OnPropertyChanged<string>(() => SearchText);
            }
        }

        public ICommand FuzzySearchCommand { get; }

        /// <summary>
        /// Raised once a search has replaced the record list, so the list view goes back to its top.
        /// </summary>
        public event EventHandler ExamRecordRefresh;

        /// <summary>
        /// The cart system's local acquisition mode started (true) or ended (false).
        /// </summary>
        public event EventHandler<bool> LocalMiningModeIsRunning;

        #endregion

        #region Ctor

        public LorvizoTabViewModel()
        {
            PluginType = PluginType.Lorvizo;
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _examRecordManager = AppManager.Instance.GetManager<IExamRecordManager>();
            _examDataManager = AppManager.Instance.GetManager<IExamDataManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            // Called before any record is read from the manager.
            AppManager.Instance.GetManager<IReportManager>().LoadDataBeforeShowMainPage();

            // 清空所有检查
            _examRecordManager.ClearCache();

            SearchViewModel = new PrimarySearchBarViewModel(OnFuzzySearch);

            ExamRecordDetail = new ExamRecordDetailViewModel();

            // Built from the manager cache right after ClearCache. Records built here are not
            // subscribed to finish/recover events, unlike those created by searches and paging.
            ExamRecords = new ObservableCollection<ExamRecordViewModel>
                (_examRecordManager.ExamRecords.Select(r => new ExamRecordViewModel(r)));

            // Wraps the manager's own filter object, so changes made in the filter UI are what
            // GetLatestExamRecordsAsync and paging use.
            Filter = new FilterViewModel(_examRecordManager.ExamRecordFilter) { IsVisible = false };
            Filter.SearchHandler += OnSearchHandler;

            // When the filter runs internally, the view resets the filter, searches again and
            // drops the selection.
            _examRecordManager.ExamRecordFilter.InternalExecuted += OnExamRecordFilterInternalExecuted;

            // Records the manager reports as finished are taken out of the visible list.
            _examRecordManager.ExamRecordFinished += ExamRecordManager_ExamRecordFinished;

            // Only a cart system has the live-video manager that knows the local acquisition mode.
            if (AppManager.Instance.GetManager<IClientConfigurationManager>().IsCartSystemVersion)
            {
                _realTimeVideoManager = AppManager.Instance.GetManager<IRealTimeVideoManager>();
                _realTimeVideoManager.LocalMiningModeStateReceived += OnLocalMiningModeStateReceived;
            }

            DownloadStatus = new DownloadStatusViewModel();
            SearchCommand = new ButtonCommand(OnExecuteSearch, "Search");
            SearchMoreCommand = new ButtonCommand(OnExecuteSearchMore, "SearchMore");
            ShowFilterDetailCommand = new RelayCommand(() => { Filter.IsVisible = !Filter.IsVisible; });
            ShowFilterCommand = new RelayCommand(OnExecuteShowFilterPage);
            // FuzzySearchCommand and the search bar callback both go through OnFuzzySearch to the
            // same OnExecuteSearch path as SearchCommand.
            FuzzySearchCommand = new RelayCommand(OnFuzzySearch);
        }

        #endregion

        #region Implement ILorvizoPageViewModel

        /// <summary>
        /// Exceptions from the data load are logged, not rethrown. IsBusy is set and reset only
        /// when LoginSource is PersonalComputer, and the finally block clears it even if the load
        /// fails.
        /// </summary>
        private async void OnSelectedExamChanged()
        {
            try
            {
                // for pc we need reset pbarvalue here
                if (_platformManager.LoginSource == LoginSource.PersonalComputer)
                {
                    IsBusy = true;
                }

                // A null selection is passed on as null through the null-conditional.
                _examRecordManager.SelectedExamRecord = _selectedExamRecord?.ExamRecord;
                // Loads data for the record just stored in the manager, so the assignment must
                // come first.
                await _examDataManager.GetSelectedExamDatasAsync(false);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"terminal datas OnRefresh ex {ex}");
            }
            finally
            {
                if (_platformManager.LoginSource == LoginSource.PersonalComputer)
                {
                    IsBusy = false;
                }
            }
        }

        private void ExamRecordManager_ExamRecordFinished(object sender, ExamRecordFinishedArgs e)
        {
            // The lookup runs on the calling thread; only the removal is marshalled to the main
            // dispatcher. Unknown Ids are ignored.
            var examRecord = ExamRecords.FirstOrDefault(r => r.ExamRecord.Id == e.ExamRecordId);
            if (examRecord != null)
            {
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    ExamRecords.Remove(examRecord);
                });
            }
        }

        #endregion

        #region Methods

        private void OnLocalMiningModeStateReceived(object sender, bool isRunning)
        {
            // Forwards the cart system's acquisition-mode state as this view model's own event,
            // with this object as sender.
            LocalMiningModeIsRunning?.Invoke(this, isRunning);
        }

        private void OnFuzzySearch()
        {
            OnExecuteSearch(null);
        }

        private async void OnExecuteShowFilterPage()
        {
            await _uiManager.ShowPageAsync<IFilterPageViewModel>(Filter, false, true);
        }

        private void OnSearchHandler(object sender, EventArgs e)
        {
            OnExecuteSearch(null);
        }

        /// <summary>
        /// The search is started before the manager selection is cleared. Because
        /// SearchLatestExamRecords is async void, the clear runs while the fetch may still be
        /// pending.
        /// </summary>
        private void OnExamRecordFilterInternalExecuted(object sender, EventArgs eventArgs)
        {
            Filter.ResetCommand.Execute(null);

            SearchCommand.Execute(null);

            _examRecordManager.SelectedExamRecord = null;
        }

        private void OnExecuteSearchMore(object o)
        {
            ExecuteSearchMore();
        }

        /// <summary>
        /// Any exception is logged. The finally block resets the progress flag on success and on
        /// failure alike.
        /// </summary>
        private async void ExecuteSearchMore()
        {
            try
            {
                // Stops paging once the last result showed there are no further pages.
                if (!SearchMoreCommand.IsVisible)
                {
                    return;
                }

                _platformManager.MainDispatcher.Invoke(() =>
                {
                    if (_platformManager.OSType == OSType.IOS)
                    {
                        IsLoadingMore = true;
                    }
                    else
                    {
                        IsBusy = true;
                    }
                });

                // The current list length is the offset of the next page.
                await _examRecordManager.GetMoreExamReocordsAsync(ExamRecords.Count);
                var examRecoreds = _examRecordManager.ExamRecords.ToList();
                // ExamRecords.Count is still the pre-append length here. With a page Count of 20:
                // the manager holds 40 and the list 20, so 40 % 20 == 0 and 40 != 20, and the flag
                // stays visible. If it holds 35, 35 % 20 = 15 and the flag hides. If it still
                // holds 20, nothing new arrived and the flag hides. A Count of 0 throws
                // DivideByZeroException, which is caught and logged.
                SearchMoreCommand.IsVisible = (examRecoreds.Count % _examRecordManager.ExamRecordFilter.Count == 0) && (examRecoreds.Count != ExamRecords.Count);
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    foreach (var examRecord in examRecoreds)
                    {
                        // The manager list includes records already shown, so only Ids not already
                        // listed are added.
                        if (ExamRecords.All(r => r.ExamRecord.Id != examRecord.Id))
                        {
                            var recordViewModel = new ExamRecordViewModel(examRecord)
                            {
                                IsFinished = Filter.ExamRecordState == RecordFilterType.Finished
                            };
                            // Subscribed so that finishing or recovering the record removes it
                            // from the list.
                            RegisterEventsForSelectedRecord(recordViewModel);
                            ExamRecords.Add(recordViewModel);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"GetMoreExamReocords failed, ex:{ex}");
            }
            finally
            {
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    if (_platformManager.OSType == OSType.IOS)
                    {
                        IsLoadingMore = false;
                    }
                    else
                    {
                        IsBusy = false;
                    }
                });
            }
        }

        /// <summary>
        /// Old record view models are unsubscribed before they are dropped, so their status events
        /// no longer reach this view model. The old collection is emptied before the new instance
        /// replaces it.
        /// </summary>
        private void OnSearchExamRecordsDone()
        {
            foreach (ExamRecordViewModel examRecord in ExamRecords)
            {
                UnRegisterEventForSelectedRecord(examRecord);
            }

            ExamRecords.Clear();

            // The new collection is built on the thread that resumed after the await; only the
            // notification and flag updates are marshalled.
            ExamRecords = new ObservableCollection<ExamRecordViewModel>
                (_examRecordManager.ExamRecords.Select(r =>
                {
                    var recordViewModel = new ExamRecordViewModel(r)
                    {
                        IsFinished = Filter.ExamRecordState == RecordFilterType.Finished
                    };
                    RegisterEventsForSelectedRecord(recordViewModel);
                    return recordViewModel;
                }));

            _platformManager.MainDispatcher.Invoke(() =>
            {
                OnPropertyChanged<ObservableCollection<ExamRecordViewModel>>(() => ExamRecords);
                IsBusy = false;

                // A new search resets the finished mark on the detail view from the filter's
                // state, as it does for each record.
                ExamRecordDetail.IsFinished = Filter.ExamRecordState ==
                                              RecordFilterType.Finished;
                // More pages are assumed only when the first page came back full: with Count 20,
                // 20 results show SearchMore and 13 hide it.
                SearchMoreCommand.IsVisible = ExamRecords.Count ==
                                              _examRecordManager.ExamRecordFilter.Count;
            });
            // Raised after the synchronous dispatcher call, so listeners see the new collection.
            ExamRecordRefresh?.Invoke(this, EventArgs.Empty);
        }

        private void OnExecuteSearch(object o)
        {
            if (_platformManager.OSType == OSType.PC)
            {
                _examRecordManager.ExamRecordFilter.Keyword = SearchText;
            }
            else
            {
                _examRecordManager.ExamRecordFilter.Keyword = SearchViewModel?.SearchBarText;
            }
            // Explicit searches pass true; opening the tab passes false.
            SearchLatestExamRecords(true);
        }

        /// <summary>
        /// async void, so callers cannot await it. Failures are logged, and IsBusy is cleared in
        /// finally even when OnSearchExamRecordsDone was never reached.
        /// </summary>
        private async void SearchLatestExamRecords(bool fource)
        {
            try
            {
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    IsBusy = true;
                });

                await _examRecordManager.GetLatestExamRecordsAsync(fource);
                OnSearchExamRecordsDone();
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"SearchLatestExamRecords ex:{ex}");
            }
            finally
            {
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    IsBusy = false;
                });
            }
        }

        /// <summary>
        /// The page is shown first, then the records are refreshed without forcing. Exceptions from
        /// showing the page are logged.
        /// </summary>
        protected override async void OnClickMenuItem(object o)
        {
            try
            {
                await _uiManager.ShowPageAsync<ILorvizoPageViewModel>(this, true, true);
                SearchLatestExamRecords(false);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Show ILorvizoPageViewModel workorder ex :{ex}");
            }
        }

        /// <summary>
        /// The sender is the record view model whose finish or recover ended. A sender of another
        /// type gives null, and removing null leaves the list unchanged.
        /// </summary>
        private void OnExamRecordStatusChangeEnded(object sender, EventArgs e)
        {
            _platformManager.MainDispatcher.Invoke(() =>
            {
                ExamRecords.Remove(sender as ExamRecordViewModel);
                IsBusy = false;
                IsTodoMenu = false;
            });
        }

        private void OnExamRecordStatusChangeStarted(object sender, EventArgs e)
        {
            // Sets IsBusy directly on the raising thread, with no dispatcher call;
            // OnExamRecordStatusChangeEnded clears it.
            IsBusy = true;
        }

        /// <summary>
        /// Must mirror RegisterEventsForSelectedRecord exactly. Finish and recover share the same
        /// start and end handlers.
        /// </summary>
        private void UnRegisterEventForSelectedRecord(ExamRecordViewModel examRecord)
        {
            if (examRecord == null)
            {
                return;
            }

            examRecord.ExamRecordFinishStarted -= OnExamRecordStatusChangeStarted;
            examRecord.ExamRecordFinishEnded -= OnExamRecordStatusChangeEnded;
            examRecord.ExamRecordRecoverStarted -= OnExamRecordStatusChangeStarted;
            examRecord.ExamRecordRecoverEnded -= OnExamRecordStatusChangeEnded;
        }

        private void RegisterEventsForSelectedRecord(ExamRecordViewModel examRecord)
        {
            if (examRecord == null)
            {
                return;
            }

            examRecord.ExamRecordFinishStarted += OnExamRecordStatusChangeStarted;
            examRecord.ExamRecordFinishEnded += OnExamRecordStatusChangeEnded;
            examRecord.ExamRecordRecoverStarted += OnExamRecordStatusChangeStarted;
            examRecord.ExamRecordRecoverEnded += OnExamRecordStatusChangeEnded;
        }

        /// <summary>
        /// Removes every subscription made in the constructor and on the listed records, so
        /// manager, filter and video events no longer reach a disposed instance.
        /// </summary>
        public override void Dispose()
        {
            foreach (var examRecord in ExamRecords)
            {
                UnRegisterEventForSelectedRecord(examRecord);
            }

            ExamRecordDetail.Dispose();
            Filter.Dispose();

            _examRecordManager.ExamRecordFinished -= ExamRecordManager_ExamRecordFinished;
            _examRecordManager.ExamRecordFilter.InternalExecuted -= OnExamRecordFilterInternalExecuted;
            Filter.SearchHandler -= OnSearchHandler;
            if (_realTimeVideoManager != null)
            {
                _realTimeVideoManager.LocalMiningModeStateReceived -= OnLocalMiningModeStateReceived;
            }
        }

        #endregion
    }
}
