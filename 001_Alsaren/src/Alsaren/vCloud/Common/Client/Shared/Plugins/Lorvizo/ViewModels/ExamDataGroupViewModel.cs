using System.Collections.ObjectModel;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    public class ExamDataGroupViewModel:ViewModel
    {
        private bool _isSelected;
        public ObservableCollection<ExamDataViewModel> ExamDatas { get; }
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Deselecting a group also clears the selection of every exam data in it;
                // selecting a group leaves its children as they are.
                if (_isSelected != value)
                {
                    _isSelected = value;

                    if (!_isSelected)
                    {
                        //let's not focus on this exam data group, mark the exam datas in it false.
                        foreach (var vm in ExamDatas)
                        {
                            vm.IsSelected = false;
                        }
                    }
                    OnPropertyChanged(() => IsSelected);
                }
            }
        }

        public ICommand SelectExamDataGroupCommand { get; }

        /// <summary>
        /// Groups under this one and its carotid sides, whose selections the export clears; the
        /// lists of this version fill none of them.
        /// </summary>
        public ObservableCollection<ExamDataGroupViewModel> ChildGroups { get; } = new ObservableCollection<ExamDataGroupViewModel>();

        public ExamDataGroupViewModel LeftCarotidGroup { get; }

        public ExamDataGroupViewModel RightCarotidGroup { get; }

        public ExamDataGroupViewModel()
        {
            ExamDatas = new ObservableCollection<ExamDataViewModel>();
            // The command only selects; deselection comes from setting IsSelected elsewhere.
            SelectExamDataGroupCommand = new RelayCommand(() => { IsSelected = true; }, null);
        }
    }
}
