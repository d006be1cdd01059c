/*
 * Wraps one ClipImage for the exam viewer. It exposes the image's id, type, cine and replay flags,
 * along with per-image UI state: selection, selection time and the screen areas where the image is
 * currently shown. Selecting records a UTC timestamp. Deselecting closes the image maintenance
 * window if it is the top window. The maintenance button is visible only while the image is
 * selected and the ImageMaintainMode system setting is on; it opens that window for this image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Services.SystemServices;
using Alsaren.Infrastructure.Commands;

namespace Alsaren.Modules.ArchiveModule.View.ViewExames
{
    public class ViewModeImage : NotificationObject
    {
        #region FIELD

        private bool _isSelected;
        /// <summary>
        /// Holds the areas in sorted order, and PositionIndicator is built from them.
        /// </summary>
        private readonly List<ReferenceAreaEnum> _positionIndicators;
        private readonly IUiService _uiService;
        private readonly BoolParameter _imageMaintainMode;

        #endregion#

        #region PROPERTY
        public ClipImage Image { get; private set; }
                
        public bool IsCine
        {
            get { return Image.IsCine; }
        }

        public string ImageId
        {
            get
            {
                return Image.ImageId;
            }
        }

        /// <summary>
        /// Sorts the caller's list in place and then compares it with the stored list. Since
        /// &amp;&amp; binds tighter than ||, a notification fires when the counts differ, or when
        /// the counts match, are non-zero and the contents differ. For example, a stored [X] with a
        /// new [] raises a notification, while [] with [] does not.
        /// </summary>
        public void UpdatePositionIndicate(List<ReferenceAreaEnum> indicates)
        {
            indicates.Sort();
            if (_positionIndicators.Count != indicates.Count || indicates.Count != 0 && !_positionIndicators.SequenceEqual(indicates))
            {
                _positionIndicators.Clear();
                _positionIndicators.AddRange(indicates);
                RaisePropertyChanged(() => PositionIndicator);
            }             
        }
        public long Index
        {
            get { return Image.Index; }
        }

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
                    if (value)
                    {
                        SelectionTime = DateTime.UtcNow;
                    }
                    else
                    {
                        // Only the maintenance window is cancelled; any other top window is left
                        // open.
                        if (_uiService.Top != null && _uiService.Top.ViewModel != null && _uiService.Top.ViewModel.Name == "ImageMaintainWindow")
                        {
                            _uiService.Top.ViewModel.Cancel.Execute(null);
                        }                       
                    }
                    // The ImageMaintainMode setting is read only when selection changes, so
                    // toggling the setting alone does not update the button's visibility.
                    ImageMaintainCommand.IsVisible = IsSelected && _imageMaintainMode.Value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }

        public ButtonCommand ImageMaintainCommand { get; private set; }

        public DeleteClipImageCommand DeleteImageCommand { get; private set; }

        public string PositionIndicator
        {
            get
            {
                // Concatenates the enum values' text with no separator, in sorted order; an empty
                // list yields an empty string.
                return _positionIndicators.Aggregate(string.Empty, (next, sum) => next + sum);
            }
        }

        public string ImageType
        {
            get
            {
                string type = Image.ImageType;
                // Any type name containing "DICOM" is shown simply as "DICOM".
                if (type.Contains("DICOM")) return "DICOM";
                return type;
            }
        }

        public bool CanReplay
        {
            get { return Image.CanReplay; }
        }

        /// <summary>
        /// Stays at DateTime.MinValue until the first selection and is not reset on deselection.
        /// </summary>
        public DateTime SelectionTime { get; private set; }
        #endregion#

        #region CONSTRUCTOR
        public ViewModeImage(ClipImage image)
        {
            Validator.CheckArgumentNotNull(image, "image");
            Image = image;

            _uiService = ServiceManager.Instance.GetService<IUiService>();
            _imageMaintainMode = ServiceManager.Instance.GetService<ISystemSettingManager>().Parameters.GetItem<BoolParameter>("ImageMaintainMode");

            _positionIndicators = new List<ReferenceAreaEnum>();
            // IsSelected is false at construction, so the maintenance button starts hidden.
            ImageMaintainCommand = new ButtonCommand("...", OnImageMaintainCommandExecute)
                                 {
                                     IsVisible = IsSelected
                                 };

            DeleteImageCommand = new DeleteClipImageCommand();
        }

        private void OnImageMaintainCommandExecute(object args)
        {
            if (IsSelected)
            {
                var window = _uiService.CreateWindow("ImageMaintainWindow", Image);                
                _uiService.ShowUi(window);
            }
        }
        #endregion#
    }
}
