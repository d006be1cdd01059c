using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Modules.BodyPatternModule.View
{
    /// <summary>
    /// Written from its callers: the view model of the body-mark window (key "BodyPatternWindow",
    /// the name the body pattern service looks for on top while marks may be dragged). It lists the
    /// service's categories and the marks of the chosen one; choosing a mark puts it on the active
    /// image, Import opens the import window for the category, and leaving the window ends the
    /// service's run.
    /// </summary>
    public class BodyPatternWindowViewModel : ModalUiViewModel
    {
        private readonly IBodyPatternService _bodyPatternService;

        public ChoicesViewModel BodyPatternCategories { get; private set; }

        public ObservableCollection<BodyPatternInfo> BodyMarks { get; private set; }

        public Command SelectBodyMark { get; private set; }

        public ButtonCommand Import { get; private set; }

        public BodyPatternWindowViewModel()
        {
            Name = "BodyPatternWindow";
            Cancel.Description = "Exit";
            BodyMarks = new ObservableCollection<BodyPatternInfo>();
            BodyPatternCategories = new ChoicesViewModel("BodyPatternCategories");
            SelectBodyMark = new Command("SelectBodyMark", OnSelectBodyMarkExecute);
            Import = new ButtonCommand("Import", OnImportExecute) { Description = "Import" };

            _bodyPatternService = ServiceManager.Instance.GetService<IBodyPatternService>();
            // The design-time subclass has no service and fills the lists itself.
            if (_bodyPatternService != null)
            {
                BodyPatternCategories.UpdateValues(_bodyPatternService.Categories.ToArray());
                if (_bodyPatternService.Categories.Count > 0)
                {
                    BodyPatternCategories.UpdateValue(_bodyPatternService.Categories[0], 0);
                }
                BodyPatternCategories.PropertyChanged += OnBodyPatternCategoriesPropertyChanged;
                UpdateBodyMarks();
            }
        }

        private string Category
        {
            get
            {
                int index = BodyPatternCategories.Index;
                return index >= 0 && index < _bodyPatternService.Categories.Count ? _bodyPatternService.Categories[index] : null;
            }
        }

        private void OnBodyPatternCategoriesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Index")
            {
                UpdateBodyMarks();
            }
        }

        private void UpdateBodyMarks()
        {
            BodyMarks.Clear();
            foreach (var bodyMark in _bodyPatternService.BodyMarks.Where(x => x.Category == Category))
            {
                BodyMarks.Add(bodyMark);
            }
        }

        private void OnSelectBodyMarkExecute(object bodyMark)
        {
            _bodyPatternService.SetActiveImageBodyPattern(bodyMark as BodyPatternInfo);
        }

        private void OnImportExecute(object obj)
        {
            _bodyPatternService.EnterImportView(Category);
        }

        protected override void OnCancel(object obj)
        {
            base.OnCancel(obj);
            _bodyPatternService.IsRunning = false;
        }
    }
}
