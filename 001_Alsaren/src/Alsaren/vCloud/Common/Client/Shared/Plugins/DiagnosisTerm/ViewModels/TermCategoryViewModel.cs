/*
 * Presents one term category and its applications for editing. The constructor wraps each
 * TermApplication of the given category in a TermApplicationViewModel and selects the first one,
 * or null when there are none. Renaming goes through the CategoryName setter. For a user-level
 * category, that setter asks the diagnosis term manager to update the name, and it keeps the old
 * name if validation fails. Creating an application and deleting the category only send requests
 * to the manager, and neither changes Applications here.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels {
    public class TermCategoryViewModel : TermElementViewModel {
        #region Fields
        private readonly TermTemplateViewModel _termTemplate;
        private readonly IDiagnosisTermManager _termManager;
        private readonly IUIManager _uiManager;
        /// <summary>
        /// This is the record given at construction. Its Level decides whether renames are
        /// persisted. Its Name, not the current CategoryName, becomes the ParentName of new
        /// applications.
        /// </summary>
        private readonly TermCategory _termCategory;
        private string _categoryName;
        private string _applicationName;
        private TermApplicationViewModel _selectedApplication;
        #endregion

        #region Commands
        public ButtonCommand CreateApplication { get; private set; }
        #endregion

        #region Properties

        public ObservableCollection<TermApplicationViewModel> Applications { get; private set; }

        public TermApplicationViewModel SelectedApplication {
            get => _selectedApplication;
            set {
                if(!ReferenceEquals(_selectedApplication, value)) {
                    _selectedApplication = value;

                    OnPropertyChanged("SelectedApplication");
                }
            }
        }
        public string CategoryName {
            get => _categoryName;
            set {
                if(_categoryName != value) {
                    // A null old name means the constructor's first assignment, which persists
                    // nothing. After that, for a user-level category the manager can save, a
                    // failed UpdateCategory keeps the old name, raises no notification and sets
                    // IsEditing back to true.
                    if(_categoryName != null) {
                        if(_termCategory.Level == TermElementLevel.User && _termManager.CanSave) {
                            if(!UpdateCategory(_categoryName, value)) {
                                IsEditing = true;

                                return;
                            }
                        }
                    }

                    _categoryName = value;

                    OnPropertyChanged("CategoryName");
                }
            }
        }

        public string ApplicationName {
            get => _applicationName;
            set {
                if(_applicationName != value) {
                    _applicationName = value;

                    OnPropertyChanged("ApplicationName");
                }
            }
        }
        #endregion

        #region Constructors
        public TermCategoryViewModel(TermCategory categoryInfo, TermTemplateViewModel termTemplate) : base(categoryInfo.Level) {
            _termManager = AppManager.Instance.GetManager<IDiagnosisTermManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();

            _termCategory = categoryInfo;
            _termTemplate = termTemplate;

            // This goes through the setter so listeners are notified. Because _categoryName is
            // still null, nothing is persisted.
            CategoryName = categoryInfo.Name;

            Applications = new ObservableCollection<TermApplicationViewModel>();

            foreach(TermApplication application in categoryInfo.Applications) {
                var termApplication = new TermApplicationViewModel(application, this);

                Applications.Add(termApplication);
            }

            SelectedApplication = Applications.FirstOrDefault();

            CreateApplication = new ButtonCommand(OnCreateApplication);
        }
        #endregion

        #region Event Handlers
        private async void OnCreateApplication(object o) {
            if (!string.IsNullOrEmpty(ApplicationName)) {
                // Both sides are trimmed, so "Cough " counts as a duplicate of an existing
                // "Cough".
                var item = Applications.FirstOrDefault(x => x.ApplicationName.Trim() == ApplicationName.Trim());
                if (item != null) {
                    await _uiManager.ShowMessageBoxAsync("Warning", "ExistSameName", MessageBoxButtonEnum.Ok);
                    return;
                }

                // New applications are always user-level. Only the manager receives them;
                // Applications is not changed here.
                var application = new TermApplication(ApplicationName, TermElementLevel.User) {
                    ParentName = _termCategory.Name
                };

                _termManager.AddTerm(application);

                ApplicationName = string.Empty;
            }
            else {
                await _uiManager.ShowMessageBoxAsync("Warning", "InputIsEmpty", MessageBoxButtonEnum.Ok);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shows a warning and returns false when the new name is empty or already taken. Only the
        /// existing names are trimmed, so renaming to "Flu" is refused if any category's name trims
        /// to "Flu". A blank old name skips UpdateTerm but still returns true.
        /// </summary>
        private bool UpdateCategory(string oldName, string newName) {
            if(string.IsNullOrEmpty(newName)) {
                _uiManager.ShowMessageBox("Warning", "InputIsEmpty", MessageBoxButtonEnum.Ok);

                return false;
            }

            if(_termTemplate.Categories.FirstOrDefault(x => x.CategoryName.Trim() == newName) != null) {
                _uiManager.ShowMessageBox("Warning", "ExistSameName", MessageBoxButtonEnum.Ok);

                return false;
            }

            if(!string.IsNullOrWhiteSpace(oldName) && !string.IsNullOrWhiteSpace(newName))
                _termManager.UpdateTerm(new TermCategory(oldName, TermElementLevel.User), new TermCategory(newName, TermElementLevel.User));

            return true;
        }

        /// <summary>
        /// Removal happens only when the user answers Yes. It is keyed by the current CategoryName
        /// at user level.
        /// </summary>
        protected override async void OnDelete(object o) {
            var result = await _uiManager.ShowMessageBoxAsync("Warning", "ConfirmToDelete", MessageBoxButtonEnum.YesNo);

            if(result == MessageBoxResult.Yes)
                _termManager.RemoveTerm(new TermCategory(CategoryName, TermElementLevel.User));
        }
        #endregion
    }
}
