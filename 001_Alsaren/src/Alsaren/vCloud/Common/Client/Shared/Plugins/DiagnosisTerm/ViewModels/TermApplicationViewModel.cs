/*
 * Presents one application of a term category: its items, the distinct summaries among them and
 * any undefined summaries, with search, item creation, renaming and deletion. TermItems and
 * TermItemSummaries hold everything loaded or created. ShowItems and ShowItemSummaries are the
 * lists the UI shows, and each search rebuilds them from the full lists. Changes go to the
 * diagnosis term manager through AddTerm, UpdateTerm and RemoveTerm, using new name-only
 * TermApplication or TermItem objects with ParentName set. The owning category view model supplies
 * the sibling names for the rename check and the parent name.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels
{
    public class TermApplicationViewModel : TermElementViewModel
    {
        TermItemViewModel _selectedItem;
        private readonly IDiagnosisTermManager _termManager;
        private readonly IUIManager _uiManager;

        private readonly TermApplication _application;
        private string _applicationName;
        private readonly TermCategoryViewModel _category;
        private string _newDescription;
        private string _newSummary;
        private string _itemDescriptionSearchKeyword;

        public ObservableCollection<TermItemViewModel> ShowItems { get; private set; }
        public ObservableCollection<TermItemSummaryViewModel> ShowItemSummaries { get; private set; }
        public Collection<TermItemViewModel> TermItems { get; private set; }
        public Collection<TermItemSummaryViewModel> TermItemSummaries { get; private set; }
        public ObservableCollection<UndefinedSummaryViewModel> UnDefinedSummaries { get; private set; }

        public string ApplicationName
        {
            get => _applicationName;
            set
            {
                if (_applicationName != value)
                {
                    // The rename goes to the manager only when there is a previous name, the
                    // application is user-level and the manager can save. If UpdateApplication
                    // refuses, IsEditing is set and the old name is kept. For system-level
                    // applications, or when CanSave is false, the name changes only locally.
                    if (_applicationName != null &&
                        _application.Level == TermElementLevel.User &&
                        _termManager.CanSave &&
                        !UpdateApplication(_applicationName, value))
                    {
                        IsEditing = true;
                        return;
                    }
                    _applicationName = value;
                    OnPropertyChanged(nameof(ApplicationName));
                }
            }
        }

        public TermItemViewModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                // Null is ignored, so when a filter leaves ShowItems empty, FirstOrDefault's null
                // keeps the previous selection instead of clearing it.
                if (value == null)
                {
                    return;
                }
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        public string NewDescription
        {
            get => _newDescription;
            set
            {
                if (_newDescription != value)
                {
                    _newDescription = value;
                    OnPropertyChanged(nameof(NewDescription));
                }
            }
        }

        public string NewSummary
        {
            get => _newSummary;
            set
            {
                if (_newSummary != value)
                {
                    _newSummary = value;
                    OnPropertyChanged(nameof(NewSummary));
                }
            }
        }

        public string ItemDescriptionSearchKeyword
        {
            get => _itemDescriptionSearchKeyword;
            set
            {
                if (_itemDescriptionSearchKeyword != value)
                {
                    _itemDescriptionSearchKeyword = value;
                    // ShowItems is rebuilt before the keyword change is announced.
                    DescriptionSearchKeywordChanged(value);
                    OnPropertyChanged(nameof(ItemDescriptionSearchKeyword));
                }
            }
        }

        public bool HasUndefinedSummary { get; private set; }

        public ButtonCommand CreateItem { get; private set; }

        public ButtonCommand FinishCommand { get; private set; }

        public TermApplicationViewModel(TermApplication applicationInfo, TermCategoryViewModel category) : base(applicationInfo.Level)
        {
            _termManager = AppManager.Instance.GetManager<IDiagnosisTermManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();

            _application = applicationInfo;
            _category = category;
            // Here _applicationName is still null, so the setter skips the rename path and only
            // stores the name and raises the notification.
            ApplicationName = applicationInfo.Name;
            ShowItems = new ObservableCollection<TermItemViewModel>();
            ShowItemSummaries = new ObservableCollection<TermItemSummaryViewModel>();
            TermItems = new Collection<TermItemViewModel>();
            TermItemSummaries = new Collection<TermItemSummaryViewModel>();
            UnDefinedSummaries = new ObservableCollection<UndefinedSummaryViewModel>();
            foreach (var itemInfo in _application.Items)
            {
                var itemVm = new TermItemViewModel(itemInfo, this);
                ShowItems.Add(itemVm);
                TermItems.Add(itemVm);
                // One summary view model is made for each distinct Summary, built from the first
                // item that carries it. For example, items (A,"s1"), (B,"s1") and (C,"s2") give
                // three item view models but only two summary view models.
                if (ShowItemSummaries.All(q => q.Summary != itemInfo.Summary))
                {
                    var summaryVm = new TermItemSummaryViewModel(itemInfo, itemVm);
                    ShowItemSummaries.Add(summaryVm);
                    TermItemSummaries.Add(summaryVm);
                }
            }
            // HasUndefinedSummary is set only here and raises no notification, so it reflects the
            // state at construction.
            if (_application.UnDefinedSummaries != null && _application.UnDefinedSummaries.Count > 0)
            {
                foreach (var unDefinedSummary in _application.UnDefinedSummaries)
                {
                    var unDefinedSummaryViewModel = new UndefinedSummaryViewModel(unDefinedSummary, this);
                    UnDefinedSummaries.Add(unDefinedSummaryViewModel);
                }
                HasUndefinedSummary = true;
            }
            SelectedItem = ShowItems.FirstOrDefault();
            CreateItem = new ButtonCommand(OnCreateItem);
            FinishCommand = new ButtonCommand(OnSelectItemFinish);
        }

        public void LoadTermItemsByKeyword(string keyword)
        {
            ShowItems.Clear();
            // A null or empty keyword shows every item. Otherwise the match is case-insensitive,
            // by upper-casing both sides, on description or summary. For example, "liv" matches
            // "Liver".
            foreach (var item in TermItems.Where(x => string.IsNullOrEmpty(keyword) || x.ItemDescription.ToUpperInvariant().Contains(keyword.ToUpperInvariant()) || x.ItemSummary.ToUpperInvariant().Contains(keyword.ToUpperInvariant())))
            {
                ShowItems.Add(item);
            }

            ShowItemSummaries.Clear();
            // Summaries are filtered on their own Summary text only.
            foreach (var summary in TermItemSummaries.Where(x => string.IsNullOrEmpty(keyword) || x.Summary.ToUpperInvariant().Contains(keyword.ToUpperInvariant())))
            {
                ShowItemSummaries.Add(summary);
            }

            SelectedItem = ShowItems.FirstOrDefault();
        }

        private void DescriptionSearchKeywordChanged(string keyword)
        {
            // 搜索大写
            ShowItems.Clear();
            // Unlike LoadTermItemsByKeyword, this searches descriptions only and leaves
            // ShowItemSummaries as it is.
            foreach (var item in TermItems.Where(x => string.IsNullOrEmpty(keyword) || x.ItemDescription.ToUpperInvariant().Contains(keyword.ToUpperInvariant())))
            {
                ShowItems.Add(item);
            }
            SelectedItem = ShowItems.FirstOrDefault();
        }

        private void OnSelectItemFinish(object o)
        {
            _termManager.FinishSelectedTermItem();
        }

        private async void OnCreateItem(object o)
        {
            // Description and summary are both required, and each missing value gets its own
            // warning.
            if (string.IsNullOrEmpty(NewDescription))
            {
                await _uiManager.ShowMessageBoxAsync("Warning", "InputDescription");
                return;
            }

            if (string.IsNullOrEmpty(NewSummary))
            {
                await _uiManager.ShowMessageBoxAsync("Warning", "InputSummary");
                return;
            }

            // The duplicate check covers the full TermItems and trims existing
            // descriptions but not the new one, so " X" and "X" can both exist.
            if (TermItems.FirstOrDefault(x => x.ItemDescription.Trim() == NewDescription) != null)
            {
                await _uiManager.ShowMessageBoxAsync("Warning", "ExistSameName");
                return;
            }
            var itemInfo = new TermItem(NewDescription, NewSummary, TermElementLevel.User)
            {
                ParentName = ApplicationName
            };
            // The manager is told first, and then the view model is built for the same TermItem
            // object.
            _termManager.AddTerm(itemInfo);
            var itemVm = new TermItemViewModel(itemInfo, this);
            // The new item goes to the front of TermItems only. ShowItems is not touched, so the
            // item appears after the next search rebuilds the shown list.
            TermItems.Insert(0, itemVm);

            // The check looks at the shown summaries, and a new summary view model goes to the
            // front of TermItemSummaries only.
            if (ShowItemSummaries.All(q => q.Summary != itemInfo.Summary))
            {
                TermItemSummaryViewModel itemSummaryViewModel = new TermItemSummaryViewModel(itemInfo, itemVm);
                TermItemSummaries.Insert(0, itemSummaryViewModel);
            }

            // Clearing both inputs readies the form for the next entry.
            NewDescription = string.Empty;
            NewSummary = string.Empty;
        }

        /// <summary>
        /// Returns false to veto a rename, after showing a warning; true lets the ApplicationName
        /// setter store the new name.
        /// </summary>
        private bool UpdateApplication(string oldName, string newName)
        {
            if (string.IsNullOrEmpty(newName))
            {
                _uiManager.ShowMessageBox("Warning", "InputIsEmpty");
                return false;
            }
            // Sibling names are trimmed before comparing, but newName is not.
            if (_category.Applications.FirstOrDefault(x => x.ApplicationName.Trim() == newName) != null)
            {
                _uiManager.ShowMessageBox("Warning", "ExistSameName");
                return false;
            }
            // newName is known to be non-empty here, so this only skips UpdateTerm when oldName is
            // empty, yet still returns true.
            if (!string.IsNullOrEmpty(oldName) && !string.IsNullOrEmpty(newName))
            {
                var oldApplication = new TermApplication(oldName, TermElementLevel.User) { ParentName = _category.CategoryName };
                var newApplication = new TermApplication(newName, TermElementLevel.User) { ParentName = _category.CategoryName };
                _termManager.UpdateTerm(oldApplication, newApplication);
            }

            return true;
        }

        /// <summary>
        /// Only a Yes answer deletes. The term to remove is identified by the current
        /// ApplicationName as a user-level application under this category's name; this view model
        /// is not removed from the category here.
        /// </summary>
        protected override async void OnDelete(object o)
        {
            var result = await _uiManager.ShowMessageBoxAsync("Warning", "ConfirmToDelete", MessageBoxButtonEnum.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                var application = new TermApplication(ApplicationName, TermElementLevel.User) { ParentName = _category.CategoryName };
                _termManager.RemoveTerm(application);
            }
        }
    }
}
