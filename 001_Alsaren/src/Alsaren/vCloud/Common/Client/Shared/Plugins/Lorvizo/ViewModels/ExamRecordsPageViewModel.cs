/*
 * Lets the user pick an exam record to send into a chat. The page lists records from the exam
 * record manager, searches by keyword and filter, and loads more on demand. When a record is
 * selected, it sends an ExamRecordMessageParameter for the chat table given to the constructor and
 * then closes. One filter object is shared by the filter panel, keyword search and paging, so
 * every request goes out with the panel's current settings. Busy state is set through the main
 * dispatcher around each manager call.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Newtonsoft.Json;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Models.Filters;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    public class ExamRecordsPageViewModel : ModalPageViewModel, IExamRecordsPageViewModel
    {
        readonly IExamRecordManager _examRecordManager;
        readonly IPlatformManager _platformManager;
        /// <summary>
        /// Single filter instance: Filter edits it, searches set its Keyword, and paging sets its
        /// StartIndex, all on the same object.
        /// </summary>
        readonly IExamRecordFilter _examRecordFilter;
        private ExamRecord _selectedExamRecord;

        /// <summary>
        /// Chat table the selected record is sent to; assigned only in the constructor.
        /// </summary>
        private string _chatTableId;

        #region Public Properties

        public FilterViewModel Filter { get; }

        public ObservableCollection<ExamRecord> ExamRecords { get; set; }

        public ButtonCommand SearchCommand { get; }

        private string _searchText;

        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                OnPropertyChanged(() => SearchText);
            }
        }

        public ExamRecord SelectedExamRecord
        {
            get => _selectedExamRecord;
            set
            {
                // Reassigning the same record does nothing, and setting null only raises the
                // change notification.
                if (_selectedExamRecord != value)
                {
                    _selectedExamRecord = value;
                    OnPropertyChanged(() => SelectedExamRecord);

                    if (_selectedExamRecord != null)
                    {
                        var messageManager = AppManager.Instance.GetManager<IMessageManager>();
                        string id= _selectedExamRecord.Id;
                        string name = _selectedExamRecord.PatientName;
                        string organizationDescription = _selectedExamRecord.OrgnizationDescription;
                        string terminalDescription = _selectedExamRecord.TerminalDescription;

                        // Each selection sends a message with a freshly generated id and the
                        // record's raw PatientName, then closes the page through CloseCommand.
                        messageManager.SendMessage(new ExamRecordMessageParameter(IdHelper.Generate<string>(), _chatTableId, id, name, organizationDescription, terminalDescription));

                        CloseCommand.Execute(null);
                    }
                }
            }
        }

        public ICommand ShowFilterDetailCommand { get; }

        public ButtonCommand SearchMoreCommand { get; }
        public ICommand FuzzySearchCommand { get; }

        /// <summary>
        /// Raised once a search has replaced the record list, so the list view goes back to its top.
        /// </summary>
        public event EventHandler ExamRecordRefresh;
        #endregion

        public ExamRecordsPageViewModel(string chatTableId)
        {
            _chatTableId = chatTableId;
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _examRecordManager = AppManager.Instance.GetManager<IExamRecordManager>();
            // The cache is cleared before ExamRecords is seeded from the manager's list. The
            // search started at the end is not awaited, so the constructor returns before its
            // results arrive.
            _examRecordManager.ClearCache();

            _examRecordFilter = new ExamRecordFilter {};
            SearchCommand = new ButtonCommand(OnExecuteSearch, "Search");
            SearchMoreCommand = new ButtonCommand(OnExecuteSearchMore, "SearchMore");

            ShowFilterDetailCommand = new RelayCommand(() =>
            {
                Filter.IsVisible = !Filter.IsVisible;
            });
            
            FuzzySearchCommand = new RelayCommand(OnFuzzySearch);
            
            ExamRecords = new ObservableCollection<ExamRecord>(_examRecordManager.ExamRecords);

            // Filter starts hidden; ShowFilterDetailCommand flips its visibility.
            Filter = new FilterViewModel(_examRecordFilter) { IsVisible = false };
            SearchLatestExamRecords();

        }

        private async void OnExecuteSearchMore(object o)
        {
            try
            {
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    IsBusy = true;
                });

                // The paging offset is the number of rows already shown: with 20 rows, the request
                // starts at index 20.
                _examRecordFilter.StartIndex = ExamRecords.Count;
                await _examRecordManager.GetMoreExamReocordsAsync(_examRecordFilter);
                // Reads the manager's ExamRecords rather than a return value, through a ToList
                // snapshot, and appends only ids not yet listed, so overlapping pages add no
                // duplicates.
                foreach (var item in _examRecordManager.ExamRecords.ToList())
                {
                    if (!ExamRecords.Any(r => r.Id == item.Id))
                    {
                        ExamRecords.Add(item);
                    }
                }

            }
            catch (Exception ex)
            {
                // Failures are only logged; rows already in the list stay.
                Logger.WriteLineError($"GetMoreExamReocords failed, ex:{ex}");
            }
            finally
            {
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    IsBusy = false;
                });
            }
        }

        private void OnFuzzySearch()
        {
            // Fuzzy search and the Search button take the same path: SearchText becomes the
            // filter's Keyword and a fresh search runs.
            OnExecuteSearch(null);
        }
        
        private void OnExecuteSearch(object o)
        {
            _examRecordFilter.Keyword = SearchText;

            SearchLatestExamRecords();
        }

        private async void SearchLatestExamRecords()
        {
            try
            {
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    IsBusy = true;
                });

                var exanRecords = await _examRecordManager.GetExamRecordsAsync(_examRecordFilter);
                // The list is cleared only after the await succeeds, so a failed request leaves
                // the old rows in place.
                ExamRecords.Clear();
                foreach (var item in exanRecords)
                {
                    ExamRecords.Add(item);
                }
                ExamRecordRefresh?.Invoke(this, EventArgs.Empty);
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
    }
}
