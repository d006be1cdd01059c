/*
 * Carries the new IsSelected value of a PatientImageViewModel to SelectedChanged handlers.
 */
using System;

namespace Alsaren.Presentation.ViewModels.Archive.Archive
{
    public class PatientSelectedChangedArgs : EventArgs
    {
        public bool IsSelected
        {
            get;
            private set;
        }

        public PatientSelectedChangedArgs(bool isSelected)
        {
            IsSelected = isSelected;            
        }
    }
}
