/*
 * Wraps one clipboard image for a report list, together with its running index and a selection
 * flag. Setting IsSelected to a new value calls the owner's callback before PropertyChanged is
 * raised. As a result, owner collections such as SelectedImages are already updated when bindings
 * react. Assigning the same value does nothing.
 */
using System;
namespace Alsaren.Modules.ArchiveModule.View.Reports.Sections
{
    using Alsaren.Infrastructure.ViewModels;
    using Alsaren.Modules.ExamInfoModule;

    public class ReportClipImageViewModel : NotificationObject
    {
        private readonly Action<ReportClipImageViewModel> _onIsSelectedChanged;
        
        private bool _isSelected;

        public DeleteClipImageCommand DeleteImageCommand { get; protected set; }

        public ClipImage Image { get; private set; }

        public bool IsCine { get { return Image.IsCine; }}

        public string ImageType { get { return Image.ImageType; }}

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    // The callback is optional; without one, only the change notification is
                    // raised.
                    if (_onIsSelectedChanged != null)
                    {
                        _onIsSelectedChanged(this);
                    }

                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }

        public int Index { get; private set; }

        public ReportClipImageViewModel(ClipImage image, int index, Action<ReportClipImageViewModel> onIsSelectedChanged)
        {
            // The image is required because IsCine and ImageType read straight through it.
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            _onIsSelectedChanged = onIsSelectedChanged;
            Image = image;
            Index = index;
            DeleteImageCommand = new DeleteClipImageCommand();
        }
    }
}
