/*
 * Drives the window that reviews one archived exam's clip images. The constructor builds the
 * commands, a 1×3 display format and a flattened collection that turns each ScanInfo's
 * ClipboardImages into ViewModeImage entries; that same collection is handed to a
 * SaveImagePanelViewModel for export. OnActive takes the selected exam from the archive panel,
 * feeds its scans into the collection, resets to single selection and subscribes to scan-image and
 * exam-load events, and OnDeActive removes those subscriptions. Whenever the displayed visuals
 * change, each image's selection and screen-position markers are recomputed from the scan image's
 * current replay visuals. ViewOnly makes this exam the running exam and then closes all windows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Modules.Common.ViewModels;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.ArchiveModule.View.ViewExames
{
    public class ViewExamWindowViewModel : ModalUiViewModel
    {
        #region FIELD
        /// <summary>
        /// Can be replaced through Update; OnDeActive unsubscribes from whichever panel is current
        /// at that moment, so it should be swapped only while the window is inactive.
        /// </summary>
        private ArchivePanelViewModelBase _archivePanelViewModel;
        /// <summary>
        /// Assigned in OnActive; ExamDate, PatientId and UpdateReviewMode read it, so they depend
        /// on OnActive having run first.
        /// </summary>
        private ExamInfo _examInfo;
        private readonly IScanImage _scanImage;
        #endregion#

        #region PROPERTY

        public DateTime ExamDate
        {
            get
            {
                return _examInfo.ExamDate;
            }
        }

        public string PatientId
        {
            get
            {
                return _examInfo.Patient.PatientId;
            }
        }

        public FlattenedObservableCollection<ViewModeImage, ClipImage, ScanInfo> ClipImages { get; set; }

        public SelectionMode SelectionMode { get; private set; }

        public ImageDisplayModeViewModel ImageDisplayMode { get; private set; }

        public SaveImagePanelViewModel SaveImagePanelViewModel { get; private set; }

        public ButtonCommand ViewOnly { get; private set; }

        public ToggleCommand SelectionModeSwitcher { get; private set; }

        public ButtonCommand SelectAllImageCommand { get; private set; }
        #endregion#

        #region CONSTRUCTOR
        public ViewExamWindowViewModel(ArchivePanelViewModelBase viewModel)
        {
            Validator.CheckArgumentNotNull(viewModel, "viewModel");
            _archivePanelViewModel = viewModel;
            _scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
           
            Cancel.Description = "Back";
            ViewOnly = new ButtonCommand(ReviewModeEnum.Live.ToString(), OnViewOnlyExecuted)
            {
                Description = ReviewModeEnum.Live.ToString(),
                Icon = Infrastructure.Enums.IconEnum.Search
            };
            SelectionModeSwitcher = new ToggleCommand("MultiSelect", OnSelectionModeSwitchCommandExecuted)
            {
                IsChecked = false,
                Description = "ArchiveMultiSelect"
            };
            SelectAllImageCommand = new ButtonCommand("SelectAllImages", OnSelectAllImagesCommandExcute, null, "SelectAll");

            ImageDisplayMode = new ImageDisplayModeViewModel();           
            ImageDisplayMode.DisplayFormats.Rows = 1;
            ImageDisplayMode.DisplayFormats.Columns = 3;
            ImageDisplayMode.Initialize(_scanImage);

            // Pairs a clip image with its wrapper by reference equality, letting the flattened
            // collection locate an existing wrapper for a given ClipImage.
            Func<ClipImage, ViewModeImage, bool> positionFirstMethod = (clipImage, viewModeImage) => clipImage == viewModeImage.Image;
            // CreateImage returns null for report-document and OB-graph images, so only those two
            // types are left without a wrapper.
            ClipImages = new FlattenedObservableCollection<ViewModeImage, ClipImage, ScanInfo>(scan => scan.ClipboardImages, CreateImage, positionFirstMethod);

            ((INotifyPropertyChanged)ClipImages).PropertyChanged += OnPropertyChanged;
            // The save panel receives this very collection, so its selection tracking sees the
            // same ViewModeImage instances this window selects.
            SaveImagePanelViewModel = new SaveImagePanelViewModel(ClipImages);
        }

        /// <summary>
        /// The flattened collection's Count notifications keep ViewOnly enabled only while at least
        /// one image exists.
        /// </summary>
        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Count")
            {
                ViewOnly.IsEnabled = ClipImages.Count > 0;
            }
        }

        /// <summary>
        /// The button label doubles as toggle state. For example, with the label "SelectAll", every
        /// image is set selected and the label becomes "UnSelect"; the next press clears all
        /// selections and restores "SelectAll". The label flips even when the list is empty.
        /// </summary>
        void OnSelectAllImagesCommandExcute(object args)
        {
            bool isSelectAll = SelectAllImageCommand.Description == "SelectAll";
            if (ClipImages != null && ClipImages.Count > 0)
            {
                foreach (ViewModeImage item in ClipImages)
                {
                    item.IsSelected = isSelectAll;
                }
            }

            SelectAllImageCommand.Description = isSelectAll ? "UnSelect" : "SelectAll";
        }
        #endregion#

        #region API

        /// <summary>
        /// Replaces the panel that OnActive reads the selected exam from and subscribes to.
        /// </summary>
        public void Update(ArchivePanelViewModelBase archivePanel)
        {
            _archivePanelViewModel = archivePanel;            
        }

        /// <summary>
        /// UpdateReviewMode runs through the message box service's modal action, then the
        /// patient-change warning is suppressed before every window is cancelled.
        /// </summary>
        protected virtual void OnViewOnlyExecuted(object args)
        {
            var msgBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();

            msgBoxService.DoModalAction(UpdateReviewMode);
            ServiceManager.Instance.GetService<IArchiveService>().SuppressWarningMsgOnChangePatient();

            ServiceManager.Instance.GetService<IUiService>().CancelAllWindow(null);            
        }

        /// <summary>
        /// Leaving multiple selection clears every selection, then re-runs the visual sync so the
        /// image in the most recent on-screen visual becomes selected again, and resets the
        /// select-all label.
        /// </summary>
        protected void OnSelectionModeSwitchCommandExecuted(object args)
        {
            if (SelectionMode == SelectionMode.Single)
            {
                SelectionMode = SelectionMode.Multiple;
                SelectionModeSwitcher.IsChecked = true;
                RaisePropertyChanged(() => SelectionMode);
            }
            else
            {
                SelectionMode = SelectionMode.Single;
                SelectionModeSwitcher.IsChecked = false;
                RaisePropertyChanged(() => SelectionMode);
                foreach (var clipImage in ClipImages)
                {
                    clipImage.IsSelected = false;
                }
                OnScanImageImageAreaContentChanged(null, null);
                SelectAllImageCommand.Description = "SelectAll";
            }
        }
        #endregion#
        
        #region PRIVATE METHOD

        /// <summary>
        /// Report documents and OB graphs get no wrapper; every other image type is wrapped.
        /// </summary>
        private ViewModeImage CreateImage(ClipImage clipImage)
        {
            if(clipImage.ImageType != ReportDocumentImageType.Instance.Id && clipImage.ImageType != ObGraphImageType.Instance.Id)
            {
                var image = new ViewModeImage(clipImage);
                return image;
            }
            return null;
        }

        /// <summary>
        /// Does nothing when there are no images. Otherwise it sets the running patient and exam to
        /// this exam. If nothing is selected it displays the image with the earliest TimeStamp,
        /// wrapped in an audit entry; if any image is selected, nothing is displayed here.
        /// </summary>
        private void UpdateReviewMode()
        {
            if (ClipImages.Count > 0)
            {
                var runningExam = ServiceManager.Instance.GetService<IRunningExam>();
                runningExam.CurrentPatient = _examInfo.Patient;
                runningExam.CurrentExam = _examInfo;

                var clipimageHolder = ServiceManager.Instance.GetService<IClipboardService>();
                if (ClipImages.ToList().FindAll(x => x.IsSelected).Count == 0)
                {
                    var image = ClipImages.OrderBy(x => x.Image.TimeStamp).First().Image;

                    using (new AuditTrial("Select image {0} for ViewOnly", image.ToString()))
                    {
                        clipimageHolder.DisplayClipImage(image);
                    }
                }
            }
        }

        /// <summary>
        /// The order matters: the exam is read and set as the collection source before the first
        /// sync, so that sync sees this exam's images.
        /// </summary>
        public override void OnActive()
        {
            // Active
            base.OnActive();
            _archivePanelViewModel.ExamLoadFinished += OnArchivePanelViewModelExamLoadFinished;
            _examInfo = _archivePanelViewModel.ExamsPanel.SelectedExamInfo;
            ClipImages.SetSource(_examInfo.ScanInfos);
            SelectionModeSwitcher.IsChecked = false;
            SelectionMode = SelectionMode.Single;
            RaisePropertyChanged(() => SelectionMode);

            RaisePropertyChanged(() => PatientId);
            RaisePropertyChanged(() => ExamDate);
            _scanImage.ImageAreaContentChanged += OnScanImageImageAreaContentChanged;
            // One immediate sync matches selection and markers to whatever is already on screen.
            OnScanImageImageAreaContentChanged(null, null);            
            SaveImagePanelViewModel.OnActive();          
        }

        void OnArchivePanelViewModelExamLoadFinished(object sender, System.EventArgs e)
        {
            OnScanImageImageAreaContentChanged(null, null);
        }

        /// <summary>
        /// Collects replay visuals that carry a clip image id and takes the first one with the
        /// latest ImageFirstRunTimestamp as the most recent. In single mode every other image is
        /// deselected, and the most recent visual's image is selected in either mode. For example,
        /// with three images where B is the latest visual, only B ends up selected in single mode,
        /// while existing selections are kept in multiple mode.
        /// </summary>
        void OnScanImageImageAreaContentChanged(object sender, CollectionChangedArgs<ReferenceAreaEnum> e)
        {
            var positionIndicates = new List<ReferenceAreaEnum>();

            var visuals = _scanImage.CurrentVisuals.Values.OfType<IReplayVisual>().Where(visual => !string.IsNullOrEmpty(visual.ClipImageId)).ToList();
            // When no visual carries a clip image id, lastVisual is null and, in single mode,
            // every image is deselected.
            var lastVisual = visuals.MaxItems(visual => visual.ImageFirstRunTimestamp).FirstOrDefault();
            
            foreach (ViewModeImage image in ClipImages)
            {
                if (SelectionMode == SelectionMode.Single)
                {
                    if (lastVisual == null || lastVisual.ClipImageId != image.ImageId)
                    {
                        image.IsSelected = false;
                    }
                }

                if (lastVisual != null && lastVisual.ClipImageId == image.ImageId)
                {
                    image.IsSelected = true;
                }

                // The same list is reused for each image; UpdatePositionIndicate copies its
                // contents, so clearing it here is what gives each image its own set of areas.
                positionIndicates.Clear();
                // Markers are gathered only in multi-area layouts or in multiple selection;
                // otherwise each image receives an empty list, which clears its markers.
                if (_scanImage.DisplayFormat != MultiDisplayFormatEnum.Single || SelectionMode == SelectionMode.Multiple)
                {
                    var loopVisualsSelect = visuals.FindAll(visual => visual.ClipImageId == image.ImageId);
                    
                    foreach (var loopVisualSelect in loopVisualsSelect)
                    {
                        // Removing a matched visual ensures it contributes its area to only one
                        // image.
                        visuals.Remove(loopVisualSelect);
                        positionIndicates.Add(loopVisualSelect.AreaIndicator);
                    }
                }

                image.UpdatePositionIndicate(positionIndicates);                
            }
        }

        /// <summary>
        /// Mirrors OnActive by removing the two subscriptions and deactivating the save panel
        /// before the base class.
        /// </summary>
        public override void OnDeActive()
        {
            // Unregister event
            _archivePanelViewModel.ExamLoadFinished -= OnArchivePanelViewModelExamLoadFinished;
            _scanImage.ImageAreaContentChanged -= OnScanImageImageAreaContentChanged;
            SaveImagePanelViewModel.OnDeActive();
            base.OnDeActive();
        }
        #endregion#
    }
}
