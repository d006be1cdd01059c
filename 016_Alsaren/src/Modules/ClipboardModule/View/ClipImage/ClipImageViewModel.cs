/*
 * Wraps a ClipImageSource for display in a list of clips. It passes the source's state, storage,
 * replay and description events on as property-change notifications. Selection decides whether the
 * maintenance command is shown, and deselecting closes an open maintenance window. Position
 * indicators are kept sorted and shown as one joined string. Dispose must be called to detach the
 * four source handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.ClipboardModule.View.ClipImage
{
    public class ClipImageViewModel : ViewModel, IDisposable
    {
        #region fields
        private bool _isSelected;

        private readonly List<ReferenceAreaEnum> _positionIndicators;

        private readonly IUiService _uiService;

        /// <summary>
        /// The system "ImageMaintainMode" flag; the maintenance button is shown only when it is
        /// true.
        /// </summary>
        private readonly BoolParameter _imageMaintainMode;
        #endregion

        #region public properties

        public ClipImageSource ClipImage { get; private set; }


        public bool IsCine
        {
            get { return ClipImage.IsCine; }
        }

        public string ImageId
        {
            get { return ClipImage.ImageId; }
        }

        /// <summary>
        /// Raises IsSelected without changing it, for when a binding must re-read the current
        /// value.
        /// </summary>
        public void ForceNotifySelectionChange()
        {
            RaisePropertyChanged(() => IsSelected);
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

                    // Deselecting cancels the top UI, but only when its view model is named
                    // "ImageMaintainWindow", so a maintenance window opened for this clip does not
                    // stay open.
                    if (!value)
                    {
                        if (_uiService.Top != null && _uiService.Top.ViewModel != null && _uiService.Top.ViewModel.Name == "ImageMaintainWindow")
                        {
                            _uiService.Top.ViewModel.Cancel.Execute(null);
                        }
                    }
                    // Recomputed on every selection change. A later change to the
                    // ImageMaintainMode flag is not picked up until the selection changes again.
                    ImageMaintainCommand.IsVisible = (_isSelected && _imageMaintainMode.Value == true);
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }

        public MultiDisplayFormatEnum DisplayFormat
        {
            get { return (MultiDisplayFormatEnum)ClipImage.MultiDisplayFormat; }
        }

        public ReferenceAreaEnum ActiveImageAera
        {
            get { return (ReferenceAreaEnum)ClipImage.ActiveArea; }
        }

        public string PositionIndicator
        {
            // Joins the sorted indicator values into one string by their enum names; an empty list
            // gives an empty string.
            get { return _positionIndicators.Aggregate(string.Empty, (next, sum) => next + sum); }
        }

        public string ImageType
        {
            get { return ClipImage.ImageType; }
        }

        public bool CanReplay
        {
            get { return ClipImage.CanReplay; }
        }
        public bool Stored
        {
            get
            {
                return ClipImage.Stored;
            }
        }
        public ClipImageState State
        {
            get { return ClipImage.State; }
        }

        public string StateDescription
        {
            get { return ClipImage.StateDescription; }
        }
        #endregion

        public ButtonCommand ImageMaintainCommand { get; private set; }
        public DeleteClipImageCommand DeleteImageCommand { get; private set; }

        public ClipImageViewModel(ClipImageSource clipImage)
        {
            ClipImage = clipImage;
            _uiService = ServiceManager.Instance.GetService<IUiService>();

            _imageMaintainMode = ServiceManager.Instance.GetService<ISystemSettingManager>().Parameters.GetItem<BoolParameter>("ImageMaintainMode");

            ClipImage.CanReplayChanged += OnCanReplayChanged;
            ClipImage.StoredChanged += OnStoredChanged;
            ClipImage.StateChanged += ClipImageOnStateChanged;
            ClipImage.StateDescriptionChanged += OnStateDescriptionChanged;

            _positionIndicators = new List<ReferenceAreaEnum>();

            // Starts hidden, because IsSelected is still false during construction.
            ImageMaintainCommand = new ButtonCommand("...", OnImageMaintainCommandExecute) {IsVisible = IsSelected};
            DeleteImageCommand = new DeleteClipImageCommand();
        }

        /// <summary>
        /// Detaches exactly the handlers added in the constructor, so the source's events stop
        /// reaching this instance.
        /// </summary>
        public void Dispose()
        {
            if (ClipImage != null)
            {
                ClipImage.CanReplayChanged -= OnCanReplayChanged;
                ClipImage.StoredChanged -= OnStoredChanged;
                ClipImage.StateChanged -= ClipImageOnStateChanged;
                ClipImage.StateDescriptionChanged -= OnStateDescriptionChanged;
            }
        }

        private void ClipImageOnStateChanged(object sender, EventArgs eventArgs)
        {
            RaisePropertyChanged(() => State);
            // ClipImage is raised too, so bindings that go through the source object refresh.
            RaisePropertyChanged(() => ClipImage);
        }
        
        /// <summary>
        /// Sorts the caller's list in place. The list is stored sorted, so the same set in any
        /// order is equal. Example: stored [A, C] and incoming [C, A] become [A, C], and no
        /// notification is raised.
        /// </summary>
        public void UpdatePositionIndicate(List<ReferenceAreaEnum> indicates)
        {
            indicates.Sort();

            {
                // The count check alone handles the case where one list is empty; two empty lists
                // count as unchanged.
                if (_positionIndicators.Count != indicates.Count || (indicates.Count != 0 && !_positionIndicators.SequenceEqual(indicates)))
                {
                    _positionIndicators.Clear();
                    _positionIndicators.AddRange(indicates);
                    RaisePropertyChanged(() => PositionIndicator);
                }
            }
        }
        
        private void OnStateDescriptionChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => StateDescription);
        }

        private void OnCanReplayChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => CanReplay);
        }
        
        private void OnStoredChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => Stored);
        }

        private void OnImageMaintainCommandExecute(object args)
        {
            // Does nothing unless selected. The window is created with ClipImage as its argument
            // and then shown.
            if (IsSelected)
            {
                var window = _uiService.CreateWindow("ImageMaintainWindow", ClipImage);
                _uiService.ShowUi(window);
            }
        }
    }
}
