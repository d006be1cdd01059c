/*
 * Exposes one MedicalHistory for display and editing. Id and CreateTime are read straight from the
 * model. Content reads and writes the model's Description and raises a change notification only
 * when the text differs, so edits land in the shared model object itself.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Plugins.WorkOrder.ViewModels
{
    using global::System;
    using Common.ViewModels;
    using Managers.Interfaces.Data;

    public class MedicalHistoryViewModel : ViewModel
    {
        private readonly MedicalHistory _medicalHistory;

        public string Id => _medicalHistory.Id;

        public DateTime CreateTime => _medicalHistory.CreateTime;

        public string Content
        {
            get => _medicalHistory.Description;
            set
            {
                if (_medicalHistory.Description != value)
                {
                    _medicalHistory.Description = value;
                    OnPropertyChanged(() => Content);
                }
            }
        }

        public MedicalHistoryViewModel(MedicalHistory medicalHistory)
        {
            _medicalHistory = medicalHistory;
        }
    }
}
