/*
 * Prepares a transfer or export of already chosen patients and hands the result to the archive
 * service. After the window is shown, LoadPatients runs on a background task and adds one
 * PatientImageViewModel per loaded patient, always through the main dispatcher. Selecting a
 * patient starts LoadPatientImages, which makes that patient SelectedPatient and then passes its
 * clip images one at a time to the UI thread, where the current format check states decide what is
 * visible and selected. Format toggles and image selection changes update each patient's ignore
 * list and the running TransferFilesSize. OnActive hooks the format events and OnDeActive unhooks
 * them and cancels patient loading; Start and Save turn the checked formats into ExportImageFormat
 * lists for the virtual Execute methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.ArchiveModule.Exporters.V2;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.OBGraphs;
using UtilityService;

namespace Alsaren.Presentation.ViewModels.Archive.Archive
{
    public class DataTransferViewModel : ModalUiViewModel
    {
        /// <summary>
        /// Both are copied from context.Media in the constructor. Usage decides which panels show
        /// and whether the VRD-to-DICOM toggle also drives the VRD format.
        /// </summary>
        protected readonly ExportMedia MediaType;
        protected readonly ExportMediaUsage MediaUsage;

        /// <summary>
        /// Patients picked before the dialog opened. LoadPatients fills each proxy's Patient, and
        /// UpdateTransferFilesInfo counts only proxies whose Patient is non-null.
        /// </summary>
        private readonly ReadOnlyObservableCollection<PatientInfoProxy> _selectedPatients;

        private readonly IPatientManager _patientManager;

        /// <summary>
        /// Backing list for PatientImages. It is added to only on the main dispatcher through
        /// UpdatePatients and cleared in OnDeActive.
        /// </summary>
        private readonly ObservableCollection<PatientImageViewModel> _patientImages;

        private string _transferFilesDescription;
        private long _transferFilesSize;
        /// <summary>
        /// Interval values that reach an ExportImageFormat only through a VRD entry, in
        /// OnStartTransfer or OnSaveSnapshots.
        /// </summary>
        private int _dicomIntervals;
        private int _aviIntervals;
        private PatientImageViewModel _selectedPatient;

        /// <summary>
        /// Kept in a field so OnDeActive can cancel the patient-loading task.
        /// </summary>
        private ITaskManager _loadPatientsTask;

        #region  导出格式相关属性
        public ImageFormatViewModel VrdFormat { get; private set; }
        public ImageFormatViewModel DicomFormat { get; private set; }
        public ImageFormatViewModel AviOrImageForamt { get; private set; }
        /// <summary>
        /// Holds VRD, DICOM and Image in that order. OnStartTransfer exports every entry that is
        /// checked, in this order.
        /// </summary>
        public NotificationList<ImageFormatViewModel> ImageFormats { get; private set; }
        #endregion

        public ReadOnlyObservableCollection<PatientImageViewModel> PatientImages { get; private set; }

        public ToggleCommand ConvertVrdToDicomCommand { get; private set; }

        public ToggleCommand ConvertVrdToAviCommand { get; private set; }

        public ToggleCommand ShutdownAfterTransferCommand { get; private set; }

        public ButtonCommand StartCommand { get; private set; }

        public ButtonCommand SaveSnapshotsCommand { get; private set; }

        public string Title { get; protected set; }

        public string TransferFailedComments { get; protected set; }

        /// <summary>
        /// True only when the dialog is used for Export.
        /// </summary>
        public bool ShowExportFormat
        {
            get
            {
                return MediaUsage == ExportMediaUsage.Export ? true : false;
            }
        }

        /// <summary>
        /// True only for RepairTransfer usage.
        /// </summary>
        public bool ShowFailedComments
        {
            get
            {
                return MediaUsage == ExportMediaUsage.RepairTransfer ? true : false;
            }
        }

        /// <summary>
        /// The constructor never assigns these bounds, so they stay 0 unless a derived class sets
        /// them.
        /// </summary>
        public int VrdToDicomIntervalMin { get; protected set; }

        public int VrdToDicomIntervalMax { get; protected set; }

        public int VrdToAviIntervalMin { get; protected set; }

        public int VrdToAviIntervalMax { get; protected set; }

        public bool ShowUsbDriversList { get; protected set; }

        /// <summary>
        /// Raises change notification only when the value actually changes. AviIntervals below
        /// follows the same rule.
        /// </summary>
        public int DicomIntervals
        {
            get
            {
                return _dicomIntervals;
            }
            set
            {
                if (_dicomIntervals != value)
                {
                    _dicomIntervals = value;
                    RaisePropertyChanged(() => DicomIntervals);
                }
            }
        }

        public int AviIntervals
        {
            get
            {
                return _aviIntervals;
            }
            set
            {
                if (_aviIntervals != value)
                {
                    _aviIntervals = value;
                    RaisePropertyChanged(() => AviIntervals);
                }
            }
        }

        public string TransferFilesDescription
        {
            get
            {
                return _transferFilesDescription;
            }
            private set
            {
                if (_transferFilesDescription != value)
                {
                    _transferFilesDescription = value;
                    RaisePropertyChanged(() => TransferFilesDescription);
                }
            }
        }

        /// <summary>
        /// Set to the sum of the loaded patients' ImageSize by UpdateTransferFilesInfo, then moved
        /// up and down by UpdatePatientImageFilesInfo as images are toggled. For example, a 100 MB
        /// total drops to 95 MB when a 5 MB image is deselected.
        /// </summary>
        public long TransferFilesSize
        {
            get
            {
                return _transferFilesSize;
            }
            private set
            {
                if (_transferFilesSize != value)
                {
                    _transferFilesSize = value;
                    RaisePropertyChanged(() => TransferFilesSize);
                }
            }
        }

        /// <summary>
        /// Clears IsSelected on the previous patient before replacing it, so an older patient is no
        /// longer marked as selected. This setter does not set IsSelected on the new value, and
        /// assigning the same instance does nothing.
        /// </summary>
        public PatientImageViewModel SelectedPatient
        {
            get
            {
                return _selectedPatient;
            }
            set
            {
                if (_selectedPatient != value)
                {
                    if (_selectedPatient != null)
                    {
                        _selectedPatient.IsSelected = false;
                    }
                    _selectedPatient = value;
                    RaisePropertyChanged(() => SelectedPatient);
                }
            }
        }

        /// <summary>
        /// All three formats start checked. The conversion and shutdown toggles start hidden and
        /// unchecked. Start is visible but stays disabled until LoadPatients reaches its finally
        /// block, and Save starts hidden.
        /// </summary>
        internal DataTransferViewModel(DataTransferContext context)
        {
            _patientManager = ServiceManager.Instance.GetService<IPatientManager>();

            _selectedPatients = context.SelectedPatients;
            _patientImages = new ObservableCollection<PatientImageViewModel>();

            PatientImages = _patientImages.AsReadOnly();

            Cancel.Description = "Back";

            ShowUsbDriversList = false;

            MediaType = context.Media.Type;
            MediaUsage = context.Media.Usage;

            VrdFormat = new ImageFormatViewModel("VRD", ExportImageFormatEnum.VRD, OnImageFormatCommandExecuted) { Icon = IconEnum.EXPORT_VRD_FORMAT, IsChecked = true };
            DicomFormat = new ImageFormatViewModel("DICOM", ExportImageFormatEnum.DICOM, OnImageFormatCommandExecuted) { Icon = IconEnum.EXPORT_DICOM_FORMAT, IsChecked = true };
            AviOrImageForamt = new ImageFormatViewModel(TranslateHelper.Translate("Image", true, false),
                                                        ExportImageFormatEnum.IMAGE, OnImageFormatCommandExecuted) { Icon = IconEnum.EXPORT_IMAGEFORMAT, IsChecked = true };
            ImageFormats = new NotificationList<ImageFormatViewModel>(null, 4) { VrdFormat, DicomFormat, AviOrImageForamt };

            ConvertVrdToDicomCommand = new ToggleCommand("ConvertVrdToDicom", OnConvertVrdToDicomCommandExecuted)
                                           {
                                               IsChecked = false,
                                               Description = "ConvertVrdToDicom",
                                               IsVisible = false
                                           };

            ConvertVrdToAviCommand = new ToggleCommand("ConvertVrdToAvi", OnConvertVrdToAviCommandExecuted)
            {
                IsChecked = false,
                Description = "ConvertVrdToAvi",
                IsVisible = false
            };

            ShutdownAfterTransferCommand = new ToggleCommand("ShutdownAfterTransfer")
                                               {
                                                   IsChecked = false,
                                                   Description = "ShutdownAfterTransfer",
                                                   IsVisible = false
                                               };

            StartCommand = new ButtonCommand("Start", OnStartTransfer)
                               {
                                   Description = "Start",
                                   Icon = IconEnum.COMMUNICATION_UPLOAD,
                                   IsVisible = true,
                                   IsEnabled = false
                               };

            SaveSnapshotsCommand = new ButtonCommand("Save", OnSaveSnapshots)
                                       {
                                           Description = "Save",
                                           Icon = IconEnum.CBOARD_SAVE,
                                           IsVisible = false,
                                           IsEnabled = false
                                       };
        }

        #region Commands

        /// <summary>
        /// Keeps at least one format checked. An unchecked format is checked again and the method
        /// returns. A checked format is unchecked only if another format is also checked. Example:
        /// with only DICOM checked, clicking DICOM counts one checked format, so DICOM stays
        /// checked.
        /// </summary>
        private void OnImageFormatCommandExecuted(object obj)
        {
            ImageFormatViewModel imageFormat = obj as ImageFormatViewModel;

            if (imageFormat != null)
            {
                //if not check always running this.
                if (!imageFormat.IsChecked)
                {
                    imageFormat.IsChecked = true;
                    return;
                }

                int selectedCount = ImageFormats.Count(x => x.IsChecked == true);
                if (selectedCount > 1)
                {
                    imageFormat.IsChecked = false;
                }
                else
                {
                    imageFormat.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Matches the image's ImageType text against the format's enum name. The IMAGE format also
        /// claims types that contain "IMAGE" or equal "AVI". A match takes its visibility and
        /// selection from the format, is added to SelectedPatient, and updates the ignore list. A
        /// non-match is left alone, so an image whose only matching format is skipped by the caller
        /// is never added. The caller must ensure SelectedPatient is non-null.
        /// </summary>
        private void UpdateImageState(ImageFormatViewModel format, ViewModeImageTransfer image)
        {
            bool state = format.IsChecked;

            if (image.ImageType == format.ImageFormat.ToString() ||
                (image.ImageType.Contains("IMAGE") || image.ImageType == "AVI") && format.ImageFormat == ExportImageFormatEnum.IMAGE)
            {
                image.IsVisible = state;
                image.IsSelected = state;

                SelectedPatient.AddImageToPatient(image);
                SelectedPatient.Patient.UpdateNeedIgnoreImages(state, image.ImageId);
            }
        }

        /// <summary>
        /// Reapplies a format's new check state to SelectedPatient's images of that type that are
        /// already loaded. Unlike UpdateImageState, it adds nothing to the patient. It does nothing
        /// when no patient is selected, and a format outside the three branches leaves typeImages
        /// empty.
        /// </summary>
        private void OnImageFormatIsCheckedChanged(object sender, EventArgs e)
        {
            ImageFormatViewModel imageFormat = sender as ImageFormatViewModel;

            if (imageFormat != null)
            {
                ExportImageFormatEnum format = imageFormat.ImageFormat;
                Boolean state = imageFormat.IsChecked;

                if (SelectedPatient != null)
                {
                    List<ViewModeImageTransfer> typeImages = new List<ViewModeImageTransfer>();

                    if (format == ExportImageFormatEnum.DICOM)
                    {
                        typeImages = (from x in SelectedPatient.ClipImages where x.ImageType == ExportImageFormatEnum.DICOM.ToString() select x).ToList();
                    }
                    else if (format == ExportImageFormatEnum.VRD)
                    {
                        typeImages = (from x in SelectedPatient.ClipImages where x.ImageType == ExportImageFormatEnum.VRD.ToString() select x).ToList();
                    }
                    else if (format == ExportImageFormatEnum.IMAGE)
                    {
                        typeImages = (from x in SelectedPatient.ClipImages where x.ImageType.Contains("IMAGE") || x.ImageType == "AVI" select x).ToList();
                    }

                    foreach (ViewModeImageTransfer image in typeImages)
                    {
                        image.IsVisible = state;
                        image.IsSelected = state;

                        // Records per-image inclusion on the patient itself, and that record
                        // travels with the PatientImage into the export.
                        SelectedPatient.Patient.UpdateNeedIgnoreImages(state, image.ImageId);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the image's size when it is both selected and visible, and subtracts it otherwise.
        /// The result is adjusted relative to the current total, not recomputed.
        /// </summary>
        private void UpdatePatientImageFilesInfo(ViewModeImageTransfer imageTransfer)
        {
            if (imageTransfer.IsSelected && imageTransfer.IsVisible)
            {
                TransferFilesSize += imageTransfer.Image.ImageSize;
            }
            else
            {
                TransferFilesSize -= imageTransfer.Image.ImageSize;
            }
        }

        /// <summary>
        /// Acts only in RepairTransfer. It copies the toggle onto VrdFormat and then reapplies that
        /// format to the loaded images directly, passing null event args.
        /// </summary>
        private void OnConvertVrdToDicomCommandExecuted(object obj)
        {
            if (MediaUsage == ExportMediaUsage.RepairTransfer)
            {
                VrdFormat.IsChecked = ConvertVrdToDicomCommand.IsChecked;
                OnImageFormatIsCheckedChanged(VrdFormat, null);
            }
        }

        private void OnConvertVrdToAviCommandExecuted(object obj)
        {

        }




        /// <summary>
        /// Returns null for report-document and OB graph images, and callers filter these out.
        /// Every other image is wrapped, preselected, and subscribed so later selection changes
        /// update the size and the ignore list.
        /// </summary>
        private ViewModeImageTransfer CreateImage(ClipImage clipImage)
        {
            if (clipImage.ImageType != ReportDocumentImageType.Instance.Id && clipImage.ImageType != ObGraphImageType.Instance.Id)
            {
                var image = new ViewModeImageTransfer(clipImage) { IsSelected = true };
                image.IsSelectedChanged += OnImageIsSelectedChanged;

                return image;
            }

            return null;
        }

        /// <summary>
        /// Deselecting any single image unchecks the patient's select-all toggle. Every change, in
        /// either direction, is written to the patient's ignore list by ImageId.
        /// </summary>
        private void OnImageIsSelectedChanged(object sender, EventArgs e)
        {
            var imageTransfer = sender as ViewModeImageTransfer;

            if (imageTransfer != null)
            {
                UpdatePatientImageFilesInfo(imageTransfer);

                if (SelectedPatient != null)
                {
                    if (!imageTransfer.IsSelected)
                    {
                        SelectedPatient.SelectAllCommand.IsChecked = false;
                    }

                    SelectedPatient.Patient.UpdateNeedIgnoreImages(imageTransfer.IsSelected, imageTransfer.ImageId);
                }
            }
        }

        #endregion

        /// <summary>
        /// The Image format is hooked only when it is visible or the usage is ExportOfficeReport.
        /// OnDeActive and UpdateSelectedPatientImage test the same condition, so subscription and
        /// unsubscription stay paired.
        /// </summary>
        public override void OnActive()
        {
            base.OnActive();

            VrdFormat.IsCheckedChanged += OnImageFormatIsCheckedChanged;
            DicomFormat.IsCheckedChanged += OnImageFormatIsCheckedChanged;

            if (AviOrImageForamt.IsVisible == true || MediaUsage == ExportMediaUsage.ExportOfficeReport)
            {
                AviOrImageForamt.IsCheckedChanged += OnImageFormatIsCheckedChanged;
            }
        }

        /// <summary>
        /// Loading starts only once the window is showing. The task manager is stored so OnDeActive
        /// can cancel it.
        /// </summary>
        public override void ContinuedAfterWindowShow()
        {
            _loadPatientsTask = TaskManagerFactory.Instance.GetTaskManager("LoadPatientsForTransfer",
                System.Threading.ThreadPriority.Normal);

            _loadPatientsTask.StartNewTaskProxy("LoadPatients", LoadPatients);
        }

        #region LoadPatients

        /// <summary>
        /// Runs on the task thread. Each patient is loaded on its own by primary key, with exams
        /// and without documents, and patients that come back null are skipped. An exception is
        /// logged and skips the remaining patients. The finally block still enables the commands,
        /// so Start becomes usable even after a failure.
        /// </summary>
        private void LoadPatients(TaskProxy taskProxy)
        {
            try
            {
                using (new AuditTrial(string.Format("DataTransfer.LoadPatients,Count:{0}", _selectedPatients.Count)))
                {
                    foreach (PatientInfoProxy patientProxy in _selectedPatients)
                    {
                        PatientInfo patientInfo =
                                _patientManager.LoadPatientInfoes(new[] { patientProxy.PatientPrimaryKey }, true, false, null).
                                FirstOrDefault();

                        if (patientInfo != null)
                        {
                            patientProxy.Patient = patientInfo;
                            var patientImage = new PatientImage(patientProxy);
                            var patientImageViewModel = new PatientImageViewModel(patientImage);
                            patientImageViewModel.SelectedChanged += OnPatientIsSelectedChanged;

                            // Marshals the add to the UI thread, because this method runs in the
                            // background.
                            UpdatePatients(patientImageViewModel);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Archive DataTransferWindow LoadPatientImages exception:{0}", ex);
            }
            finally
            {
                UpdateCommandsState();
            }
        }

        /// <summary>
        /// Runs on the UI thread, called from UpdateCommandsState and UpdateSelectedPatient. The
        /// size is recomputed from scratch, which discards any adjustments previously made by image
        /// toggles.
        /// </summary>
        private void UpdateTransferFilesInfo()
        {
            TransferFilesDescription = string.Format(TranslateHelper.Translate("TransferFilesCount", true, false), _selectedPatients.Count(patient => patient.Patient != null));
            TransferFilesSize = _selectedPatients.Where(patient => patient.Patient != null).Sum(patient => patient.Patient.ImageSize);
        }
        #endregion

        #region PatientImageViewModel

        /// <summary>
        /// Deselecting a patient clears its images at background priority, but only if images were
        /// loaded. Selecting a patient starts a new LoadImages task, with the view model passed as
        /// the task tag.
        /// </summary>
        private void OnPatientIsSelectedChanged(object sender, PatientSelectedChangedArgs e)
        {
            var selectedPatient = ((PatientImageViewModel)sender);
            var isSelected = e.IsSelected;

            if (!isSelected)
            {
                if (selectedPatient.ClipImages != null)
                {
                    ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background,
                        new Action(selectedPatient.ClearImages));
                }
            }
            else
            {
                ITaskManager taskManager = TaskManagerFactory.Instance.GetTaskManager("LoadImagesForTransfer",
                    System.Threading.ThreadPriority.Normal);

                taskManager.StartNewTaskProxy("LoadImages", LoadPatientImages, tag: selectedPatient);
            }
        }

        /// <summary>
        /// Reloads the patient with exams and stores the result on its proxy. It then synchronously
        /// makes this patient SelectedPatient and refreshes the totals on the UI thread, and feeds
        /// the images in afterwards. Each image is applied only if this patient is still selected,
        /// so switching patients mid-load drops the remaining images. The finally block always
        /// rechecks select-all on whichever patient is selected at that moment.
        /// </summary>
        private void LoadPatientImages(TaskProxy taskProxy)
        {
            var patientImage = (PatientImageViewModel)taskProxy.Tag;
            Guid patientId = patientImage.Patient.PatientProxy.PatientPrimaryKey;

            try
            {
                using (new AuditTrial("DataTransfer.LoadImages"))
                {
                    Func<ClipImage, ViewModeImageTransfer, bool> predicate = (clipImage, viewModeImage) => clipImage == viewModeImage.Image;

                    var selectedPatient = _patientManager.LoadPatientInfoes(new[] { patientId },
                        exams: true,
                        includeDocuments: false, 
                        documentTrait: null).FirstOrDefault();

                    if (selectedPatient != null)
                    {
                        patientImage.Patient.PatientProxy.Patient = selectedPatient;

                        var exams = selectedPatient.ExamInfos;

                        var scanInfos = new ObservableCollection<ScanInfo>();
                        foreach (var exam in exams)
                        {
                            scanInfos.AddRange(exam.ScanInfos);
                        }

                        // Flattens the clipboard images of every scan in every exam through
                        // CreateImage and drops the nulls it returns for report and OB graph
                        // images.
                        var images =
                                (from ex in selectedPatient.ExamInfos
                                from scan in ex.ScanInfos select scan.ClipboardImages.Select(CreateImage)).
                                SelectMany(x => x).Where(x => x != null).ToList();

                        ServiceManager.MainDispatcher.Invoke(new Action<PatientImageViewModel>(UpdateSelectedPatient), patientImage);

                        foreach (var image in images)
                        {
                            // Waits 50 ms per image, so a patient with 40 images takes at least 2
                            // seconds to fill in.
                            Thread.Sleep(50);

                            if (image == null)
                            {
                                continue;
                            }

                            // Captures this iteration's image for the dispatcher lambda.
                            var temp = image;

                            // Invoke blocks this task until the UI thread has applied the image,
                            // so images arrive in list order.
                            ServiceManager.MainDispatcher.Invoke(new Action(() =>
                            {
                                if (SelectedPatient == patientImage)
                                {
                                    UpdateSelectedPatientImage(temp);
                                }
                            }));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Archive DataTransferWindow Load Images of Patient:{0} exception:{1}", patientId, ex);
            }
            finally
            {
                ServiceManager.MainDispatcher.Invoke(new Action(UpdateSelectedPatientSelectAllCommand));
            }
        }

        private void UpdateSelectedPatient(PatientImageViewModel patientImage)
        {
            SelectedPatient = patientImage;

            UpdateTransferFilesInfo();
        }

        /// <summary>
        /// Runs each format's matching on the image, so the image is added once for each format it
        /// matches. Errors are logged per image, so one failing image does not abort the Invoke
        /// loop in LoadPatientImages.
        /// </summary>
        private void UpdateSelectedPatientImage(ViewModeImageTransfer image)
        {
            try
            {
                if (SelectedPatient != null)
                {
                    UpdateImageState(VrdFormat, image as ViewModeImageTransfer);
                    UpdateImageState(DicomFormat, image as ViewModeImageTransfer);

                    if (AviOrImageForamt.IsVisible == true || MediaUsage == ExportMediaUsage.ExportOfficeReport)
                    {
                        UpdateImageState(AviOrImageForamt, image as ViewModeImageTransfer);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("DataTransfer.LoadPatientImages exception:{0}", ex);
            }
        }

        private void UpdateSelectedPatientSelectAllCommand()
        {
            if (SelectedPatient != null)
            {
                SelectedPatient.SelectAllCommand.IsChecked = true;
            }
        }

        /// <summary>
        /// On the UI thread, it enables whichever of Start and Save is visible and refreshes the
        /// totals. Off the UI thread, it re-posts itself at background priority. Save is hidden in
        /// this class, so it stays disabled unless a derived class shows it.
        /// </summary>
        private void UpdateCommandsState()
        {
            if (ServiceManager.MainDispatcher.CheckAccess())
            {
                if (StartCommand.IsVisible)
                {
                    StartCommand.IsEnabled = true;
                }

                if (SaveSnapshotsCommand.IsVisible)
                {
                    SaveSnapshotsCommand.IsEnabled = true;
                }

                UpdateTransferFilesInfo();
            }
            else
            {
                ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background,
                   new Action(UpdateCommandsState));
            }
        }

        /// <summary>
        /// Uses the same pattern as UpdateCommandsState: it adds directly on the UI thread and
        /// otherwise re-posts itself with the same argument.
        /// </summary>
        private void UpdatePatients(PatientImageViewModel patientImage)
        {
            if (ServiceManager.MainDispatcher.CheckAccess())
            {
                _patientImages.Add(patientImage);
                RaisePropertyChanged(() => PatientImages);
            }
            else
            {
                ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background, new Action<PatientImageViewModel>(UpdatePatients), patientImage);
            }
        }
        #endregion

        /// <summary>
        /// Clears the patient list, unhooks the format events under the same condition OnActive
        /// used, and cancels patient loading before the base class deactivates.
        /// </summary>
        public override void OnDeActive()
        {
            _patientImages.Clear();

            VrdFormat.IsCheckedChanged -= OnImageFormatIsCheckedChanged;
            DicomFormat.IsCheckedChanged -= OnImageFormatIsCheckedChanged;

            if (AviOrImageForamt.IsVisible == true || MediaUsage == ExportMediaUsage.ExportOfficeReport)
            {
                AviOrImageForamt.IsCheckedChanged -= OnImageFormatIsCheckedChanged;
            }

            _loadPatientsTask.CancelAllTasks();

            base.OnDeActive();
        }


        /// <summary>
        /// Collects the checked formats in ImageFormats order. Only the VRD entry carries the
        /// conversion flags and intervals. Every loaded patient is exported whichever one is
        /// selected, and per-image choices travel on each PatientImage rather than in this format
        /// list.
        /// </summary>
        private void OnStartTransfer(object obj)
        {
            var imageFormats = ImageFormats.Where(format => format.IsChecked).
                               Select(format => format.ImageFormat).ToArray();

            var patientExportList = new NotificationList<ExportImageFormat>(null, 4);

            foreach (ExportImageFormatEnum format in imageFormats)
            {
                var imageFormat = new ExportImageFormat(format);

                if (format == ExportImageFormatEnum.VRD)
                {
                    imageFormat.ConvertVrdToDicom = ConvertVrdToDicomCommand.IsChecked;
                    imageFormat.DicomTimeIntervals = DicomIntervals;

                    imageFormat.ConvertVrdToAvi = ConvertVrdToAviCommand.IsChecked;
                    imageFormat.AviTimeIntervals = AviIntervals;
                }

                patientExportList.Add(imageFormat);
            }

            var patientImages = new NotificationList<PatientImage>(from patientImage in _patientImages select patientImage.Patient);


            SaveItemGroup saveGroup = new PatientExportItemGroup(patientImages);

            ExecuteExportPatientsData(saveGroup, patientExportList, ShutdownAfterTransferCommand.IsChecked);
        }

        /// <summary>
        /// Virtual so derived dialogs can route the export elsewhere. The default resolves
        /// IArchiveService and exports to MediaType without media metadata.
        /// </summary>
        protected virtual void ExecuteExportPatientsData(SaveItemGroup group,
                                                                 IReadableList<ExportImageFormat> formats, Boolean autoShutdown)
        {

            var archiveService = ServiceManager.Instance.GetService<IArchiveService>();

            archiveService.ExportPatientsData(group, MediaType, formats, autoShutdown, mediaMetadata: null);
        }

        /// <summary>
        /// Always builds a single VRD format, whatever format checkboxes are set, carrying the
        /// current conversion toggles and intervals.
        /// </summary>
        private void OnSaveSnapshots(object obj)
        {
            var patientImages = new NotificationList<PatientImage>(from patientImage in _patientImages select patientImage.Patient);

            SaveItemGroup imageGroup = new PatientExportItemGroup(patientImages);

            var patientExportList = new NotificationList<ExportImageFormat>(null, 4);

            var format = new ExportImageFormat(ExportImageFormatEnum.VRD)
            {
                ConvertVrdToDicom = ConvertVrdToDicomCommand.IsChecked,
                DicomTimeIntervals = DicomIntervals,
                ConvertVrdToAvi = ConvertVrdToAviCommand.IsChecked,
                AviTimeIntervals = AviIntervals
            };

            patientExportList.Add(format);

            ExecuteSaveSnapshots(imageGroup, patientExportList);
        }

        /// <summary>
        /// Virtual like ExecuteExportPatientsData. The default hands the group to
        /// IArchiveService.SaveSnapshots for MediaType.
        /// </summary>
        protected virtual void ExecuteSaveSnapshots(SaveItemGroup group,
              IReadableList<ExportImageFormat> formats)
        {
            var archiveService = ServiceManager.Instance.GetService<IArchiveService>();

            archiveService.SaveSnapshots(group, MediaType, formats);
        }

    }
}
