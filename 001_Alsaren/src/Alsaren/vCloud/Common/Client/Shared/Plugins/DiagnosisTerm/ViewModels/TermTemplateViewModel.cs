/*
 * Wraps one term template for display. The constructor builds a TermCategoryViewModel for each
 * category of the supplied template, passes itself as their owner, and preselects the first one.
 * CreateCategory checks the text typed into CategoryName and hands a new user-level TermCategory
 * to the diagnosis term manager. It adds nothing to Categories itself; in TermsViewViewModel, the
 * manager's TermChanged event inserts the matching category view model at the top of
 * TermTemplate.Categories.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels
{
    public class TermTemplateViewModel : ViewModel
    {
        private TermCategoryViewModel _selectedCategory;
        private string _categoryName;
        private readonly IDiagnosisTermManager _termManager;
        private readonly IUIManager _uiManager;
        public ButtonCommand CreateCategory { get; private set; }
        public ObservableCollection<TermCategoryViewModel> Categories { get; private set; }
        public TermCategoryViewModel SelectedCategory
        {
            get
            {
                return _selectedCategory;
            }
            set
            {
                if (_selectedCategory != value)
                {
                    _selectedCategory = value;
                    OnPropertyChanged(nameof(SelectedCategory));
                }
            }
        }
        public string CategoryName
        {
            get { return _categoryName; }
            set
            {
                if (_categoryName != value)
                {
                    _categoryName = value;
                    OnPropertyChanged(nameof(CategoryName));
                }
            }
        }
        public TermTemplateViewModel(TermTemplate template)
        {
            // Both managers are fetched from AppManager once, when the instance is built, and are
            // reused by every later command.
            _termManager = AppManager.Instance.GetManager<IDiagnosisTermManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            Categories = new ObservableCollection<TermCategoryViewModel>();
            foreach (var item in template.Categories)
            {
                var termCategory = new TermCategoryViewModel(item, this);
                Categories.Add(termCategory);
            }
            // FirstOrDefault leaves SelectedCategory null when the template has no categories.
            SelectedCategory = Categories.FirstOrDefault();
            CreateCategory = new ButtonCommand(OnCreateCategory);
        }
        private async void OnCreateCategory(object o)
        {
            if (!string.IsNullOrEmpty(CategoryName))
            {
                // Both sides are trimmed before comparing, so typing " Heart" while a category
                // named "Heart " exists counts as a duplicate and stops with a warning.
                if (Categories.FirstOrDefault(x => x.CategoryName.Trim() == CategoryName.Trim()) != null)
                {
                    await _uiManager.ShowMessageBoxAsync("Warning", "ExistSameName", MessageBoxButtonEnum.Ok);
                    return;
                }
                var category = new TermCategory(CategoryName.Trim(), TermElementLevel.User);
                _termManager.AddTerm(category);
                // The input is cleared only after the manager call succeeds without throwing; when
                // a warning is shown instead, the typed text stays for correction.
                CategoryName = string.Empty;
            }
            else
            {
                await _uiManager.ShowMessageBoxAsync("Warning", "InputIsEmpty", MessageBoxButtonEnum.Ok);
            }
        }
    }
}
