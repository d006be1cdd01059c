using System;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ArchiveModule.Exporters.V2
{
    /// <summary>
    /// Written from its callers: a clip image in the list of an export window, shown or hidden by
    /// the chosen formats and picked or not by the user.
    /// </summary>
    public class ViewModeImageTransfer : NotificationObject
    {
        private bool _isSelected;
        private bool _isVisible = true;

        public ViewModeImageTransfer(ClipImage image)
        {
            Image = image;
        }

        public event EventHandler IsSelectedChanged;

        public ClipImage Image { get; private set; }

        public string ImageId
        {
            get { return Image.ImageId; }
        }

        /// <summary>The image type; any DICOM type shows as "DICOM".</summary>
        public string ImageType
        {
            get { return Image.ImageType.Contains("DICOM") ? "DICOM" : Image.ImageType; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                    var handler = IsSelectedChanged;
                    if (handler != null) handler(this, EventArgs.Empty);
                }
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    RaisePropertyChanged(() => IsVisible);
                }
            }
        }
    }
}
