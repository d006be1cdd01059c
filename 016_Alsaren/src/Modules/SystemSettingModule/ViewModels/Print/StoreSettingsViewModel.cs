/*
 * Edits a StoreConfiguration through bindable properties in a modal dialog, and keeps those
 * properties in step with the configuration's ValueChanged events while the dialog is open.
 * Assigning StoreConfiguration loads every value through InitializeParameters and only then
 * subscribes to ValueChanged. OnValueChanged either clamps the storage time range or rebuilds the
 * option lists. The image type, destination and file format setters write to the configuration at
 * once, but the boolean flags and the time span are written only in OnSubmit. OnClosed
 * unsubscribes and drops the configuration, so it must be assigned again before the view model is
 * reused.
 */
#region Using Directives

using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Modules.PrintModule;
using Alsaren.Modules.SystemSettingModule.ViewModels.Specials;

#endregion

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Print
{
    /// <summary>
    /// Store settings ViewModel class.
    /// </summary>
    public class StoreSettingsViewModel : ModalUiViewModel
    {
        #region Fields

        /// <summary>
        /// Currently selected entries of the three option lists; each setter also pushes the
        /// selection into StoreConfiguration.
        /// </summary>
        private StoreDestinationViewModel _storeDestinationViewModel;
        private FileFormatViewModel _fileFormatViewModel;
        private ImageTypeViewModel _imageTypeViewModel;

        /// <summary>
        /// Configuration being edited; it is null before the first assignment and again after
        /// OnClosed.
        /// </summary>
        private StoreConfiguration _storeConfiguration;

        /// <summary>
        /// Local copies of the configuration flags, changed freely by the UI and copied back only
        /// in OnSubmit.
        /// </summary>
        private bool _alwaysStoreSingleFrameImage;
        private bool _alwaysStoreMultiFrameImage;
        private bool _includingPatientInfoOnSnapshot;
        private bool _keepFileOnLocalMachine;
        private bool _uploadAfterEndExam;
        
        #endregion

        #region Properties

        /// <summary>
        /// Gets the StoreConfiguration object.
        /// </summary>
        public StoreConfiguration StoreConfiguration
        {
            get { return _storeConfiguration; }
            set
            {
                // A null assignment is ignored, so the previous configuration and its subscription
                // stay in place.
                if (value != null)
                {
                    if (_storeConfiguration != null)
                    {
                        // Unhooks the old configuration so its later changes can no longer rewrite
                        // this view model.
                        _storeConfiguration.ValueChanged -= OnValueChanged;
                    }

                    _storeConfiguration = value;

                    // Loads the values before subscribing, so any ValueChanged raised while the
                    // selections are written back during loading is not routed through
                    // OnValueChanged.
                    InitializeParameters();

                    _storeConfiguration.ValueChanged += OnValueChanged;
                }
            }
        }

        /// <summary>
        /// Gets the store destination list.
        /// </summary>
        public IReadableList<StoreDestinationViewModel> StoreDestinationList { get; private set; }

        /// <summary>
        /// Gets the file format list.
        /// </summary>
        public IReadableList<FileFormatViewModel> FileFormatList { get; private set; }

        /// <summary>
        /// Gets the image type list.
        /// </summary>
        public IReadableList<ImageTypeViewModel> ImageTypeList { get; private set; }

        /// <summary>
        /// Gets or sets the image type.
        /// </summary>
        public ImageTypeViewModel ImageType
        {
            get { return _imageTypeViewModel; }
            set
            {
                if (_imageTypeViewModel != value)
                {
                    _imageTypeViewModel = value;
                    // The new value must not be null, because its ImageTypeEnum is read to update
                    // the configuration immediately.
                    StoreConfiguration.ImageType = _imageTypeViewModel.ImageTypeEnum;
                    RaisePropertyChanged(() => ImageType);
                }
            }
        }

        /// <summary>
        /// Gets the image type visibility.
        /// </summary>
        public bool IsImageTypeVisible
        {
            // Computed by the configuration, not stored here; OnValueChanged raises change
            // notification for it when the ImageType entity changes.
            get { return StoreConfiguration.IsImageTypeVisible; }
        }

        /// <summary>
        /// Gets or sets the store destination.
        /// </summary>
        public StoreDestinationViewModel StoreDestination
        {
            get { return _storeDestinationViewModel; }
            set
            {
                if (_storeDestinationViewModel != value)
                {
                    _storeDestinationViewModel = value;
                    // Written through at once, so the configuration's destination-dependent
                    // visibility reflects the new choice before the notification below.
                    StoreConfiguration.StoreDestination = _storeDestinationViewModel.StoreDestination;

                    // Keep-on-local-machine visibility depends on the destination, so bindings
                    // must re-read it.
                    RaisePropertyChanged(() => IsKeepFileOnLocalMachineVisible);
                    RaisePropertyChanged(() => StoreDestination);
                }
            }
        }

        /// <summary>
        /// Gets or sets the storage time span.
        /// </summary>
        public RangeViewModel StorageTimeSpan { get; private set; }

        /// <summary>
        /// Gets or sets the file format.
        /// </summary>
        public FileFormatViewModel FileFormat
        {
            get { return _fileFormatViewModel; }
            set
            {
                if (_fileFormatViewModel != value)
                {
                    _fileFormatViewModel = value;
                    // Written through at once, because upload-after-exam visibility is computed by
                    // the configuration from its file format.
                    StoreConfiguration.FileFormat = _fileFormatViewModel.FileFormat;

                    RaisePropertyChanged(() => IsUploadAfterEndExamVisible);
                    RaisePropertyChanged(() => FileFormat);
                }
            }
        }

        /// <summary>
        /// Gets the upload after end exam visibility.
        /// </summary>
        public bool IsUploadAfterEndExamVisible
        {
            get
            {
                return StoreConfiguration.IsUploadAfterEndExamVisible;
            }
        }

        /// <summary>
        /// Gets the keep file on local machine visibility.
        /// </summary>
        public bool IsKeepFileOnLocalMachineVisible
        {
            get
            {
                return StoreConfiguration.IsKeepFileOnLocalMachineVisible;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether always store single frame image.
        /// </summary>
        public bool AlwaysStoreSingleFrameImage
        {
            get { return _alwaysStoreSingleFrameImage; }
            set
            {
                if (_alwaysStoreSingleFrameImage != value)
                {
                    _alwaysStoreSingleFrameImage = value;
                    RaisePropertyChanged(() => AlwaysStoreSingleFrameImage);

                    // Keeps the two "always store" flags mutually exclusive; setting this one true
                    // clears the other, while setting it false leaves the other alone. The
                    // recursion stops because the other setter recurses only when its new value is
                    // true. For example, Single=true while Multi=true sets Multi=false, which does
                    // not call back.
                    if (AlwaysStoreSingleFrameImage)
                    {
                        AlwaysStoreMultiFrameImage = false;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether always store multi frame image.
        /// </summary>
        public bool AlwaysStoreMultiFrameImage
        {
            get { return _alwaysStoreMultiFrameImage; }
            set
            {
                if (_alwaysStoreMultiFrameImage != value)
                {
                    _alwaysStoreMultiFrameImage = value;
                    RaisePropertyChanged(() => AlwaysStoreMultiFrameImage);

                    // Mirror of the single-frame rule: turning multi-frame on turns single-frame
                    // off.
                    if (AlwaysStoreMultiFrameImage)
                    {
                        AlwaysStoreSingleFrameImage = false;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether including patient info on snapshot.
        /// </summary>
        public bool IncludingPatientInfoOnSnapshot
        {
            get { return _includingPatientInfoOnSnapshot; }
            set
            {
                if (_includingPatientInfoOnSnapshot != value)
                {
                    _includingPatientInfoOnSnapshot = value;
                    RaisePropertyChanged(() => IncludingPatientInfoOnSnapshot);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether keep file on local machine.
        /// </summary>
        public bool KeepFileOnLocalMachine
        {
            get { return _keepFileOnLocalMachine; }
            set
            {
                if (_keepFileOnLocalMachine != value)
                {
                    _keepFileOnLocalMachine = value;
                    RaisePropertyChanged(() => KeepFileOnLocalMachine);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether upload after end exam.
        /// </summary>
        public bool UploadAfterEndExam
        {
            get { return _uploadAfterEndExam; }
            set
            {
                if (_uploadAfterEndExam != value)
                {
                    _uploadAfterEndExam = value;
                    RaisePropertyChanged(() => UploadAfterEndExam);
                }
            }
        }
        #endregion

        public StoreSettingsViewModel()
        {
            Cancel.Description = "Back";
            Submit.Description = "ExtendedKeyConfirm";

            // Bounds and current value are replaced from the configuration once StoreConfiguration
            // is assigned.
            StorageTimeSpan = new RangeViewModel("StorageTimeSpan", 5);
        }

        #region Event Methods

        /// <summary>
        /// Reacts to one changed entity at a time. Range entities adjust StorageTimeSpan in place,
        /// and list entities rebuild the matching option list. Visibility entities only raise
        /// notification, because those properties read the configuration directly.
        /// </summary>
        private void OnValueChanged(object sender, StoreConfigurationChangedEventArgs args)
        {
            if (args != null)
            {
                switch (args.ChangedEntity)
                {
                    case StoreConfigurationEntity.StorageTimeSpan:
                        // The configuration's value is cast to int because the range view model
                        // holds ints.
                        StorageTimeSpan.CurrentValue = (int) StoreConfiguration.StorageTimeSpan;
                        RaisePropertyChanged(() => StorageTimeSpan);
                        break;
                    case StoreConfigurationEntity.MinStorageTimeSpan:
                        StorageTimeSpan.MinValue = (int) StoreConfiguration.MinStorageTimeSpan;
                        // Clamps the current value into the new bounds. For example, if the
                        // minimum becomes 10 while the current value is 7, the current value
                        // becomes 10.
                        if (StorageTimeSpan.CurrentValue < StorageTimeSpan.MinValue)
                        {
                            StorageTimeSpan.CurrentValue = StorageTimeSpan.MinValue;
                        }
                        RaisePropertyChanged(() => StorageTimeSpan);
                        break;
                    case StoreConfigurationEntity.MaxStorageTimeSpan:
                        StorageTimeSpan.MaxValue = (int) StoreConfiguration.MaxStorageTimeSpan;
                        // Same clamp against a lowered maximum: max 30 with current 45 gives 30.
                        if (StorageTimeSpan.CurrentValue > StorageTimeSpan.MaxValue)
                        {
                            StorageTimeSpan.CurrentValue = StorageTimeSpan.MaxValue;
                        }
                        RaisePropertyChanged(() => StorageTimeSpan);
                        break;
                    case StoreConfigurationEntity.FileFormat:
                        UpdateFileFormat(StoreConfiguration.FileFormat);
                        break;

                    case StoreConfigurationEntity.SupportDestinations:
                        if (StoreConfiguration != null
                            && StoreConfiguration.SupportDestinations != null)
                        {
                            // Passes the configured destination so that it stays in the rebuilt
                            // list and stays selected even if it is no longer among the supported
                            // ones.
                            UpdateStoreDestination(StoreConfiguration.StoreDestination);
                        }
                        break;
                    case StoreConfigurationEntity.ImageType:
                        // Only visibility is refreshed here; the image type list is not rebuilt on
                        // this event.
                        RaisePropertyChanged(() => IsImageTypeVisible);
                        break;
                    case StoreConfigurationEntity.KeepFileOnLocalMachine:
                        RaisePropertyChanged(() => IsKeepFileOnLocalMachineVisible);
                        break;
                    case StoreConfigurationEntity.UploadAfterEndExam:
                        RaisePropertyChanged(() => IsUploadAfterEndExamVisible);
                        break;
                }
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Copies the dialog's state into the configuration before the base submit runs.
        /// FileFormat, ImageType and StoreDestination must each have a selection, or their
        /// properties are read from null.
        /// </summary>
        protected override void OnSubmit(object obj)
        {
            StoreConfiguration.FileFormat = FileFormat.FileFormat;
            StoreConfiguration.ImageType = ImageType.ImageTypeEnum;
            StoreConfiguration.KeepFileOnLocalMachine = KeepFileOnLocalMachine;
            StoreConfiguration.StoreDestination = StoreDestination.StoreDestination;
            StoreConfiguration.UploadAfterEndExam = UploadAfterEndExam;
            StoreConfiguration.IncludingPatientInfoOnSnapshot = IncludingPatientInfoOnSnapshot;
            StoreConfiguration.AlwaysStoreSingleFrameImage = AlwaysStoreSingleFrameImage;
            StoreConfiguration.AlwaysStoreMultiFrameImage = AlwaysStoreMultiFrameImage;
            // The range's int value is assigned back to the configuration's StorageTimeSpan.
            StoreConfiguration.StorageTimeSpan = StorageTimeSpan.CurrentValue;

            base.OnSubmit(obj);
        }

        protected override void OnClosed()
        {
            base.OnClosed();

            // Unsubscribes before clearing the reference. Afterwards, every member that reads
            // StoreConfiguration needs a new assignment first.
            StoreConfiguration.ValueChanged -= OnValueChanged;
            _storeConfiguration = null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Fills the range, the three option lists and the flags from the configuration. It then
        /// raises notification for the computed visibility properties, whose values do not come
        /// from fields of this class.
        /// </summary>
        private void InitializeParameters()
        {
            if (StoreConfiguration != null)
            {
                // Minimum and maximum are set before CurrentValue, so the range has its final
                // bounds when the value arrives.
                StorageTimeSpan.MinValue = (int) StoreConfiguration.MinStorageTimeSpan;
                StorageTimeSpan.MaxValue = (int) StoreConfiguration.MaxStorageTimeSpan;
                StorageTimeSpan.CurrentValue = (int) StoreConfiguration.StorageTimeSpan;

                UpdateStoreDestination(StoreConfiguration.StoreDestination);
                UpdateFileFormat(StoreConfiguration.FileFormat);
                UpdateImageType(StoreConfiguration.ImageType);

                // Single is assigned before multi. If the configuration has both flags true, the
                // multi assignment clears single, leaving only multi-frame true.
                AlwaysStoreSingleFrameImage = StoreConfiguration.AlwaysStoreSingleFrameImage;
                AlwaysStoreMultiFrameImage = StoreConfiguration.AlwaysStoreMultiFrameImage;
                IncludingPatientInfoOnSnapshot = StoreConfiguration.IncludingPatientInfoOnSnapshot;
                KeepFileOnLocalMachine = StoreConfiguration.KeepFileOnLocalMachine;
                UploadAfterEndExam = StoreConfiguration.UploadAfterEndExam;

                // These read the configuration directly and have no setter to raise their
                // notification, so they are announced explicitly.
                RaisePropertyChanged(() => IsKeepFileOnLocalMachineVisible);
                RaisePropertyChanged(() => IsImageTypeVisible);
                RaisePropertyChanged(() => IsUploadAfterEndExamVisible);
            }
        }

        /// <summary>
        /// Builds a fresh list from the supported image types and replaces the whole property
        /// rather than editing the old list. The requested type is selected if present; otherwise,
        /// or when none is requested, the first entry is selected (null if the list is empty).
        /// </summary>
        private void UpdateImageType(StoreImageTypeEnum? imageTypeEnum = null)
        {
            var imageTypeList = new NotificationList<ImageTypeViewModel>();
            StoreConfiguration.SupportStoreImageTypes.ToList().ForEach(x =>
                imageTypeList.Add(new ImageTypeViewModel(x)));

            ImageTypeList = imageTypeList;
            // Example: with supported [Jpeg, Png] and requested Bmp, no match is found, so Jpeg is
            // selected; with Png requested, Png is selected.
            ImageType = imageTypeEnum == null
                            ? ImageTypeList.FirstOrDefault()
                            : ImageTypeList.FirstOrDefault(x => x.ImageTypeEnum == imageTypeEnum)
                              ?? ImageTypeList.FirstOrDefault();

            // The list notification is raised after the selection has been set, once both are
            // consistent.
            RaisePropertyChanged(() => ImageTypeList);
        }

        /// <summary>
        /// Rebuilds the destination list from the supported destinations and appends the given
        /// destination if it is missing. A configured but no longer supported destination therefore
        /// remains visible and selected. For example, supported [A, B] with current C gives the
        /// list [A, B, C] with C selected.
        /// </summary>
        private void UpdateStoreDestination(StoreDestinationEnum? storeDestination = null)
        {
            var storeDestinationViewModelInfos = new NotificationList<StoreDestinationViewModel>();
            foreach (StoreDestinationEnum destination in StoreConfiguration.SupportDestinations)
            {
                storeDestinationViewModelInfos.Add(new StoreDestinationViewModel(destination));
            }

            if (storeDestination != null
                && storeDestinationViewModelInfos.All(p => p.StoreDestination != storeDestination))
            {
                storeDestinationViewModelInfos.Add(new StoreDestinationViewModel((StoreDestinationEnum) storeDestination));
            }

            StoreDestinationList = storeDestinationViewModelInfos;
            // The match uses StoreConfiguration.StoreDestination rather than the parameter; both
            // callers pass that same value, so they agree.
            StoreDestination = storeDestination == null
                                   ? StoreDestinationList.FirstOrDefault()
                                   : StoreDestinationList.FirstOrDefault(
                                       p => p.StoreDestination == StoreConfiguration.StoreDestination);

            RaisePropertyChanged(() => StoreDestinationList);
        }

        /// <summary>
        /// Same rebuild as the destination list: supported formats first, then the given format
        /// appended if absent. The given format is selected when present, falling back to the first
        /// entry.
        /// </summary>
        private void UpdateFileFormat(StoreFileFormat? fileFormat = null)
        {
            var fileFormats = new NotificationList<FileFormatViewModel>();
            foreach (StoreFileFormat item in StoreConfiguration.SupportStoreFileFormats)
            {
                fileFormats.Add(new FileFormatViewModel(item));
            }
            if (fileFormat != null && fileFormats.All(p => p.FileFormat != fileFormat))
            {
                fileFormats.Add(new FileFormatViewModel((StoreFileFormat)fileFormat));
            }

            FileFormatList = fileFormats;
            // Assigning through the FileFormat property writes the choice back to the
            // configuration and refreshes upload-after-exam visibility.
            FileFormat = fileFormat == null
                ? FileFormatList.FirstOrDefault()
                : FileFormatList.FirstOrDefault(p => p.FileFormat == fileFormat)
                    ?? FileFormatList.FirstOrDefault();

            // Raised last, so bindings see the new list together with its already-set selection.
            RaisePropertyChanged(() => FileFormatList);
        }

        #endregion
    }
}
