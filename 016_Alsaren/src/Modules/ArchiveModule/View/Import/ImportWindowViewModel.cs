/*
 * Runs a modal dialog that reads an exported patient database from a USB drive, DVD or network
 * server, lists its patients and exams, and imports the selected ones through the archive service.
 * A source command first validates the medium and sets _sourceFolder. The load path then takes the
 * export database lock, recovers PatientDbExport.bak and fills _sourcePatients; server loads copy
 * the file locally first and run as a task inside a wizard. Selection and collection events keep
 * the SelectAll, UnSelect and StartImport buttons in step with the current patient or exam mode.
 * OnActive subscribes to device and import-progress events, and OnDeActive removes them, releases
 * the lock if held and runs the optional callback.
 */
namespace Alsaren.Modules.ArchiveModule.View.Import
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.IO;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Threading;
	using Alsaren.Infrastructure;
	using Alsaren.Infrastructure.Collections;
	using Alsaren.Infrastructure.Commands;
	using Alsaren.Infrastructure.DataTypes;
	using Alsaren.Infrastructure.Enums;
	using Alsaren.Infrastructure.Interfaces;
	using Alsaren.Infrastructure.Utilities;
	using Alsaren.Infrastructure.ViewModels;
	using Alsaren.Modules.ArchiveModule.Exporters;
	using Alsaren.Modules.ArchiveModule.View.Archive;
	using Alsaren.Modules.ExamInfoModule;
	using Alsaren.Services;
	using Alsaren.Services.MessageService;
	using Alsaren.Services.StorageVolumeService;
	using Alsaren.Services.StorageVolumeService.CustomEventArgs;
	using Alsaren.Services.StorageVolumeService.Enums;
	using Alsaren.Services.SystemServices.ManagedNetwork;
	using static Alsaren.Services.SystemServices.ManagedNetwork.ServerTest;

	public class ImportWindowViewModel : ModalUiViewModel
	{
		/// <summary>
		/// True only while this instance holds ExportDbLock. It is set when TryLock succeeds in
		/// either load path and cleared, with the release, in OnDeActive, so the lock is taken at
		/// most once per activation.
		/// </summary>
		bool _exportDbLockedByMe;
		/// <summary>
		/// Raised with a null sender by ClearSourcePatients when the active medium goes away during
		/// exam mode, just before the mode reverts to patients.
		/// </summary>
		public EventHandler ClearSourceExams;
		/// <summary>
		/// Optional callback, invoked as the last step of OnDeActive.
		/// </summary>
		readonly Action _onDeactive;
		readonly ArchivePanelViewModel _archiveViewModel;
		readonly ObservableCollection<ExamInfo> _importedExams;
		readonly ObservableCollection<PatientInfoProxy> _importedPatients;
		/// <summary>
		/// Set only to DICOM in the constructor; the import, filter and selection handlers throw
		/// NotSupportedException for any other value.
		/// </summary>
		ExportImageFormatEnum _importFormat;
		/// <summary>
		/// Decides which list the select, unselect, import and button-state logic act on, and which
		/// type progress reports are cast to; toggled by ImportContentChanged.
		/// </summary>
		ImportMode _importMode;
		/// <summary>
		/// Root of the chosen medium as set by ValidateMediumSource. After a load it is extended
		/// with the repository subfolder, and ClearSourcePatients empties it.
		/// </summary>
		string _sourceFolder;
		readonly CustomObservableCollection<PatientInfoProxy> _sourcePatients;
		/// <summary>
		/// Set when an import attempt begins; makes OnCloseViewResponsed reload the archive view.
		/// </summary>
		bool _updateArchiveView;
		/// <summary>
		/// TempFile folder under the image repository, deleted after an exam import; stays null if
		/// ServiceManager.Instance was null at construction.
		/// </summary>
		readonly string _dicomDecodeTemp;
		/// <summary>
		/// Last medium validated ("usb", "dvd" or "server"); ClearSourcePatients acts only when its
		/// argument matches this value.
		/// </summary>
		string _usingMedium;
		/// <summary>
		/// Makes ImplementImport run under impersonation and check that the remote folder exists.
		/// </summary>
		bool _isSourceFromServer;
		/// <summary>
		/// Local image folder read from app settings; it also holds the temporary copy of a server
		/// database.
		/// </summary>
		private readonly string _imageRepository;

        public ButtonCommand FromDvd { get; private set; }

		public ButtonCommand FromServer { get; private set; }

		public ButtonCommand FromUsb { get; private set; }

		public Command ImportContentChanged { get; private set; }

		public ExamsPanelViewModel ImportedExams { get; private set; }

		public PatientsPanelViewModel ImportedPatients { get; private set; }

		public SearchPanelViewModel SearchPanelViewModel { get; private set; }

		public ButtonCommand SelectAll { get; private set; }

		public ExamsPanelViewModel SourceExams { get; private set; }

		public PatientsPanelViewModel SourcePatients { get; private set; }

		public ButtonCommand StartImport { get; private set; }

		public ButtonCommand UnSelect { get; private set; }

        /// <summary>
        /// Device and import-progress events are not subscribed here but in OnActive, so they are
        /// live only while the dialog is active.
        /// </summary>
        public ImportWindowViewModel(ArchivePanelViewModel archiveViewModel, Action onDeactive = null)
		{
            _imageRepository = ResourceManager.AppSettings("PathManager",
                "ImageRepository", "d:\\UltrasoundImages");

            // Without a service manager, the repository folder is not created and _dicomDecodeTemp
            // stays unset.
            if (ServiceManager.Instance != null)
            {
                if (!Directory.Exists(_imageRepository))
                {
                    Directory.CreateDirectory(_imageRepository);
                }

                _dicomDecodeTemp = Path.Combine(_imageRepository, "TempFile");
            }

			_archiveViewModel = archiveViewModel;
			_onDeactive = onDeactive;

			_importedPatients = new ObservableCollection<PatientInfoProxy>();
			_sourcePatients = new CustomObservableCollection<PatientInfoProxy>();
			_importedExams = new ObservableCollection<ExamInfo>();

			// The panel sees only a read-only wrapper of _sourcePatients, which this class fills;
			// multiple selection lets a group of patients be imported at once.
			SourcePatients = new PatientsPanelViewModel(archiveViewModel.Provider, Utility.AsReadOnly(_sourcePatients), null);
			if (SourcePatients != null)
				SourcePatients.SelectionMode = SelectionMode.Multiple;

            ImportedPatients = new PatientsPanelViewModel(archiveViewModel.Provider, Utility.AsReadOnly(_importedPatients), null)
			{
				IsLazyLoad = true
			};

			SourceExams = new ExamsPanelViewModel(archiveViewModel.Provider);

			ImportContentChanged = new Command("ImportContentChanged", OnImportContentChanged)
			{
				Description = String.Empty,
				IsEnabled = true
			};

			ImportedExams = new ExamsPanelViewModel(archiveViewModel.Provider, Utility.AsReadOnly(_importedExams));

			// Each source command pairs an execute handler with a verify handler; the verify
			// handlers also clear the source list when the medium they check is gone.
			FromUsb = new ButtonCommand("USB", OnFromUsb, OnVerifyLoadFromUSB)
			{
				Description = "USB",
				Icon = IconEnum.UsbDiscIcon
			};

			FromDvd = new ButtonCommand("DVD", OnFromDvd, OnVerifyLoadFromDvd)
			{
				Description = "DVD",
				Icon = IconEnum.DvdDiscIcon
			};

			FromServer = new ButtonCommand("Server", OnFromServer, OnVerifyLoadFromServer)
			{
				Description = "Server",
				Icon = IconEnum.StorageServerIcon
			};

			// The selection and import buttons start disabled; SetButtonState enables them as
			// lists and selections change.
			UnSelect = new ButtonCommand("UnSelect", OnUnSelect)
			{
				Description = "UnSelect",
				IsEnabled = false,
				Icon = IconEnum.UnSelectIcon
			};

			SelectAll = new ButtonCommand("SelectAll", OnSelectAll)
			{
				Description = "SelectAll",
				IsEnabled = false,
				Icon = IconEnum.SelectAllIcon
			};

			StartImport = new ButtonCommand("StartImport", OnStartImport)
			{
				Description = "StartImport",
				IsEnabled = false,
				Icon = IconEnum.StartImportingIcon
			};

			SearchPanelViewModel = new SearchPanelViewModel();

			Cancel.Description = "Back";

			_importMode = ImportMode.Patients;
			_importFormat = ExportImageFormatEnum.DICOM;

			// All five collection subscriptions lead to SetButtonState, so any change in the
			// source lists or their selections refreshes the buttons.
			SourcePatients.PatientsWrapper.SelectedPatientChanged += OnSourcePatientsSelectedPatientChanged;
			((INotifyCollectionChanged)SourcePatients.SelectedPatients).CollectionChanged += OnCollectionChanged;
			((INotifyCollectionChanged)SourcePatients.Patients).CollectionChanged += OnCollectionChanged;
			SourceExams.SelectedExamInfos.CollectionChanged += OnCollectionChanged;
			((INotifyCollectionChanged)SourceExams.Exams).CollectionChanged += OnCollectionChanged;
			SearchPanelViewModel.PatientFilterChanged += OnSearchPanelViewModelPatientFilterChanged;
			SearchPanelViewModel.ExamFilterChanged += OnSearchPanelViewModelExamFilterChanged;
		}

		/// <summary>
		/// After the dialog closes, the archive patients are reloaded only if an import was
		/// attempted, passing whether the dialog result was OK.
		/// </summary>
		public override void OnCloseViewResponsed()
		{
			base.OnCloseViewResponsed();

			if (_updateArchiveView)
			{
				_archiveViewModel.LoadPatientsAndSelectCurrent(base.Result == ModalUiResult.OK);
				_archiveViewModel.SetSelectBtnHighlight(true);
			}
		}

		/// <summary>
		/// Progress may arrive off the UI thread, so the body runs synchronously on the main
		/// dispatcher before the observable collections are touched. UserState is cast to patient
		/// proxies or exam infos according to the mode at the time of the report.
		/// </summary>
		void OnImportWindowViewModelImportProgressChanged(object sender, ProgressChangedEventArgs e)
		{
            ServiceManager.MainDispatcher.Invoke(new Action(() =>
			{
				// 100 = completed.
				if (e.ProgressPercentage == 100)
				{
					StartImport.IsEnabled = true;
				}

				if (_importMode == ImportMode.Patients)
				{
					foreach (PatientInfoProxy item in (IEnumerable<PatientInfoProxy>)e.UserState)
					{
						// Each reported patient is added as a new proxy built from its key and
						// image size, carrying the same Patient object.
						_importedPatients.Add(new PatientInfoProxy(item.PatientPrimaryKey, item.ImageSize)
						{
							Patient = item.Patient
						});
					}
				}
				else if (_importMode == ImportMode.Exams)
				{
					foreach (ExamInfo item in (IEnumerable<ExamInfo>)e.UserState)
					{
						_importedExams.Add(item);
					}
				}
			}));
		}

		/// <summary>
		/// Loads patients from a locally mounted medium. For example, with _sourceFolder "E:\" and
		/// repository ".\\", it reads "E:\.\PatientDbExport.bak" and afterwards sets _sourceFolder
		/// to "E:\.\". If the file is missing or the database disk is unavailable, a warning is
		/// shown and _sourceFolder stays at the medium root.
		/// </summary>
		void LoadPatients(string repository, bool isFromServer = false)
		{
			// Cleared first, so patients from a previous medium disappear even when this load
			// fails.
			_sourcePatients.Clear();
			String path = Path.Combine(_sourceFolder, repository, "PatientDbExport.bak");

			if (File.Exists(path) && IsDbFileDiskAvailable())
			{
				//try to lock exportdb when the user enters imoprt dialog
				if (!_exportDbLockedByMe)
				{
					// If the lock is not obtained, a status message is shown and the method
					// returns before loading or updating SourceExams.SourceFolder.
					bool lockedReceived = ExportDbLock.TryLock(0);
					if (!lockedReceived)
					{
						ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText
							= TranslateHelper.Translate("FailToLockExportDbMsg");
						return;
					}
					else
						_exportDbLockedByMe = true;
				}

				bool result = false;
				SourcePatients.IsLazyLoad = true;

				// Clear filter. Otherwise, all patients could be filtered out but pass the information to UI. So user cannot find them.
				SourcePatients.Filter = null;

				//remote db file must be copy to local location and then recover exam database because athe initial remote path string might be wrong 
				//for example if set to "DVDROM" instead of "D:\" or "E:\"
				if (isFromServer)
				{
					try
					{
						if (!Directory.Exists(_imageRepository))
						{
							Directory.CreateDirectory(_imageRepository);
						}

						String localPath = Path.Combine(_imageRepository, "PatientDbExport.bak");
						AlsarenIO.CopyFile(path, localPath, 32 * 1024 * 1024);
						result = ServiceManager.Instance.GetService<IArchiveService>().RecoverExportDatabase(localPath, false);
						File.Delete(localPath);
					}
					catch (Exception ex)
					{
						Logger.WriteLineError("Copy file error: {0}", ex.Message);
					}
				}
				else
				{
					// Prepare patient info by recovering patients database.
					result = ServiceManager.Instance.GetService<IArchiveService>().RecoverExportDatabase(path, false);
				}

				// Patients are listed only when recovery succeeded, and the current search filter
				// is passed along.
				if (result)
				{
					ServiceManager.Instance.GetService<IPatientManager>().LoadPatientProxies(_sourcePatients, true, SearchPanelViewModel.PatientFilter);
				}

				// Extended whether or not recovery succeeded, so exam loading looks for images
				// under the repository subfolder.
				_sourceFolder = Path.Combine(_sourceFolder, repository);
			}
			else
			{
				IMessageBoxService pmbs = ServiceManager.Instance.GetService<IMessageBoxService>();
				pmbs.ShowMessageBox("Warning", "EmptyOrLoadPatientsFailed", MessageBoxButtonEnum.Close, true);
			}

			// On the warning branch SourceExams gets the medium root, because _sourceFolder was
			// not extended.
			SourceExams.SourceFolder = _sourceFolder;
		}

		/// <summary>
		/// Returns true only when the patient database path is known, a device manager exists and
		/// IsDiskFull reports that the database disk is not full.
		/// </summary>
		private bool IsDbFileDiskAvailable()
		{
			bool result = false;

			string dbPath = Utility.GetPatientDbFilePath();
			IDeviceManager dManager = ServiceManager.Instance.GetService<IDeviceManager>();

			if (!string.IsNullOrEmpty(dbPath) && dManager != null && !dManager.IsDiskFull(dbPath, true))
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// DVD exports are read from the disc root, hence ".\\" as the repository. An unusable
		/// drive clears the list only if DVD was the active medium.
		/// </summary>
		void OnFromDvd(object arg2)
		{
			_isSourceFromServer = false;
			if (ValidateMediumSource("dvd"))
			{
				LoadPatients(".\\");
			}
			else
			{
				ClearSourcePatients("dvd");
			}
		}

        /// <summary>
        /// Validation runs on the caller's thread. The load itself is started as a task from inside
        /// the "LoadPatients" wizard, so a loading wizard is shown while the server is read.
        /// </summary>
        void OnFromServer(object arg2)
	    {
	        _isSourceFromServer = true;
	        if (ValidateMediumSource("server"))
	        {
	            IWizardManager wizardManager = ServiceManager.Instance.GetService<IWizardManager>();
                Action action = () =>
	            {
	                var taskManager = ServiceManager.Instance.GetService<UtilityService.ITaskManager>();
	                taskManager.StartNewTaskProxy("LoadPatients", OnLoadServerPatients);
	            };
	            wizardManager.Startup("LoadPatients", "Loading", action);
	        }
	        else
	        {
	            ClearSourcePatients("server");
	        }
	    }

	    /// <summary>
	    /// Task body: it loads under impersonation, shows a warning in the wizard when the load
	    /// returns false, and closes the wizard in every case.
	    /// </summary>
	    void OnLoadServerPatients()
		{
			bool result = false;
			using (new ImpersonateUser())
			{
				result = LoadPatientsFromServer(PatientDataExporter.ExportFolder);
			}

			IWizardManager wizardManager = ServiceManager.Instance.GetService<IWizardManager>();

			if (!result)
			{
				wizardManager.ShowMessage("Warning", "EmptyOrLoadPatientsFailed", WizardButtonEnum.Close);
			}

			wizardManager.Close();
		}

		/// <summary>
		/// Runs on a task thread, so the dispatcher-bound collection is cleared through the main
		/// dispatcher unless the call already has access. Returns false when the file is missing or
		/// the disk is unavailable. It returns true otherwise, including when the lock is not
		/// obtained; in that case only the lock message appears and OnLoadServerPatients adds no
		/// second warning.
		/// </summary>
		bool LoadPatientsFromServer(string repository)
		{
            if (ServiceManager.MainDispatcher.CheckAccess())
			{
				_sourcePatients.Clear();
			}
			else
			{
                ServiceManager.MainDispatcher.Invoke(new Action(() => _sourcePatients.Clear()));
			}

			String path = Path.Combine(_sourceFolder, repository, "PatientDbExport.bak");

			// ServerPathUtility checks existence, because the path lies on the network server.
			bool fileExist = ServerPathUtility.IsFileExist(path);

			if (!fileExist)
			{
				SourceExams.SourceFolder = _sourceFolder;
				return false;
			}
			else if (!IsDbFileDiskAvailable())
			{
				SourceExams.SourceFolder = _sourceFolder;
				return false;
			}
			else
			{
				if (!_exportDbLockedByMe)
				{
					// Unlike the local path, this passes 1000 to TryLock rather than 0.
					bool lockedReceived = ExportDbLock.TryLock(1000);
					if (!lockedReceived)
					{
						//show msg 
						IWizardManager wizardManager = ServiceManager.Instance.GetService<IWizardManager>();
						// The lock message is shown only while the wizard is still open.
						if (wizardManager.IsOpen)
							wizardManager.ShowMessage("Message", "FailToLockExportDbMsg", WizardButtonEnum.Close);
						return true;
					}
					else
						_exportDbLockedByMe = true;
				}

				bool result = false;

				SourcePatients.IsLazyLoad = true;

				// Clear filter. Otherwise, all patients could be filtered out but pass the information to UI. So user cannot find them.
				SourcePatients.Filter = null;

				try
				{
					if (!Directory.Exists(_imageRepository))
					{
						Directory.CreateDirectory(_imageRepository);
					}

					// The database is copied into the local repository, recovered from that copy,
					// and the copy is then deleted.
					String localPath = Path.Combine(_imageRepository, "PatientDbExport.bak");
					AlsarenIO.CopyFile(path, localPath, 32 * 1024 * 1024);
					result = ServiceManager.Instance.GetService<IArchiveService>().RecoverExportDatabase(localPath, false);
					File.Delete(localPath);
				}
				catch (Exception ex)
				{
					Logger.WriteLineError("Copy file error: {0}", ex.Message);
				}

				if (result)
				{
					ServiceManager.Instance.GetService<IPatientManager>().LoadPatientProxies(_sourcePatients, true, SearchPanelViewModel.PatientFilter);
				}

				// As in the local path, the folder is extended and passed to SourceExams whether
				// or not recovery succeeded.
				_sourceFolder = Path.Combine(_sourceFolder, repository);
				SourceExams.SourceFolder = _sourceFolder;
				return true;
			}
		}

		/// <summary>
		/// USB reads from the export subfolder named by PatientDataExporter.ExportFolder rather
		/// than from the drive root.
		/// </summary>
		void OnFromUsb(object arg2)
		{
			_isSourceFromServer = false;
			if (ValidateMediumSource("usb"))
			{
                LoadPatients(PatientDataExporter.ExportFolder);
			}
			else
			{
				ClearSourcePatients("usb");
			}
		}

		/// <summary>
		/// Records the medium and sets _sourceFolder to its root; for example, USB drive E: gives
		/// "E:\". Returns true only for a non-empty folder. In the DVD case _sourceFolder is
		/// written only when a ready drive exists, so otherwise the earlier value is what gets
		/// tested.
		/// </summary>
		bool ValidateMediumSource(String medium)
		{
            if (ServiceManager.Instance == null)
                return false;

            _usingMedium = medium;

			switch (_usingMedium)
			{
				case "usb":
					DriveInfo disk = ServiceManager.Instance.GetService<IDeviceManager>().RetrieveStorageVolume(StorageVolumeType.USB);

					_sourceFolder = (disk != null) ? disk.RootDirectory.FullName : null;
					break;
				case "dvd":
					IDeviceManager deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();

					if (deviceManager != null)
					{
						DriveInfo dvdDisk = deviceManager.RetrieveStorageVolumes(StorageVolumeType.CDRom).FirstOrDefault();

						if (dvdDisk != null)
						{
							bool isDvdDriveReady = deviceManager.IsDvdDriverReady;

							if (isDvdDriveReady)
								_sourceFolder = dvdDisk.RootDirectory.FullName;
						}
					}
					break;
				case "server":
					_sourceFolder = ServiceManager.Instance.GetService<IDeviceManager>().ServerPath;
					break;
			}

			return !String.IsNullOrEmpty(_sourceFolder);
		}

		/// <summary>
		/// Switches between patient and exam mode, refreshes the buttons for the newly active list
		/// and clears the search condition.
		/// </summary>
		void OnImportContentChanged(object arg2)
		{
			if (_importMode == ImportMode.Patients)
			{
				_importMode = ImportMode.Exams;
			}
			else
			{
				_importMode = ImportMode.Patients;
			}

			SetButtonState();

			SearchPanelViewModel.Condition = String.Empty;
		}

		/// <summary>
		/// Acts on the list that belongs to the current mode; OnUnSelect follows the same pattern.
		/// </summary>
		void OnSelectAll(object arg2)
		{
			switch (_importMode)
			{
				case ImportMode.Patients:
					SourcePatients.SelectAll();

					break;
				case ImportMode.Exams:
					SourceExams.SelectAll();

					break;
			}
		}

        /// <summary>
        ///     Imports the data by click on the StartImport button
        /// </summary>
        /// <param name="arg2"></param>
		void OnStartImport(object arg2)
		{
			// Does nothing if the device manager is missing or the image repository disk is full.
			IDeviceManager deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();

			if (deviceManager != null && !deviceManager.IsDiskFull(_imageRepository, true))
			{
				if (_isSourceFromServer)
				{
					using (new ImpersonateUser())
					{
						ImplementImport();
					}
				}
				else
				{
					ImplementImport();
				}
			}
		}

		/// <summary>
		/// Disables StartImport before calling the archive service; a progress report of 100
		/// enables it again. The one exception is the missing-remote-folder return, which leaves
		/// the button as it was.
		/// </summary>
		private void ImplementImport()
		{
			switch (_importFormat)
			{
				case ExportImageFormatEnum.DICOM:
					if (_isSourceFromServer)
					{
						//the remote image folder doesn't exist
						if (!String.IsNullOrEmpty(_sourceFolder) && !Directory.Exists(_sourceFolder))
						{
							return;
						}
					}

					StartImport.IsEnabled = false;
					IArchiveService service = ServiceManager.Instance.GetService<IArchiveService>();
					// Set before the empty-source check, so even an attempt that stops at the
					// warning makes the archive reload when the dialog closes.
					_updateArchiveView = true;

					if (_importMode == ImportMode.Patients)
					{
						_importedPatients.Clear();

						// An empty folder means no medium is loaded; the user is warned and
						// StartImport is enabled again, because no progress will arrive.
						if (String.IsNullOrEmpty(_sourceFolder))
						{
							IMessageBoxService pmbs = ServiceManager.Instance.GetService<IMessageBoxService>();
							pmbs.ShowMessageBox("Warning", "ImportSourceIsNotReady", MessageBoxButtonEnum.OK, true);

							StartImport.IsEnabled = true;
						}
						else
							service.Import(new PatientItemGroup(SourcePatients.SelectedPatients), _sourceFolder);
					}
					else if (_importMode == ImportMode.Exams)
					{
						_importedExams.Clear();

						String image = _sourceFolder;

						if (String.IsNullOrEmpty(image))
						{
							IMessageBoxService pmbs = ServiceManager.Instance.GetService<IMessageBoxService>();
							pmbs.ShowMessageBox("Warning", "ImportSourceIsNotReady", MessageBoxButtonEnum.OK, true);

							StartImport.IsEnabled = true;
						}
						else
						{
							// The temp decode folder is removed after Import returns.
							service.Import(new ExamItemGroup(SourceExams.SelectedExamInfos), image);

							// Clear the temp files
							if (Directory.Exists(_dicomDecodeTemp))
							{
								Directory.Delete(_dicomDecodeTemp, true);
							}
						}
					}
					break;
				default:
					throw new NotSupportedException(string.Format("OnStartImport. Not supported import format: {0}.", _importFormat));
			}
		}

		void OnUnSelect(object arg2)
		{
			switch (_importMode)
			{
				case ImportMode.Patients:
					SourcePatients.UnSelect();

					break;
				case ImportMode.Exams:
					SourceExams.UnSelect();

					break;
			}
		}

        /// <summary>
        ///     Verify if can load from the server
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
		bool OnVerifyLoadFromServer(object arg)
		{
		    // An empty ServerPath means no server is set; the source list is cleared if the server
		    // was the active medium.
		    if (ServiceManager.Instance == null) return false;

		    var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();

			// deviceManager.ServerPath will return non-empty string if server path has been set before DeviceManager created. 
			String serverPath = deviceManager.ServerPath;
			
			if (String.IsNullOrEmpty(serverPath))
			{
				ClearSourcePatients("server");

				return false;
			}
			else
			{
				return true;
			}
		}

        /// <summary>
        ///     Verify if can load from DVD
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
		bool OnVerifyLoadFromDvd(object arg)
		{
		    if (ServiceManager.Instance == null) return false;

		    var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();

			// A missing device manager or a drive that is not ready disables the DVD command and
			// clears the list if DVD was active.
			if (deviceManager == null || !deviceManager.IsDvdDriverReady)
			{
				ClearSourcePatients("dvd");

				return false;
			}
			else
			{
				return true;
			}
		}
       
        /// <summary>
        ///     Verify if can load from the USB
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
		bool OnVerifyLoadFromUSB(object arg)
		{
		    if (ServiceManager.Instance == null) return false;

			var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();

			// The command is enabled only while at least one USB volume is present.
			IReadableList<DriveInfo> drives = deviceManager.RetrieveStorageVolumes(StorageVolumeType.USB);

			if (drives.Count > 0)
			{
				return true;
			}
			else
			{
				ClearSourcePatients("usb");

				return false;
			}
		}

		/// <summary>
		/// Acts only when the lost medium is the active one. It empties the list and folder and
		/// disables SelectAll. In exam mode it also disables import and unselect, raises
		/// ClearSourceExams and returns to patient mode.
		/// </summary>
		void ClearSourcePatients(string mediumName)
		{
			if (mediumName == _usingMedium)
			{
				_sourcePatients.Clear();
				_sourceFolder = string.Empty;
				SelectAll.IsEnabled = false;

				if (_importMode == ImportMode.Exams)
				{
					StartImport.IsEnabled = false;
					UnSelect.IsEnabled = false;

					EventHandler handler = ClearSourceExams;

					if (handler != null)
					{
						handler(null, new EventArgs());
					}

					_importMode = ImportMode.Patients;
				}
			}
		}

		/// <summary>
		/// The expression filter is compiled into a delegate and applied only in exam mode.
		/// </summary>
		void OnSearchPanelViewModelExamFilterChanged(object sender, EventArgs e)
		{
			if (_importMode == ImportMode.Exams)
				SourceExams.Filter = SearchPanelViewModel.ExamFilter.Compile();
		}

		/// <summary>
		/// Instead of filtering in the panel, patients are reloaded from the patient manager with
		/// the filter and IncludeExamTables, and the panel filter is cleared.
		/// </summary>
		void OnSearchPanelViewModelPatientFilterChanged(object sender, EventArgs e)
		{
			if (_importMode == ImportMode.Patients)
			{
				IPatientManager patientManager;

				switch (_importFormat)
				{
					case ExportImageFormatEnum.DICOM:
						SourcePatients.Filter = null;
					    patientManager = ServiceManager.Instance.GetService<IPatientManager>();
						patientManager.LoadPatientProxies(_sourcePatients, true, SearchPanelViewModel.PatientFilter, SearchPanelViewModel.IncludeExamTables);
						break;
					default:
						throw new NotSupportedException(string.Format("OnSearchPanelViewModelPatientFilterChanged, not supported import format: {0}.", _importFormat));
				}
			}
		}

		/// <summary>
		/// When a source patient is selected, its exam profile is loaded and its exams are shown in
		/// SourceExams; a null result leaves the exam list unchanged.
		/// </summary>
		void OnSourcePatientsSelectedPatientChanged(object sender, EventArgs e)
		{
			if (SourcePatients.SelectedPatientInfo != null)
			{
				PatientInfo patient;

				switch (_importFormat)
				{
					case ExportImageFormatEnum.DICOM:
					    IPatientManager patientManager = ServiceManager.Instance.GetService<IPatientManager>();
						patient = patientManager.BeginLoadPatientWithExamProfile(SourcePatients.SelectedPatientInfo.PatientPrimaryKey, true);
						break;
					default:
						throw new NotSupportedException(string.Format("OnSourcePatientsSelectedPatientChanged, not supported import format: {0}.", _importFormat));
				}

				if (patient != null)
				{
					SourceExams.SetSourceExams(patient.ExamInfos);
				}
			}
		}

		/// <summary>
		/// Volume events re-query only the matching source command; network changes do so only when
		/// a server path is set.
		/// </summary>
		void OnStorageVolumeManagerVolumeStateChanged(object sender, StorageVolumeEventArgs e)
		{
			if (e.StorageVolumeType == StorageVolumeType.USB)
			{
				FromUsb.RaiseCanExecuteChanged();
			}
			else if (e.StorageVolumeType == StorageVolumeType.CDRom)
			{
				FromDvd.RaiseCanExecuteChanged();
			}
			else if (e.StorageVolumeType == StorageVolumeType.Network)
			{
				IDeviceManager deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();

				// deviceManager.ServerPath will return non-empty string if server path has been set before DeviceManager created. 
				String serverPath = deviceManager.ServerPath;

				if (!String.IsNullOrEmpty(serverPath))
				{
					FromServer.RaiseCanExecuteChanged();
				}
			}
		}

		void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			SetButtonState();
		}

		/// <summary>
		/// Example: with 3 patients and 1 selected, StartImport, SelectAll (1 &lt; 3) and UnSelect
		/// are enabled; with all 3 selected, SelectAll turns off.
		/// </summary>
		void SetButtonState()
		{
			switch (_importMode)
			{
				case ImportMode.Patients:
					StartImport.IsEnabled = this.SourcePatients.SelectedPatients.Count > 0;
					SelectAll.IsEnabled = this.SourcePatients.SelectedPatients.Count < this.SourcePatients.Patients.Count;
					UnSelect.IsEnabled = this.SourcePatients.SelectedPatients.Count > 0;
					break;
				case ImportMode.Exams:
					StartImport.IsEnabled = this.SourceExams.SelectedExamInfos.Count > 0;
					SelectAll.IsEnabled = this.SourceExams.SelectedExamInfos.Count < this.SourceExams.Exams.Count;
					UnSelect.IsEnabled = this.SourceExams.SelectedExamInfos.Count > 0;
					break;
			}
		}

		/// <summary>
		/// Every subscription made here is removed in OnDeActive, so handlers do not outlive the
		/// active dialog.
		/// </summary>
		public override void OnActive()
		{
            ServiceManager.Instance.GetService<IDeviceManager>().StorageVolumeChanged += OnStorageVolumeManagerVolumeStateChanged;
            ServiceManager.Instance.GetService<IDeviceManager>().DvdDriverReadyChanged += OnDvdDriverReadyChanged;
            ServiceManager.Instance.GetService<IArchiveService>().ImportProgressChanged += OnImportWindowViewModelImportProgressChanged;

			SourceExams.IsActive = true;
			ImportedExams.IsActive = true;
		}

		/// <summary>
		/// May be raised off the UI thread, so the command refresh is queued on the main dispatcher
		/// at background priority.
		/// </summary>
		private void OnDvdDriverReadyChanged(object sender, EventArgs eventArgs)
		{
		    ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background,
		        new Action(() => { FromDvd.RaiseCanExecuteChanged(); }));
		}

		/// <summary>
		/// Releases the lock only if this instance took it, then clears selections, deactivates
		/// both exam panels, unsubscribes the handlers added in OnActive and runs the callback.
		/// </summary>
		public override void OnDeActive()
		{
			if (_exportDbLockedByMe)
			{
				_exportDbLockedByMe = false;
				ExportDbLock.ReleaseLock();
			}
			SourcePatients.ClearSelection();
			ImportedPatients.ClearSelection();

            SourceExams.IsActive = false;
			ImportedExams.IsActive = false;

            ServiceManager.Instance.GetService<IDeviceManager>().StorageVolumeChanged -= OnStorageVolumeManagerVolumeStateChanged;
            ServiceManager.Instance.GetService<IDeviceManager>().DvdDriverReadyChanged -= OnDvdDriverReadyChanged;
            ServiceManager.Instance.GetService<IArchiveService>().ImportProgressChanged -= OnImportWindowViewModelImportProgressChanged;

			if (_onDeactive != null)
				_onDeactive();
		}
	}
}
