/*
 * Drives the "my terminals" page: it caches the account manager's terminal list, builds
 * MyTerminalItemViewModel rows from it and filters them by search text. TerminalsChanged replaces
 * the cache and rebuilds all rows, while searching filters the cache by display name without a
 * server call. Rows created by the current account come first, and within each group the newest
 * come first. Scanning a QR code checks the local list, asks the server whether the terminal
 * exists, and opens AddNewTerminalViewModel in the matching mode. RemoveRegisteredEvent detaches
 * this page from the account manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using System.Windows.Media.Media3D;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.Albume;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels.AssignTerminal
{
    public class MyTerminalPageViewModel : BasePageViewModel, IMyTerminalPageViewModel
    {
        private readonly IAccountManager _accountManager;
        private readonly IUIManager _uiManager;
        /// <summary>
        /// Snapshot from the last TerminalsChanged; it is null until that event first fires, so
        /// before then search and the duplicate check see nothing.
        /// </summary>
        private List<TerminalInfo> _terminalInfos;

        private List<MyTerminalItemViewModel> _terminals;

        private string _searchBarText;

        private bool _isTerminalMenuVisible;

        private bool _isVisitorMode;

        public bool IsVisitorMode
        {
            get { return _isVisitorMode; }
            set
            {
                if (_isVisitorMode == value)
                {
                    return;
                }
                _isVisitorMode = value;
                OnPropertyChanged("IsVisitorMode");
            }
        }

        public bool IsTerminalMenuVisible
        {
            get { return _isTerminalMenuVisible; }
            set
            {
                
                if (_isTerminalMenuVisible == value)
                {
                    return;
                }
                _isTerminalMenuVisible = value;
                OnPropertyChanged("IsTerminalMenuVisible");
            }
        }
        public string SearchBarText
        {
            get { return _searchBarText; }
            set
            {
                if (_searchBarText != value)
                {
                    _searchBarText = value;
                    OnPropertyChanged("SearchBarText");

                    // Setting this property re-runs the filter, but OnSearch reads its keyword
                    // from SearchViewModel.SearchBarText, not from this field.
                    OnSearch();
                }
            }
        }

        public List<MyTerminalItemViewModel> Terminals
        {
            get { return _terminals; }
            set
            {
                if (_terminals == value)
                {
                    return;
                }
                _terminals = value;
                OnPropertyChanged("Terminals");
            }
        }
        public PrimarySearchBarViewModel SearchViewModel
        {
            get;
        }
        public ButtonCommand ChangeMenuVisible { get; }

        public ButtonCommand AddCommand { get; }
      
        public MyTerminalPageViewModel()
        {
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _accountManager.TerminalsChanged += OnTerminalChanged;
            _accountManager.RequestFinished += OnRequestFinished;
           
            AddCommand = new ButtonCommand(OnAddCommand, "AddTerminal");
         
            ChangeMenuVisible = new ButtonCommand(ChangeTeriminalMenuVisible,"");
            SearchViewModel = new PrimarySearchBarViewModel(OnSearch);
            // The filter runs on every search-bar text change through this hook, in addition to
            // the callback passed to the search bar.
            SearchViewModel.PropertyChanged += OnSearchTextPropertyChanged;
            IsVisitorMode = _accountManager.IsVisitor;
        }

        public void RemoveRegisteredEvent()
        {
            _accountManager.TerminalsChanged -= OnTerminalChanged;
            // Only the account manager subscriptions are removed here; row handlers are detached
            // when rows are rebuilt.
            _accountManager.RequestFinished -= OnRequestFinished;
        }
       
        private void OnRequestFinished(object sender, bool e)
        {
            // RequestFinished(true) clears IsBusy and RequestFinished(false) sets it.
            IsBusy = !e;
        }

        private void OnSearchTextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SearchBarText")
            {
                OnSearch();
            }
        }

        private void OnSearch()
        {
            string keyword = string.Empty;
            // Null or empty text leaves the keyword as "", and Contains("") is true, so every
            // terminal stays shown.
            if (!string.IsNullOrEmpty(SearchViewModel.SearchBarText))
            {
                keyword = SearchViewModel.SearchBarText;
            }
           
            // An empty or missing cache leaves the current rows untouched.
            if (_terminalInfos != null && _terminalInfos.Any())
            {
                // Case-insensitive substring match: keyword "AB" keeps display name "Lab-01"
                // because both sides are lowercased.
                var filterdTerminals = _terminalInfos.Where(x => x.TerminalDisplayName.ToLower().Contains(keyword.ToLower())).ToList();
               
                ChangeTerminals(filterdTerminals);
            }
        }

        private void OnTerminalChanged(object sender, EventArgs e)
        {
            // ToList copies the manager's terminals into this page's cache; a null list leaves the
            // existing rows as they are.
            _terminalInfos = _accountManager.Terminals?.ToList();
            if (_terminalInfos != null)
            {
                ChangeTerminals(_terminalInfos);
            }
        }

        private void ChangeTerminals(List<TerminalInfo> terminalInfos)
        {
            if (Terminals != null)
            {
                foreach (var myTerminal in Terminals)
                {
                    // Detaching from the old rows keeps discarded rows from still setting this
                    // page's IsBusy.
                    myTerminal.RemoveTermianlEvent -= OnRemoveTermianlEvent;
                }
            }
            var terminalItems = new List<MyTerminalItemViewModel>();
            foreach (var terminalInfo in terminalInfos)
            {
                var myTerminal = new MyTerminalItemViewModel(terminalInfo.Id, terminalInfo.TerminalDisplayName, terminalInfo.OrganizationDisplayName, terminalInfo.CreatorUserId,terminalInfo.CreateTime);
                myTerminal.RemoveTermianlEvent += OnRemoveTermianlEvent;
                terminalItems.Add(myTerminal);
            }

            // Ordering descending on a bool puts true first, so a row this account created long
            // ago precedes another user's newer row; ThenByDescending then puts newer CreateTime
            // first within each group.
            Terminals = terminalItems.OrderByDescending(x => x.IsCreator) .ThenByDescending(x=>x.CreateTime).ToList();
        }

        private void ChangeTeriminalMenuVisible(object o)
        {
            IsTerminalMenuVisible = !IsTerminalMenuVisible;
          
        }

        public void OnScanQrCodeCommand(string dongleId){
            IsTerminalMenuVisible = false;
            SearchTerminalIsExist(dongleId);
        }

       
        private void OnRemoveTermianlEvent(object sender, bool args)
        {
            IsBusy = args;
        }
        //搜索模组是否已经创建
        private async void SearchTerminalIsExist(string terminalName)
        {
            try
            {
                // A name already in the local list stops here with the ExistInTerminalList hint,
                // before any server request.
                if (CheckAssignTerminal(terminalName))
                {
                    _uiManager.ShowHintMessage("ExistInTerminalList");
                    return;
                }
                IsBusy = true;
                var result = await _accountManager.IsTerminalExistingAsync(terminalName);
                IsBusy = false;
                // Exist opens the add page with true as its third argument and NotExist with
                // false; any other result shows the RequestTimeOut hint key.
                switch (result)
                {
                    case CheckResult.Exist:
                        await _uiManager.ShowPageAsync<IAddNewTerminalViewModel>(new AddNewTerminalViewModel(terminalName,true,true), false, true);
                        break;
                    case CheckResult.NotExist:
                        await _uiManager.ShowPageAsync<IAddNewTerminalViewModel>(new AddNewTerminalViewModel(terminalName, true,false), false, true);
                        break;
                    default:
                        _uiManager.ShowHintMessage("RequestTimeOut");
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Create terminal Failed, ex:{ex}");
            }
            finally
            {
                // The finally block also clears IsBusy when the request or opening the page
                // throws.
                IsBusy = false;
            }
        }

        private bool CheckAssignTerminal(string terminalName)
        {
            // Case-insensitive match on Name, not on the display name; with no device list loaded
            // yet nothing matches.
            TerminalInfo terminalInfo = _terminalInfos?.Find(x => x.Name.ToLower() == terminalName.ToLower());
            if (terminalInfo != null)
            {
                return true;
            }
            return false;
        }
        
        private void OnAddCommand(object o)
        {
            IsTerminalMenuVisible = false;
            // Opens the add page with an empty name and false as its second argument, whereas the
            // scan path passes the scanned name and true.
            _uiManager.ShowPageAsync<IAddNewTerminalViewModel>(new AddNewTerminalViewModel(string.Empty, false, true), false, false);
        }
    }
}
