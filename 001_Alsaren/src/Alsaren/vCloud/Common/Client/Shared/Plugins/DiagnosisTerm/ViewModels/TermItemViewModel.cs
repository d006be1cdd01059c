/*
 * Represents one term item, identified within its parent application by its description and
 * summary. For user-level items, edits made through the ItemDescription and ItemSummary setters
 * are sent to the diagnosis term manager as an old/new TermItem pair. Selection toggles add the
 * item to or remove it from the manager's selected set, and deletion asks for confirmation first.
 * ItemText shows the summary or the description depending on the manager's IsDescription flag.
 * Editing in a separate window goes through TermItemEditorWindowViewModel, which writes back
 * through these same setters.
 */
using System.Linq;
using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels {
    public class TermItemViewModel : TermElementViewModel {
        #region Fields
        private readonly TermApplicationViewModel _application;
        private readonly IDiagnosisTermManager _termManager;
        private readonly IUIManager _uiManager;
        private readonly TermItem _termItem;
        private string _itemSummary;
        private bool _isSelected;
        private string _itemDescription;
        #endregion

        #region Properties
        /// <summary>
        /// The flag is read from the manager on every get. A change of IsDescription on its own
        /// raises no ItemText notification here.
        /// </summary>
        public string ItemText {
            get {
                if(!_termManager.IsDescription)
                    return ItemSummary;
                else return ItemDescription;
            }
        }

        public string ItemSummary {
            get => _itemSummary;
            set {
                if(_itemSummary != value) {
                    // EditItem is made after the initial load, so loading persists nothing.
                    if(EditItem != null) {
                        // Unlike the description, a summary change is stored even when
                        // UpdateItemSummary skips the update for an empty value, so a blank
                        // summary is kept only in memory.
                        if(_termItem.Level == TermElementLevel.User && _termManager.CanSave) {
                            UpdateItemSummary(_itemSummary, value);
                        }
                    }

                    _itemSummary = value;

                    OnPropertyChanged("ItemSummary");
                    OnPropertyChanged("ItemText");
                }
            }
        }

        public bool IsSelected {
            get => _isSelected;
            set {
                if(_isSelected != value) {
                    _isSelected = value;

                    // The manager's selection follows this flag. Each change adds or removes the
                    // TermItem record given at construction.
                    if(_isSelected)
                        _termManager.AddSelectedTermItem(_termItem);
                    else    
                        _termManager.RemoveSelectedTermItem(_termItem);

                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public string ItemDescription {
            get => _itemDescription;
            set {
                if (_itemDescription != value) {
                    // A null old description means the first load. After that, a failed check
                    // keeps the old text, raises no notification and reopens editing.
                    if (_itemDescription != null) {
                        if (_termItem.Level == TermElementLevel.User && _termManager.CanSave) {
                            if (!UpdateItemDescription(_itemDescription, value)) {
                                IsEditing = true;

                                return;
                            }
                        }
                    }

                    _itemDescription = value;

                    OnPropertyChanged("ItemDescription");
                    OnPropertyChanged("ItemText");
                }
            }
        }
        #endregion

        #region Commands
        public ButtonCommand EditItem { get; private set; }
        public ButtonCommand DeleteItem { get; private set; }
        #endregion

        #region Constructors
        public TermItemViewModel(TermItem itemInfo, TermApplicationViewModel application) : base(itemInfo.Level) {
            _termManager = AppManager.Instance.GetManager<IDiagnosisTermManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();

            _termItem = itemInfo;
            _application = application;

            // The description is assigned before the summary: its setter skips persistence while the
            // old description is null, the summary's until EditItem is made below. The summary is
            // not known yet while the description loads.
            ItemDescription = itemInfo.Description;
            ItemSummary = itemInfo.Summary;

            EditItem = new ButtonCommand(OnEditItem);
            DeleteItem = new ButtonCommand(OnDeleteItem);

            EditItem.IsVisible = IsUserdefined;
            DeleteItem.IsVisible = IsUserdefined;

        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns false after a warning when the new description is empty or already used.
        /// Otherwise it asks the manager to replace the old item with one that carries the new
        /// description, the current summary, and the application's name as ParentName.
        /// </summary>
        private bool UpdateItemDescription(string oldDescription, string newDescription) {
            if(string.IsNullOrEmpty(newDescription)) {
                _uiManager.ShowMessageBox("Warning", "InputIsEmpty", MessageBoxButtonEnum.Ok);

                return false;
            }

            // The duplicate check trims only the existing descriptions, and covers the full
            // TermItems, items hidden by the keyword filter too.
            if(_application.TermItems.FirstOrDefault(x => x.ItemDescription.Trim() == newDescription) != null) {
                _uiManager.ShowMessageBox("Warning", "ExistSameName", MessageBoxButtonEnum.Ok);

                return false;
            }

            if(!string.IsNullOrEmpty(oldDescription) && !string.IsNullOrEmpty(newDescription))
                _termManager.UpdateTerm(new TermItem(oldDescription, _itemSummary, TermElementLevel.User) { ParentName = _application.ApplicationName }, new TermItem(newDescription, _itemSummary, TermElementLevel.User) { ParentName = _application.ApplicationName });

            return true;
        }

        /// <summary>
        /// The item is identified by its current description. For "Rash" with the summary changed
        /// from "A" to "B", the manager receives (Rash, A) and (Rash, B).
        /// </summary>
        private void UpdateItemSummary(string oldSummary, string newSummary) {
            if(!string.IsNullOrEmpty(newSummary))
                _termManager.UpdateTerm(new TermItem(_itemDescription, oldSummary, TermElementLevel.User) { ParentName = _application.ApplicationName },
                                            new TermItem(_itemDescription, newSummary, TermElementLevel.User) { ParentName = _application.ApplicationName });

        }
        #endregion

        #region Event Handlers
        private void OnEditItem(object o) {
            var termItemEditorWindowViewModel = new TermItemEditorWindowViewModel(this);
            // The editor page is started without being awaited. Any changes come back later
            // through the ItemDescription and ItemSummary setters.
            _uiManager.ShowPageAsync<ITermItemEditorWindowViewModel>(termItemEditorWindowViewModel);
        }

        private void OnDeleteItem(object o) {
            RemoveTermItem();
        }

        /// <summary>
        /// The inherited Delete command and DeleteItem both lead to the same confirmed removal.
        /// </summary>
        protected override void OnDelete(object o) {
            RemoveTermItem();
        }

        private async void RemoveTermItem() {
            var result = await _uiManager.ShowMessageBoxAsync("Warning", "ConfirmToDelete", MessageBoxButtonEnum.YesNo);

            if(result == MessageBoxResult.Yes) {
                // The removal key is rebuilt from the current description and summary at user
                // level, the same way the update requests build their items.
                _termManager.RemoveTerm(new TermItem(_itemDescription, _itemSummary, TermElementLevel.User) { ParentName = _application.ApplicationName });
            }
        }
        #endregion
    }
}
