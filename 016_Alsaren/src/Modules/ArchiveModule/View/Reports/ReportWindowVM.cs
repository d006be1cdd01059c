/*
 * Drives a modal report window: the user edits a report for an exam, previews it as a fixed
 * document, and prints it, exports it to a USB volume or stores it to disk. The selected printer's
 * provider name picks a ReportStorage. That storage decides which editing sections are shown and
 * which output delegates exist, and every command's can-execute test reads it. Setting the exam
 * rebuilds the list of stored report images. Selecting one of them previews it; otherwise a
 * preview is generated from the editor. A one-second timer started on activation triggers an
 * automatic preview once the worksheet is synchronized, and storing, USB export and
 * default-storage printing regenerate the preview unless a temporary one already exists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;
using Alsaren.Modules.ArchiveModule.CustomEventArgs;
using Alsaren.Modules.ArchiveModule.View.Reports.Sections;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Modules.Dicom.View.ViewModels.Reports;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.View;
using Alsaren.Modules.PrintModule;
using Alsaren.Modules.SystemSettingModule.ViewModels.Print;
using Alsaren.Services.MessageService;
using Alsaren.Services.SystemServices;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.CustomEventArgs;
using Alsaren.Services.StorageVolumeService.Enums;
using Alsaren.Utilities;

namespace Alsaren.Modules.ArchiveModule.View.Reports
{
	/// <summary>
	/// 报告View Model
	/// </summary>
	public class ReportWindowVM : ModalUiViewModel
	{
		#region Fields

		/// <summary>
		/// Set by OnActive and cleared by OnDeActive; the preview timer only generates a preview
		/// while this is true.
		/// </summary>
		private bool _isActive;
		protected ExamInfo _currentExam;
		/// <summary>
		/// The document shown in the preview pane; the PreviewingReport setter loads each new one
		/// and closes the one it replaces.
		/// </summary>
		private FixedReportDocument _previewingReport;
		protected ReportClipImageViewModel _selectedReportClipImage;
		private readonly IDeviceManager _deviceManager;
		/// <summary>
		/// Chosen from the printer's provider name; each can-execute test returns false while it is
		/// null or lacks the needed output delegate.
		/// </summary>
		private ReportStorage _reportStorage;
		/// <summary>
		/// One-shot timer: OnPreivewTimeout stops it on every tick and restarts it only while the
		/// worksheet is still unsynchronized.
		/// </summary>
		private DispatcherTimer _previewTimer;

		/// <summary>
		/// Remembers the last template section made visible, so OnSelectedPrinterChanged resets a
		/// section only when the section name actually changes.
		/// </summary>
		private TemplateSection _previousTemplateSection;

		/// <summary>
		/// When the current exam is closed, reports are stored into this exam instead: the
		/// patient's latest open exam, or a new one. Its scan infos are merged into the listed
		/// report images.
		/// </summary>
		private ExamInfo _templateAutoCreatExam;
		/// <summary>
		/// Image ids already present on the substitute exam when it was chosen;
		/// RefeshReportDocuments skips them so only reports stored from this window are added to
		/// the list.
		/// </summary>
		private IList<string> _autoCreatExamHistoryClipImgIds;
		private const string ReportPrinterKeyName = "ReportPrinter";
		private readonly ISystemSettingManager _systemSettingManager;

		/// <summary>
		/// Keyed by ReportPrinterKeyName; its provider name selects the storage, and its
		/// configuration supplies the printer name and page settings used for printing.
		/// </summary>
		private readonly PrinterSelectorViewModel _printerSelector;

		//表示是否进行数据处理
		private readonly ProcessingBreaker _previewBreaker;

		#endregion Fields

		public PrinterInfoViewModel PrinterInfo
		{
			get { return _printerSelector.PrinterInfo; }
		}

		public ButtonCommand ConfigDetailCommand
		{
			get { return _printerSelector.ConfigDetailCommand; }
		}

		/// <summary>
		/// A different storage makes the current preview obsolete, so it is dropped, and the four
		/// storage-dependent commands re-query their availability.
		/// </summary>
		protected ReportStorage ReportStorage
		{
			get { return _reportStorage; }
			set
			{
				if (_reportStorage != value)
				{
					PreviewingReport = null;
					_reportStorage = value;
					PreviewCommand.RaiseCanExecuteChanged();
					StoreCommand.RaiseCanExecuteChanged();
					ExportToUsbCommand.RaiseCanExecuteChanged();
					PrintCommand.RaiseCanExecuteChanged();
				}
			}
		}

		public ReportEditViewModel ReportEditViewModel { get; private set; }

		public ObservableCollection<ReportClipImageViewModel> ReportClipImages { get; private set; }

		/// <summary>
		/// Selecting a stored report image previews that image directly; clearing the selection
		/// regenerates a preview from the editor.
		/// </summary>
		public ReportClipImageViewModel SelectedReportClipImage
		{
			get { return _selectedReportClipImage; }
			set
			{
				if (_selectedReportClipImage != value)
				{
					_selectedReportClipImage = value;
					PreviewCommand.RaiseCanExecuteChanged();
					SetPreviewingReport();
					RaisePropertyChanged(() => SelectedReportClipImage);
				}
			}
		}

		/// <summary>
		/// With an image selected, wraps the stored image in a FixedReportDocument; with none, runs
		/// PreviewCommand to build one from the editor's current content.
		/// </summary>
		protected virtual void SetPreviewingReport()
		{
			if (_selectedReportClipImage != null)
			{
				PreviewingReport = new FixedReportDocument(_selectedReportClipImage.Image);
			}
			else
			{
				PreviewCommand.Execute(null);
			}
		}

		public FixedReportDocument PreviewingReport
		{
			get { return _previewingReport; }
			protected set
			{
				// The new document is loaded before change notification is raised, and the old one
				// is closed only after it. Print, store and export availability then follow the
				// new value.
				if (_previewingReport != value)
				{
					var oldPreviewingReport = _previewingReport;
					_previewingReport = value;

					if (_previewingReport != null)
					{
						_previewingReport.Load();
					}

					RaisePropertyChanged(() => PreviewingReport);

					if (oldPreviewingReport != null)
					{
						oldPreviewingReport.Close();
					}

					PrintCommand.RaiseCanExecuteChanged();
					StoreCommand.RaiseCanExecuteChanged();
					ExportToUsbCommand.RaiseCanExecuteChanged();
				}
			}
		}

		public ButtonCommand PrintCommand { get; private set; }

		public ButtonCommand ExportToUsbCommand { get; private set; }

		public ButtonCommand PreviewCommand { get; protected set; }

		public ButtonCommand StoreCommand { get; private set; }

		public bool IsActive
		{
			get { return _isActive; }
			protected set
			{
				if (_isActive != value)
				{
					_isActive = value;
					RaisePropertyChanged(() => IsActive);
				}
			}
		}

		protected ExamInfo CurrentExam
		{
			get { return _currentExam; }
			// A new exam rebuilds the report image list, pushes the exam into the editor and
			// re-evaluates Store, which requires an exam.
			private set
			{
				if (_currentExam != value)
				{
					_currentExam = value;
					RefeshReportDocuments();
					ReportEditViewModel.Update(_currentExam);
					StoreCommand.RaiseCanExecuteChanged();
				}
			}
		}

		#region Constructors and Destructor

		/// <summary>
		/// Starts with the storage registered under an empty provider name as a fallback until
		/// Update applies the printer's storage. The preview timer is created here but only started
		/// in OnActive.
		/// </summary>
		public ReportWindowVM()
		{
			_previewBreaker = new ProcessingBreaker();
			_previousTemplateSection = null;
			_deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();

			ReportEditViewModel = new ReportEditViewModel();
			ReportClipImages = new ObservableCollection<ReportClipImageViewModel>();
			_autoCreatExamHistoryClipImgIds = new List<string>();
			_printerSelector = new PrinterSelectorViewModel(ReportPrinterKeyName, true);
			_printerSelector.PrinterSelectionChanged += PrinterSelectorOnPrinterSelectionChanged;

			ExportToUsbCommand = new ButtonCommand(
				"USB", OnExportToUsbCommandExecuted,
				OnExportToUsbCommandCanExecuted, "StoretoUSB")
			{
				Icon = IconEnum.Images_low
			};

			PrintCommand = new ButtonCommand(
				"Print", OnPrintCommandExecuted,
				OnPrintCommandCanExecuted, "Print")
			{
				Icon = IconEnum.PrintImageAll
			};


			PreviewCommand = new ButtonCommand(
				"Preview", OnPreviewCommandExecuted,
				OnPreviewCommandCanExecuted, "Preview")
								{
									Icon = IconEnum.patientRecordPicture
								};

			StoreCommand = new ButtonCommand(
				"Store", OnStoreCommandExecuted,
				OnStoreCommandCanExecuted, "Store")
			{
				Icon = IconEnum.Save
			};

			_reportStorage = ReportStorage.GetStorage(string.Empty);

			#region Set up Preview Scene

			_previewTimer = new DispatcherTimer();
			_previewTimer.Tick += OnPreivewTimeout;
			_previewTimer.Interval = TimeSpan.FromSeconds(1);

			#endregion Set up Preview Scene
			_systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
		}

		/// <summary>
		/// Refreshes the bound printer properties and print availability, then re-derives the
		/// storage and section visibility for the new printer.
		/// </summary>
		private void PrinterSelectorOnPrinterSelectionChanged(object sender, EventArgs eventArgs)
		{
			RaisePropertyChanged(() => PrinterInfo);
			RaisePropertyChanged(() => ConfigDetailCommand);
			PrintCommand.RaiseCanExecuteChanged();
			OnSelectedPrinterChanged();
		}

		#endregion Constructors and Destructor

		/// <summary>
		/// Clears any substitute exam before setting the exam, so the list rebuild does not merge
		/// scans from a previous session. The storage is re-derived first because the printer type
		/// may have changed. A null context leaves no exam and hides Cancel.
		/// </summary>
		public void Update(ShowReportArgs context)
		{
			bool isShowCancelSet = false;
			ExamInfo currentExam = null;
			_templateAutoCreatExam = null;

			//考虑打印机类型变化的情况
			OnSelectedPrinterChanged();

			if (context != null)
			{
				currentExam = context.ExamInfo;
				isShowCancelSet = context.IsShowCancel;
			}

			CurrentExam = currentExam;
			Cancel.IsVisible = isShowCancelSet;
		}

		#region Methods

		/// <summary>
		/// Subscribes to storage volume changes so USB export availability follows drives being
		/// attached or removed. The Store button is shown only when an exam is set.
		/// </summary>
		public override void OnActive()
		{
			base.OnActive();

			if (_deviceManager != null)
			{
				_deviceManager.StorageVolumeChanged += OnStorageVolumeChanged;
			}
			IsActive = true;

			ReportEditViewModel.IsActive = true;

			StoreCommand.IsVisible = CurrentExam != null;

			if (OnPreviewCommandCanExecuted(null))
			{
				// Stopping before starting restarts the one-second countdown if the timer was
				// already running.
				_previewTimer.Stop();
				_previewTimer.Start();
			}
		}

		/// <summary>
		/// The preview is queued on the main dispatcher at ApplicationIdle priority so it runs
		/// after pending UI work. An unsynchronized worksheet re-arms the timer for another second
		/// instead of previewing stale data.
		/// </summary>
		private void OnPreivewTimeout(object sender, EventArgs e)
		{
			_previewTimer.Stop();
			if (IsActive && OnPreviewCommandCanExecuted(null))
			{
				var activeWorkSheet = ReportEditViewModel.WorkSheetSection.WorkSheet;

				if (!activeWorkSheet.IsSynchronized)
				{
					_previewTimer.Start();
					return;
				}

				Infrastructure.ServiceManager.MainDispatcher.BeginInvoke(new Action(() => PreviewCommand.Execute(null)), DispatcherPriority.ApplicationIdle);
			}
		}

		/// <summary>
		/// Looks up storage by provider name and falls back to the empty-name storage. For example,
		/// a provider with no storage registered gets the default behaviour.
		/// </summary>
		private void OnSelectedPrinterChanged()
		{
			ReportStorage reportStorage = ReportStorage.GetStorage(_printerSelector.PrintConfiguration.ProviderName);

			if (reportStorage == null)
			{
				reportStorage = ReportStorage.GetStorage(string.Empty);
			}

			// ReSharper disable once PossibleNullReferenceException
			var templateSection = ReportEditViewModel.TemplateSections.FirstOrDefault(x => x.SectionName == reportStorage.TemplateSectionName);
			if (templateSection != null)
			{
				templateSection.IsVisible = true;

				// The section is reset only when it differs from the previous one, so reselecting
				// a printer that uses the same template keeps the user's template settings.
				if (_previousTemplateSection == null || !String.Equals(_previousTemplateSection.SectionName, templateSection.SectionName))
				{
					_previousTemplateSection = templateSection;
					templateSection.Reset();
				}
			}

			// Makes the storage's default section the only selected one; if no section has that
			// name, the current selection is kept.
			var newDefaultSection = ReportEditViewModel.Sections.FirstOrDefault(x => x.Name == reportStorage.DefaultSectionName);
			if (newDefaultSection != null)
			{
				foreach (var section in ReportEditViewModel.Sections)
				{
					section.IsSelected = false;
				}
				newDefaultSection.IsSelected = true;
			}

			ReportEditViewModel.PatientInfoSection.IsVisible = reportStorage.SupportPatientInfo;

			ReportEditViewModel.ClipImageSection.IsVisible = reportStorage.SupportImageZone;

			ReportEditViewModel.ObGraphsSection.IsVisible = reportStorage.SupportOBGraph;

			ReportEditViewModel.WorkSheetSection.IsVisible = reportStorage.SupportWorksheet;

			ReportEditViewModel.CommentSection.IsVisible = reportStorage.SupportComment;

			// Assigned last: the setter clears the preview and refreshes the commands, which
			// reflects the sections configured above.
			ReportStorage = reportStorage;
		}

		/// <summary>
		/// Lists report-document clipboard images from every scan of the current exam plus the
		/// substitute exam. They are numbered consecutively from 1 across all scans, and history
		/// ids are skipped without using up a number.
		/// </summary>
		protected virtual void RefeshReportDocuments()
		{
			ReportClipImages.Clear();

			if (_currentExam != null)
			{
				var scanInfos = _currentExam.ScanInfos.ToList();
				//将自动创建的检查报告看做是相应的检查.获取scaninfos时可以配合使用
				if (_templateAutoCreatExam != null)
				{
					scanInfos.AddRange(_templateAutoCreatExam.ScanInfos);
				}

				int no = 1;

				foreach (var scanInfo in scanInfos)
				{
					var imageList = scanInfo.ClipboardImages.Where(x => string.Equals(x.ImageType,
						ReportDocumentImageType.Instance.Id));
				   
					foreach (var reportImage in imageList)
					{
						if (_autoCreatExamHistoryClipImgIds.Contains(reportImage.ImageId))
						{
							continue;
						}

						ReportClipImages.Add(new ReportClipImageViewModel(reportImage, no++, null));
					}
				}
			}
		}

		private void OnStorageVolumeChanged(object sender, StorageVolumeEventArgs e)
		{
			if (e.StorageVolumeType == StorageVolumeType.USB)
			{
				ExportToUsbCommand.RaiseCanExecuteChanged();
			}
		}

		protected override void OnCancel(object obj)
		{
			// While the breaker is paused, OnPreviewCommandCanExecuted returns false, so clearing
			// the exam and preview cannot trigger a new preview. Setting PreviewingReport to null
			// also closes the shown document.
			using (_previewBreaker.PauseProcessing())
			{
				CurrentExam = null;
				PreviewingReport = null;
				_templateAutoCreatExam = null;
				_autoCreatExamHistoryClipImgIds.Clear();
			}
			base.OnCancel(obj);
		}

		/// <summary>
		/// Undoes OnActive: unsubscribes from volume changes and stops any pending automatic
		/// preview.
		/// </summary>
		public override void OnDeActive()

		{
			base.OnDeActive();

			if (_deviceManager != null)
			{
				_deviceManager.StorageVolumeChanged -= OnStorageVolumeChanged;
			}

			IsActive = false;

			ReportEditViewModel.IsActive = false;

			_previewTimer.Stop();
		}

		/// <summary>
		/// Printing requires a printer other than "NotSelected" (compared case-insensitively) and a
		/// storage that has a printer output delegate.
		/// </summary>
		protected virtual bool OnPrintCommandCanExecuted(object arg)
		{
			if(string.Equals(_printerSelector.PrintConfiguration.PrinterName, "NotSelected", StringComparison.InvariantCultureIgnoreCase))
			{
				return false;
			}
			else if (ReportStorage == null)
			{
				return false;
			}
			else
			{
				return ReportStorage.StoreToPrinter != null;
			}
		}

		/// <summary>
		/// First writes the current template settings back into the "ReportConfig" system parameter
		/// and saves them. It then builds the document to print and hands it to the matching
		/// provider. Any exception is logged and not rethrown.
		/// </summary>
		protected virtual void OnPrintCommandExecuted(object obj)
		{
			try
			{
				if (_systemSettingManager != null)
				{
					// ReSharper disable once PossibleNullReferenceException
					var reportParameter = ((NamedList<string, ParameterBase>)_systemSettingManager.Parameters).TryGetItem("ReportConfig") as
						StringParameter;

					if (reportParameter != null)
					{
						var reportConfig = new ReportConfiguration();
						reportConfig.FromString(reportParameter.Value);

						// Only a default template with a chosen template contributes layout
						// settings; a DICOM template contributes print format and copy count
						// instead.
						var defaultTemplateSection = ReportEditViewModel.TemplateSection as DefaultTemplateSection;
						if (defaultTemplateSection != null &&
							defaultTemplateSection.SelectedTemplate != null)
						{
							reportConfig.ColumnCount = defaultTemplateSection.ColumnCount;
							reportConfig.IsUseBlackBackground = defaultTemplateSection.IsBlackBackground;
							reportConfig.NumberOfCopies = defaultTemplateSection.Copies;
							reportConfig.ReportImageSize = defaultTemplateSection.ImageSize;
							reportConfig.TemplateName = defaultTemplateSection.SelectedTemplate.TemplateName;
						}

						var dicomTemplateSection = ReportEditViewModel.TemplateSection as DicomTemplateSection;
						if (dicomTemplateSection != null)
						{
							reportConfig.PrintFormat = dicomTemplateSection.Format.Format;
							reportConfig.NumberOfDicomCopies = dicomTemplateSection.Copies;
						}

						reportParameter.Value = reportConfig.ToString();
						_systemSettingManager.SaveModifiedParameters();

					}
				}

				ReportDocument fixedReportDocument = PreviewingReport;

				// The default storage prints the editor's generated preview. Other storages print
				// the images selected in the clip image section.
				var defaultReportStorage = ReportStorage as DefaultReportStorage;
				if (defaultReportStorage != null)
				{
					EnsurePreviewingReportAvailable();
					fixedReportDocument = PreviewingReport;
				}
				else
				{
					// With no image selected, a status message is shown and nothing is printed.
					if (ReportEditViewModel.ClipImageSection.SelectedImages.Count <= 0)
					{
						var statusInfoDisplay = ServiceManager.Instance.GetService<IStatusInfoDisplay>();
						if (statusInfoDisplay != null)
						{
							statusInfoDisplay.StatusText = TranslateHelper.Translate("NoSelectedImage");
						}

						return;
					}

					// Builds a document from the selected images' snapshot files when no freshly
					// built preview exists.
					if (fixedReportDocument == null || !PreviewingReport.IsTemporary)
					{
						fixedReportDocument = new ReportDocument();

						foreach (ReportClipImageViewModel reportClipImageViewModel in ReportEditViewModel.ClipImageSection.SelectedImages)
						{
							var snapPath = reportClipImageViewModel.Image.GetSnapshotFilePath(null);
							var sourceImg = new BitmapImage();
							sourceImg.BeginInit();
							sourceImg.UriSource = new Uri(snapPath);
							sourceImg.EndInit();
							fixedReportDocument.AddImage(sourceImg);
						}
					}
				}

				if (fixedReportDocument != null)
				{
					var printService = Alsaren.Infrastructure.ServiceManager.Instance.GetService<IPrintService>();

					if (printService != null)
					{
						// Nothing is printed unless a print provider matches the selected provider
						// name. The page type, size and orientation chosen in the printer selector
						// override the template's own configuration.
						var pro = printService.PrinterProviders.FirstOrDefault(x => x.ProviderName == _printerSelector.PrintConfiguration.ProviderName);

						if (pro != null)
						{
							var pconfig = ReportEditViewModel.TemplateSection.GetPrintConfiguration(_printerSelector.PrintConfiguration.PrinterName);

							pconfig.PageType = _printerSelector.PrintConfiguration.PageType;
							pconfig.PageSize = _printerSelector.PrintConfiguration.PageSize;
							pconfig.Orientation = _printerSelector.PrintConfiguration.Orientation;

							ReportStorage.StoreToPrinter(fixedReportDocument, pro, pconfig);
						}
					}
				}
			}
			catch (Exception e)
			{
				Alsaren.Infrastructure.Logger.WriteLineError("Exception when print report,detail {0}", e);
			}
		}

		/// <summary>
		/// Also requires at least one USB volume present; OnStorageVolumeChanged re-raises this
		/// check when USB volumes change.
		/// </summary>
		private bool OnExportToUsbCommandCanExecuted(object arg)
		{
			if (_deviceManager == null || ReportStorage == null || ReportStorage.StoreToUsb == null)
			{
				return false;
			}
			else return _deviceManager.RetrieveStorageVolumes(StorageVolumeType.USB).Count > 0;
		}

		/// <summary>
		/// Exports the regenerated preview with the current exam to the USB volume returned by the
		/// device manager; nothing happens when none is found.
		/// </summary>
		private void OnExportToUsbCommandExecuted(object obj)
		{
			var selectedDrive = _deviceManager.RetrieveStorageVolume(StorageVolumeType.USB);

			if (selectedDrive != null)
			{
				EnsurePreviewingReportAvailable();
				ReportStorage.StoreToUsb(PreviewingReport, CurrentExam, selectedDrive);
			}
		}

		/// <summary>
		/// Preview is allowed only when not paused and a default template has a chosen template.
		/// The storage must have at least one output, and no stored image may be selected, since a
		/// selected image is itself the preview.
		/// </summary>
		protected virtual bool OnPreviewCommandCanExecuted(object arg)
		{
			var templateSection = ReportEditViewModel.TemplateSection as DefaultTemplateSection;
			var retd = !_previewBreaker.Paused &&
					   templateSection != null &&
					   templateSection.SelectedTemplate != null &&
					   ReportStorage != null &&
					   (ReportStorage.StoreToUsb != null || ReportStorage.StoreToHDD != null || ReportStorage.StoreToPrinter != null) &&
					   SelectedReportClipImage == null;

			return retd;
		}

		/// <summary>
		/// Aborts when the report repository's disk is full. Stopping the timer keeps an automatic
		/// preview from following a manual one, and generation runs through the message box
		/// service's modal action.
		/// </summary>
		private void OnPreviewCommandExecuted(object obj)
		{
			if (IsReportPathAvailable())
			{
				_previewTimer.Stop();

				var messageBox = Alsaren.Infrastructure.ServiceManager.Instance.GetService<IMessageBoxService>();

				if (messageBox != null)
				{
					messageBox.DoModalAction(PreviewReport);
				}
			}
		}

		protected virtual void PreviewReport()
		{
			// Clears any stored-image selection so the document generated from the editor becomes
			// the preview.
			SelectedReportClipImage = null;
			PreviewingReport = ReportEditViewModel.CreateFixedReport();
		}

		private bool OnStoreCommandCanExecuted(object arg)
		{
			return CurrentExam != null && ReportStorage != null && ReportStorage.StoreToHDD != null;
		}

		/// <summary>
		/// Stores only a freshly generated temporary preview, and only when an exam is set and the
		/// repository has disk space. After a successful store the image list is rebuilt and the
		/// exam's changes are submitted.
		/// </summary>
		protected virtual void OnStoreCommandExecuted(object obj)
		{
			EnsurePreviewingReportAvailable();

			if ((PreviewingReport == null) || !(PreviewingReport.IsTemporary && IsReportPathAvailable()) || CurrentExam == null)
			{

				return;
			}

			// For a closed exam, the substitute is chosen once per session: the open exam with the
			// latest ExamDate, or a new exam for the same patient. Its existing image ids are
			// recorded so they stay out of the list.
			if (CurrentExam.IsClosed && _templateAutoCreatExam == null)
			{
				_templateAutoCreatExam = CurrentExam.Patient.ExamInfos.Where(exam => !exam.IsClosed)
														   .MaxItems(exam => exam.ExamDate)
														   .FirstOrDefault() ??
										 new ExamInfo(CurrentExam.Patient, null);

				_autoCreatExamHistoryClipImgIds.Clear();
				foreach (ClipImage clipImage in _templateAutoCreatExam.ScanInfos.SelectMany(scanInfo => scanInfo.ClipboardImages))
				{
					_autoCreatExamHistoryClipImgIds.Add(clipImage.ImageId);
				}
			}

			var examInfoToStoreInto = _templateAutoCreatExam ?? CurrentExam;

			bool storeResult = ReportStorage.StoreToHDD(PreviewingReport,
													   examInfoToStoreInto);

			if (storeResult)
			{
				RefeshReportDocuments();

				if (examInfoToStoreInto != null)
				{
					IPatientManager patientManager = ServiceManager.Instance.GetService<IPatientManager>();
					patientManager.SubmitChange(examInfoToStoreInto, false);
				}
			}
		}

		/// <summary>
		/// A missing preview, or one wrapping a stored image rather than a temporary document, is
		/// regenerated. IdleHelper.Wait(1) is called before the caller reads PreviewingReport.
		/// </summary>
		private void EnsurePreviewingReportAvailable()
		{
			if (PreviewingReport == null || !PreviewingReport.IsTemporary)
			{
				PreviewCommand.Execute(null);
				IdleHelper.Wait(1);
			}
		}

		/// <summary>
		/// The repository path comes from app settings with a default. The result is false when no
		/// device manager is available or it reports the disk as full.
		/// </summary>
		protected virtual bool IsReportPathAvailable()
		{
			string reportRepositoryPath = ResourceManager.AppSettings("PathManager", "ReportRepository", @"d:\ReportRepository");

			IDeviceManager devMg = Alsaren.Infrastructure.ServiceManager.Instance.GetService<IDeviceManager>();

			if (devMg != null && !devMg.IsDiskFull(reportRepositoryPath, true))
			{
				return true;
			}

			return false;
		}

		#endregion Methods
	}
}
