/*
 * Edits the medical histories of one work order through a single editor pane. New and Edit write a
 * mode title into NewOrEditTitle and open the pane through ShowTempHistoryView. Submit then either
 * creates a MedicalHistory and adds it to both the work order and the list, or writes the text
 * into the selected entry. It always finishes by running Cancel, which clears the text and closes
 * the pane. The title string is the only record of which mode the pane is in.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Plugins.WorkOrder.ViewModels
{
    using global::System.Collections.ObjectModel;
    using Common.ViewModels;
    using Managers.Interfaces.Data;

    public class MedicalHistoriesViewModel : ViewModel
    {
        private bool _showTempHistoryView;
        private string _tempMedicalHistory;
        private string _newOrEditTitle;
        /// <summary>
        /// This model's MedicalHistories seed the list. Later additions and removals are applied to
        /// both the model and the list so the two stay in step.
        /// </summary>
        private readonly Managers.Interfaces.Data.WorkOrder _workOrder;
        private MedicalHistoryViewModel _selectedMedicalHistory;

        public ButtonCommand NewCommand { get; }

        public ButtonCommand EditCommand { get; }

        public ButtonCommand DeleteCommand { get; }

        public ButtonCommand SubmitCommand { get; }

        public ButtonCommand CancelCommand { get; }
        public ObservableCollection<MedicalHistoryViewModel> MedicalHistories { get; }

        public MedicalHistoryViewModel SelectedMedicalHistory
        {
            get => _selectedMedicalHistory;
            set
            {
                if (_selectedMedicalHistory != value)
                {
                    _selectedMedicalHistory = value;
                    OnPropertyChanged(() => SelectedMedicalHistory);
                    // Edit and Delete follow whether anything is selected. This only runs on a
                    // change, so their state before the first selection comes from the
                    // constructor.
                    var isEnabled = _selectedMedicalHistory != null;
                    EditCommand.IsEnabled = isEnabled;
                    DeleteCommand.IsEnabled = isEnabled;
                }
            }
        }

        public bool ShowTempHistoryView
        {
            get => _showTempHistoryView;
            set
            {
                if (_showTempHistoryView != value)
                {
                    _showTempHistoryView = value;
                    OnPropertyChanged(() => ShowTempHistoryView);
                }
            }
        }

        public string TempMedicalHistory
        {
            get => _tempMedicalHistory;
            set
            {
                if (_tempMedicalHistory != value)
                {
                    _tempMedicalHistory = value;
                    OnPropertyChanged(() => TempMedicalHistory);
                }
            }
        }

        public string NewOrEditTitle
        {
            get => _newOrEditTitle;
            set
            {
                if (_newOrEditTitle != value)
                {
                    _newOrEditTitle = value;
                    OnPropertyChanged(() => NewOrEditTitle);
                }
            }
        }

        public MedicalHistoriesViewModel(Managers.Interfaces.Data.WorkOrder workOrder)
        {
            _workOrder = workOrder;
            this.MedicalHistories = new ObservableCollection<MedicalHistoryViewModel>();
            foreach (var history in workOrder.MedicalHistories)
            {
                MedicalHistories.Add(new MedicalHistoryViewModel(history));
            }
            this.NewCommand = new ButtonCommand(new global::System.Action<object>(this.OnExecuteNew), "New");
            this.EditCommand = new ButtonCommand(new global::System.Action<object>(this.OnExecuteEdit), "Edit");
            // Delete starts disabled because nothing is selected yet. Edit gets no such setting,
            // which is why OnExecuteEdit tolerates a null selection.
            this.DeleteCommand = new ButtonCommand(new global::System.Action<object>(this.OnExecuteDelete), "Delete")
            {
                IsEnabled = false
            };
            this.SubmitCommand = new ButtonCommand(new global::System.Action<object>(this.OnExecuteSubmit), "Submit");
            this.CancelCommand = new ButtonCommand(new global::System.Action<object>(this.OnExecuteCancel), "Cancel");
        }

        private void OnExecuteCancel(object obj)
        {
            TempMedicalHistory = string.Empty;
            ShowTempHistoryView = false;
        }

        private void OnExecuteSubmit(object obj)
        {
            // The mode is decided by comparing the title with the literal "New". If the text set
            // in OnExecuteNew changed, every submit would take the edit path.
            if (NewOrEditTitle == "New")
            {
                var history = new MedicalHistory()
                {
                    Description = TempMedicalHistory
                };

                _workOrder.AddMedicalHistory(history);
                MedicalHistories.Add(new MedicalHistoryViewModel(history));
            }
            else
            {
                if (SelectedMedicalHistory != null)
                {
                    // Content writes through to the wrapped MedicalHistory, the same object the
                    // work order holds, so no add or remove call is needed for an edit.
                    SelectedMedicalHistory.Content = TempMedicalHistory;
                }
            }
            OnExecuteCancel(obj);
        }

        private void OnExecuteDelete(object obj)
        {
            if (SelectedMedicalHistory != null)
            {
                // The work order is updated by Id and the list entry is removed. Clearing the
                // selection afterwards disables Edit and Delete again through the setter.
                _workOrder.RemoveMedicalHistory(SelectedMedicalHistory.Id);
                MedicalHistories.Remove(SelectedMedicalHistory);
                SelectedMedicalHistory = null;
            }
        }

        private void OnExecuteEdit(object obj)
        {
            NewOrEditTitle = "Edit";
            // With no selection the pane opens empty, and a later Submit in edit mode then changes
            // nothing.
            TempMedicalHistory = SelectedMedicalHistory?.Content ?? string.Empty;
            ShowTempHistoryView = true;
        }

        private void OnExecuteNew(object o)
        {
            // The text is not reset here; it depends on an earlier Cancel having cleared it, and
            // before any Cancel it is null.
            NewOrEditTitle = "New";
            ShowTempHistoryView = true;
        }
    }
}
