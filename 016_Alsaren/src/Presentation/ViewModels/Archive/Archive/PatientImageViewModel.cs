/*
 * Wraps one PatientImage with its clip images and a selection flag for the export view. Changing
 * IsSelected raises a property change and then SelectedChanged with the new value, so listeners
 * hear only real changes. The SelectAll toggle copies its checked state onto every visible clip.
 * Clips enter only through AddImageToPatient and leave through ClearImages, while ClipImages is
 * the read-only face of that list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ArchiveModule.Exporters.V2;

namespace Alsaren.Presentation.ViewModels.Archive.Archive
{
    public class PatientImageViewModel : ViewModel
    {      
        private readonly ObservableCollection<ViewModeImageTransfer> _clipImages;

        private bool _isSelected;

        public event EventHandler<PatientSelectedChangedArgs> SelectedChanged;

        public ReadOnlyObservableCollection<ViewModeImageTransfer> ClipImages { get; private set; }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged(() => IsSelected);

                    OnSelectedChanged(_isSelected);
                }
            }
        }

        public PatientImage Patient { get; private set; }

        public ToggleCommand SelectAllCommand { get; private set; }

        public PatientImageViewModel(PatientImage patient)
        {
            Patient = patient;                       

            // The toggle starts checked, and OnSelectAll reads IsChecked at the moment it runs
            // rather than keeping its own state.
            this.SelectAllCommand = new ToggleCommand("SelectAll", OnSelectAll)
            {
                Description = "SelectAll",
                Icon = IconEnum.FullScreen,
                IsChecked = true
            };

            _clipImages = new ObservableCollection<ViewModeImageTransfer>();
            ClipImages = _clipImages.AsReadOnly();
        }

        private void OnSelectAll(object obj)
        {
            // Only clips with IsVisible true are changed; hidden clips keep their current
            // selection.
            var templist = ClipImages.Where(x => x.IsVisible).ToList();
            foreach (var currentItem in templist)
            {
                currentItem.IsSelected = SelectAllCommand.IsChecked;
            }
        }

        private void OnSelectedChanged(bool isSelected)
        {
            // Copying the handler first means that an unsubscribe between the null check and the
            // call cannot cause a null reference.
            var handler = SelectedChanged;
            if (handler != null)
            {
                var args = new PatientSelectedChangedArgs(isSelected);
                handler(this, args);                
            }
        }

        public void AddImageToPatient(ViewModeImageTransfer image)
        {
            // isExist is true only when no clip shares this ImageId, so adding a clip whose
            // ImageId is already present leaves the list and its notifications untouched.
            bool isExist = ClipImages.All(x => x.ImageId != image.ImageId);

            if (isExist)
            {
                _clipImages.Add(image);
                RaisePropertyChanged(() => ClipImages);                
            }
        }

        public void ClearImages()
        {
            _clipImages.Clear();
            RaisePropertyChanged(() => ClipImages); 
        }
    }
}
