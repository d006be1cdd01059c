/*
 * Backs up, restores and deletes the user-defined configuration folders listed in FeatureToPaths,
 * moving them between ServiceManager.UserDefinedPath and a backup tree on a USB storage volume.
 * Export and Import are the public entry points. Each first settles on a target or source folder
 * through message boxes, then starts a wizard whose start action launches a cancelable TaskProxy
 * that copies folders in the background, and OnTaskFinished closes the wizard when that task ends.
 * Import also asks for categories, and optionally preset files and apps, and restarts the
 * application afterwards. _transferTask is shared by both directions, and _usbDrive carries the
 * export drive from path generation to the finishing step.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Mode.Interfaces.ProbeAndApplications;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.Enums;
using UtilityService;

namespace Alsaren.Services.SystemServices
{
    /// <summary>
    /// The class keeps no state beyond the cached wizard manager, the drive of the last export and
    /// the last started task, so one instance serves repeated imports and exports in turn.
    /// </summary>
    internal class UserConfigurationTransfer : IConfigurationFileTransfer
    {
        #region Variables

        /// <summary>
        /// Set by GenerateExportFilesPath and read again in OnTaskFinished to wait for that drive
        /// after an export; it stays null until an export path has been generated with a USB volume
        /// present.
        /// </summary>
        private DriveInfo _usbDrive;
        /// <summary>
        /// Backing field for the lazily resolved WizardManager property; never assign it directly.
        /// </summary>
        private IWizardManager _wizardManager;
        /// <summary>
        /// Name of the top folder created under the USB root; export writes below it and import
        /// searches only below it, so both sides must use this same value.
        /// </summary>
        private const string ImportExportRootPath = "AlsarenUserConfigurationsBackup";

        /// <summary>
        /// Holds whichever export or import task was started last, so OnWizardCancelExport can
        /// cancel it from either wizard.
        /// </summary>
        private TaskProxy _transferTask;

        /// <summary>
        /// Maps each category to its folder names, relative both to the user-defined path and to a
        /// backup folder. The AppParam order matters: index 0 is treated as the preset XML folder
        /// and index 1 as the per-app folder, in CheckPresetFileExist, GetModeParameterPresetFiles
        /// and the import task.
        /// </summary>
        private static readonly Dictionary<ConfigurationCategory, string[]> FeatureToPaths = new Dictionary<ConfigurationCategory, string[]>
        {
            { ConfigurationCategory.AppParam, new[] { "ModeParametersV3", "Probe&Apps" } },
            { ConfigurationCategory.Measure, new[] { "measure" } },
            { ConfigurationCategory.Annotation, new[] { "Comments" } },
            { ConfigurationCategory.SystemSetting, new[] { "systemsetting" } },
            { ConfigurationCategory.OBTables, new[] { "OBTables" } }
        };

        #region Properties
        /// <summary>
        /// Resolved on first use and cached, so the service manager is queried once per instance.
        /// </summary>
        private IWizardManager WizardManager
        {
            get
            {
                return _wizardManager ?? (_wizardManager = ServiceManager.Instance.GetService<IWizardManager>());
            }
        }
        #endregion
        #endregion

        #region Methods

        #region Export & Import

        /// <summary>
        /// Deletes user definded configuration and presets.
        /// </summary>
        /// <param name="onlyPreset"></param>
        public void DeleteUserDefineConfigurations(bool onlyPreset)
        {
            // Turns false when any folder deletion throws; the loop still goes on with the
            // remaining folders, and later an error box replaces the normal restart notice.
            bool succeed = true;// With no exceptions indicates true.
            // Once a folder with files is found this flag stays true for the rest of the loop, so
            // after the user has confirmed, every later existing folder is deleted too, even one
            // that holds only empty subfolders.
            bool isFilesExit = false;
            // Makes the confirmation box appear at most once per call, on the first folder that
            // holds files.
            bool skipConfirmBox = false;

            var messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
            string userDefinedDirectory = ServiceManager.UserDefinedPath;
            // With onlyPreset only the two AppParam folders are visited; otherwise the folders of
            // every category are visited in dictionary order.
            IEnumerable<string> restorePaths =
                    onlyPreset ? FeatureToPaths[ConfigurationCategory.AppParam]
                : FeatureToPaths.Values.SelectMany(x => x);

            foreach (string restorePath in restorePaths)
            {
                string targetPath = Path.Combine(userDefinedDirectory, restorePath);
                // Missing folders are skipped silently and never trigger the confirmation.
                if (!Directory.Exists(targetPath)) continue;
                
                try
                {
                    // The search is recursive, so a folder that only contains empty subfolders
                    // counts as holding no files.
                    bool existsFile = Directory.EnumerateFiles(targetPath, "*", SearchOption.AllDirectories).Any();   
                    if (existsFile)
                    {
                        isFilesExit = true;// Target directory holds files indicates that configuration or presets existing. Set to true.
                    }

                    if (isFilesExit)
                    {
                        if (!skipConfirmBox)
                        {
                            // Show confirm dialog.
                            string messageBoxPage = onlyPreset ? "ConfirmDeleteUserDefinedPresets" : "ConfirmDeleteUserDefineConfiguration";
                            // Only a Yes result goes on; any other answer clears isFilesExit and
                            // leaves the loop, so nothing more is deleted and the restart below is
                            // skipped. Folders are deleted only after this confirmation.
                            MessageBoxResultExtend result = messageBoxService.ShowMessageBox("Message", messageBoxPage, MessageBoxButtonEnum.OKCancelButton, true);
                            if (result == MessageBoxResultExtend.Yes)
                            {
                                skipConfirmBox = true;
                            }
                            else
                            {
                                isFilesExit = false;
                                break;
                            }
                        }

                        // Delete directory.
                        Directory.Delete(targetPath, true);
                    }
                }
                catch (Exception ex)
                {
                    succeed = false;
                    // Logging here instead of rethrowing keeps one locked or unreadable folder
                    // from stopping the deletion of the others.
                    Logger.WriteLineError("{0}", ex);
                }
            }

            // The restart path runs only when at least one folder held files and the user did not
            // cancel; a call that found nothing to delete returns without any message.
            if (isFilesExit)
            {// Restart software to adapt changes.

                IHostManager hostManager = ServiceManager.Instance.GetService<IHostManager>();
                if (!succeed)
                {
                    // On a partial failure the user still gets a message and the application is
                    // still restarted below, because some folders may already be gone.
                    messageBoxService.ShowMessageBox("Error", "DeleteFailed_RestartApp", MessageBoxButtonEnum.OkButton, true);
                }
                else
                {
                    string messageBoxPage = "RestartAppToApplyChanges";
                    // When there is no host manager or it cannot restart the software, the message
                    // key gets the "_old" suffix, pairing the text with the shutdown script that
                    // is chosen further down.
                    if (hostManager == null || !hostManager.CanRestartSoftware)
                    {
                        messageBoxPage += "_old";
                    }

                    messageBoxService.ShowMessageBox("Message", messageBoxPage, MessageBoxButtonEnum.OkButton, true);
                }

                // Restart app.
                if (hostManager != null)
                {
                    // The helper is optional; when the service is absent the shutdown goes ahead
                    // without it.
                    var helper = ServiceManager.Instance.GetService<Alsaren.Infrastructure.UtilityService.IHormManager>();
                    if (helper != null)
                        helper.CommitanddisalbeIF();
                    
                    // Shutdown is requested first and the host script is then run; with no host
                    // manager none of this happens and the application keeps running after the
                    // message.
                    Application.Current.Shutdown();
                    // The script is chosen on the same CanRestartSoftware check that chose the
                    // message key above.
                    hostManager.RunScript((hostManager.CanRestartSoftware ? "RestartApp.vbs" : "ShutDown.vbs"), "");
                }
            }
        }

        #region Export

        /// <summary>
        /// Generates export files path.
        /// </summary>
        /// <returns>Returns null if generate failure.</returns>
        private string GenerateExportFilesPath()
        {
            // Stays null when no USB volume is found, when the user declines to overwrite, or when
            // creating the folders throws; callers treat null as "do not export".
            string exportToPath = null;
            try
            {
                var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
                // Stored in the field, not a local, because OnTaskFinished later waits for this
                // drive by its name.
                _usbDrive = deviceManager.RetrieveStorageVolume(StorageVolumeType.USB);
                if (_usbDrive != null)
                {
                    /// Directory tree.
                    /// 
                    /// Note: Here " -- " means "Indicator"
                    ///       " |- " means "containes"
                    /// 
                    /// --Alsaren USB root
                    ///     |-Alsaren User Configurations Backup
                    ///         |-<Current Date>
                    ///             |-< Channel Count >
                    ///               --Configuration Content
                    ///               --Configuration Version

                    int channelCount = ServiceManager.Instance.GetService<ILicenseManager>().ProductChannelCount;
                    CultureInfo culture = CultureInfo.CreateSpecificCulture(CultureInfo.CurrentUICulture.Name);
                    DateTimeFormatInfo currentDateTimeFormatInfo = culture.DateTimeFormat;
                    currentDateTimeFormatInfo.DateSeparator = "-";
                    // The layout is root, then backup folder, then date, then channel count. For
                    // example, 8 channels on a given day gives
                    // "<usb>\AlsarenUserConfigurationsBackup\<yyyy-MM-dd>\8".
                    exportToPath = Path.Combine(_usbDrive.RootDirectory.FullName, ImportExportRootPath, 
                                                DateTime.Now.ToString("yyyy-MM-dd"), channelCount.ToString(CultureInfo.InvariantCulture));

                    // First deal with duplicated configurations folder in which with same creating date and channel count.
                    if (Directory.Exists(exportToPath))
                    {
                        // An existing but empty dated folder is reused as is without asking, since
                        // there is nothing to lose.
                        bool existsFile = Directory.EnumerateFiles(exportToPath, "*", SearchOption.AllDirectories).Any();
                        if (existsFile)
                        {
                            var messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
                            // Accepting wipes the whole previous backup for this date and channel
                            // count and recreates the empty folder; declining returns null so no
                            // export starts.
                            MessageBoxResultExtend result = messageBoxService.ShowMessageBox("Warning", "OverrideOldExportDataWarning", MessageBoxButtonEnum.OKCancelButton, true);
                            if (result == MessageBoxResultExtend.Yes)// Delete directory and Create subdirectories.
                            {
                                Directory.Delete(exportToPath, true);
                                Directory.CreateDirectory(exportToPath);
                            }
                            else
                            {
                                exportToPath = null;
                            }
                        }
                    }
                    else// Create subdirectories.
                    {
                        Directory.CreateDirectory(exportToPath);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any I/O failure is reported in the status bar, not thrown, so ExportToUSB sees
                // only a null path.
                exportToPath = null;
                Logger.WriteLineError("{0}", ex);

                var statusInfoDisplay = ServiceManager.Instance.GetService<IStatusInfoDisplay>();
                statusInfoDisplay.StatusText = ("FailedToCreateExportDirectory").Translate();
            }

            return exportToPath;
        }

        /// <summary>
        /// Exports <see cref="ServiceManager.UserDefinedPath"/> to Storage Volume of Alsaren USB device .
        /// </summary>
        private void ExportToUSB()
        {
            // The Directory.Exists check below guards against the folder disappearing between
            // creation and the start of the wizard.
            string exportTarget = GenerateExportFilesPath();// Export System Configurations timely.
            if (!string.IsNullOrEmpty(exportTarget) && Directory.Exists(exportTarget))
            {
                // The Cancel button is routed to OnWizardCancelExport, which cancels whatever
                // _transferTask currently holds.
                WizardButton wizardButton = new WizardButton(WizardButtonEnum.Cancel, OnWizardCancelExport, null);
                // The export task is started only from inside the wizard's start action, so the
                // wizard is already showing when copying begins and OnTaskFinished can close it.
                WizardManager.Startup("Export", "ExportingUserDefineConfiguration",
                            () => StartExportTask(exportTarget),
                            double.NaN, wizardButton);
            }
        }

        private void OnWizardCancelExport()
        {
            // The check covers a cancel pressed before the start action has created a task.
            if (_transferTask != null)
            {
                _transferTask.Cancel();
            }
        }

        private void StartExportTask(string exportTarget)
        {
            var taskManager = ServiceManager.Instance.GetService<ITaskManager>();
            // The export path rides along as the task tag; both the worker and OnTaskFinished cast
            // the tag back to string by checking this task name, so the name and the tag type must
            // stay paired.
            _transferTask = taskManager.StartNewTaskProxy("ExportConfiguration",
                new Action<TaskProxy>(CancelableExportUserDefineConfigurationFiles), 
                new Action<TaskProxy>(OnTaskFinished),
                exportTarget);
        }

        /// <summary>
        /// Exporting task actions.
        /// </summary>
        /// <param name="taskProxy">The TaskProxy objects.</param>
        private void CancelableExportUserDefineConfigurationFiles(TaskProxy taskProxy)
        {
            // Runs in the task started by StartExportTask; the tag is the folder that
            // GenerateExportFilesPath created.
            string exportTarget = (string)taskProxy.Tag;
            IEnumerable<string[]> featurePaths = FeatureToPaths.Values;

            // Despite its name, this holds the local user-defined path, which is the copy source
            // here.
            string usbPath = ServiceManager.UserDefinedPath;
            foreach (string featurePath in featurePaths.SelectMany(x => x))
            {
                // Cancellation is checked only between folders, so a folder copy that has started
                // runs to completion; the throw ends the task as cancelled and OnTaskFinished then
                // deletes the partial export.
                taskProxy.ThrowIfCancellationRequested();

                string sourcePath = Path.Combine(usbPath, featurePath);
                string targetPath= Path.Combine(exportTarget, featurePath);
                // Categories with no local folder are skipped, so the backup holds only the
                // folders that existed at export time.
                if (Directory.Exists(sourcePath))
                {
                    AlsarenIO.CopyFolder(sourcePath, targetPath);
                }
            }
        }
        #endregion

        #region Import

        /// <summary>
        /// Restarts App and loads configurations after importing end.
        /// </summary>
        private void RestartApp()
        {
            // Same restart sequence as at the end of DeleteUserDefineConfigurations; without a
            // host manager nothing happens and the application keeps running.
            var hostManager = ServiceManager.Instance.GetService<IHostManager>();
            if (hostManager != null)
            {
                var helper = ServiceManager.Instance.GetService<Alsaren.Infrastructure.UtilityService.IHormManager>();
                if (helper != null)
                    helper.CommitanddisalbeIF();
                Application.Current.Shutdown();
                hostManager.RunScript((hostManager.CanRestartSoftware ? "RestartApp.vbs" : "ShutDown.vbs"), "");
            }
        }

        /// <summary>
        /// Selects specific import source on Alsaren USB.
        /// </summary>
        /// <returns>Import source path.</returns>
        private string SelectImportSourcePath()
        {
            // Returns null when there is no USB drive (without a status message), when the user
            // cancels a choice, when no usable folder exists, or on any exception.
            string inputSource = null;

            MessageService.IMessageBoxService messageService = ServiceManager.Instance.GetService<MessageService.IMessageBoxService>();
            IDeviceManager deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            try
            {
                DriveInfo usbDrive = deviceManager.RetrieveStorageVolume(StorageVolumeType.USB);
                if (usbDrive != null)
                {
                    inputSource = Path.Combine(usbDrive.RootDirectory.FullName, ImportExportRootPath);
                    bool exist = false;
                    if (Directory.Exists(inputSource))
                    {
                        // Each direct subfolder of the backup root is one export date, as created
                        // by GenerateExportFilesPath.
                        List<string> dateFolders = Directory.GetDirectories(inputSource, "*", SearchOption.TopDirectoryOnly).ToList();
                        if (dateFolders.Count > 1)
                        {
                            // A plain string sort; with yyyy-MM-dd names it lists the dates oldest
                            // first.
                            dateFolders.Sort();
                            ChoicesViewModel<SelectionItem> userChoices =
                                new ChoicesViewModel<SelectionItem>("Selection", -1,
                                    dateFolders.Select(x => new SelectionItem(Path.GetFileName(x)) { Value = x }));
                            // A null selection means the user cancelled, and the method returns
                            // null at once, without any status message.
                            SelectionItem selectedItem = messageService.ShowMultiChoiceMessageBox("ChooseImportSource.Title",
                                "ChooseImportSource.Info", userChoices);
                            if (selectedItem != null)
                            {
                                inputSource = selectedItem.Value;
                                exist = true;
                            }
                            else return null;// Cancel import.
                        }
                        else if (dateFolders.Count == 1)
                        {
                            // With exactly one date folder it is taken without asking; with none,
                            // exist stays false and the "not exist" status is shown below.
                            inputSource = dateFolders[0];
                            exist = true;
                        }

                        if (exist)
                        {
                            int channelCount = ServiceManager.Instance.GetService<ILicenseManager>().ProductChannelCount;
                            // The folder matching this device's channel count is preferred; for
                            // example, with 8 channels "<date>\8" is used directly when present,
                            // and no prompt appears.
                            string versionFolderPath = Path.Combine(inputSource, channelCount.ToString(CultureInfo.InvariantCulture));
                            if (Directory.Exists(versionFolderPath))
                            {
                                inputSource = versionFolderPath;
                            }
                            else
                            {
                                List<string> versionFolders =
                                        Directory.GetDirectories(inputSource, "*", SearchOption.TopDirectoryOnly)
                                            .Select(Path.GetFileName).ToList();
                                if (versionFolders.Count > 1)
                                {
                                    // Sorted by number, not by string, so "4" comes before "16". A
                                    // folder name that is not an integer makes int.Parse throw,
                                    // which lands in the catch below and reports an error.
                                    versionFolders.Sort((fileName1, fileName2) => int.Parse(fileName1).CompareTo(int.Parse(fileName2)));
                                    ChoicesViewModel<SelectionItem> userChoices =
                                        new ChoicesViewModel<SelectionItem>("Selection", -1,
                                            versionFolders.Select(x => new SelectionItem(x)));
                                    SelectionItem selectedItem = messageService.ShowMultiChoiceMessageBox("ChannelNotMatch.Title",
                                        "ChooseNotMatchChannelWarning.Info", userChoices);
                                    if (selectedItem != null)
                                    {
                                        inputSource = Path.Combine(inputSource, selectedItem.Value);
                                    }
                                    else return null;// Cancel import.
                                }
                                else if (versionFolders.Count == 1)
                                {
                                    // A single non-matching channel folder still needs the user's
                                    // consent, because its settings were saved for a different
                                    // channel count.
                                    MessageBoxResultExtend result = messageService.ShowMessageBox("ChannelNotMatch.Title", "ChannelNotMatch.Info", MessageBoxButtonEnum.OKCancelButton, true);
                                    if (result == MessageBoxResultExtend.Yes)
                                    {
                                        inputSource = Path.Combine(inputSource, versionFolders[0]);
                                    }
                                    else return null;// Cancel import.
                                }
                                else
                                {
                                    // A date folder with no channel subfolders leaves nothing to
                                    // import.
                                    exist = false;
                                }
                            }
                        }
                    }

                    if (!exist)// Non existing version folder.
                    {
                        inputSource = null;
                        ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = ("ImportSourceNotExist").Translate();
                    }
                }
            }
            catch(Exception ex)
            {
                inputSource = null;
                Logger.WriteLineError("{0}", ex);
                // Any I/O or parse failure is turned into a status message and a null result, so
                // ImportFromUSB simply does nothing.
                ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = ("ErrorWhileGetImportSource").Translate();
            }
            return inputSource;
        }

        /// <summary>
        /// Selects specific category Config which to be import.
        /// </summary>
        /// <param name="importSource">Import source path to filter out empty format of backup FileInfo.</param>
        /// <returns>Configuration category result.</returns>
        private ConfigurationCategory SelectImportConfigCategory(string importSource)
        {
            // None means "import nothing"; it is returned when the box is not answered with Yes or
            // when no non-empty category was left selected.
            ConfigurationCategory categoryResult = ConfigurationCategory.None;

            // One entry is built for each enum value except None; categories whose backup folders
            // hold no files are marked empty, and the ConfigCategoryItem constructor leaves those
            // unselected.
            var categories = new ChoicesViewModel<ConfigCategoryItem>("ImportCategories", -1,
                (
                    from object item in Enum.GetValues(typeof(ConfigurationCategory))
                    let category = (ConfigurationCategory)item
                    where category != ConfigurationCategory.None
                    select new ConfigCategoryItem(category, !FeatureBackupFileExist(category, importSource))
                ));
            var messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
            MessageBoxResultExtend result = messageBoxService.ShowMessageBoxEx("ChooseImportCategory", categories, "ImportUserConfiguration.CategorySelection", null,
                (Brush)Application.Current.Resources["ModeSubPanel.Column1.Background"], MessageBoxButtonEnum.OKCancelButton);
            if (result == MessageBoxResultExtend.Yes)
            {
                // The chosen items are OR-ed together as bit flags; for example, picking Measure
                // and Annotation yields Measure | Annotation. Empty items are dropped even if the
                // user ticked them.
                categoryResult = categories.Items.Where(x => x.IsSelected && !x.IsEmpty).Aggregate(ConfigurationCategory.None,
                    (current, category) => current | category.Category);
            }

            return categoryResult;
        }

        /// <summary>
        /// Imports configurations from Alsaren USB.
        /// </summary>
        private void ImportFromUSB()
        {
            // The Directory.Exists check below guards against the USB being removed after
            // selection.
            string importSource = SelectImportSourcePath();// Verify input source.
            if (!string.IsNullOrEmpty(importSource) && Directory.Exists(importSource))
            {
                ConfigurationCategory configCategory = SelectImportConfigCategory(importSource);// Select specific category to import.

                if (configCategory == ConfigurationCategory.None)
                {
                    return ;// Cancel import.
                }

                // The filter window opens only when AppParam was chosen and the backup holds
                // preset XML files; the source path and categories are passed to it as a Tuple.
                if (((configCategory & ConfigurationCategory.AppParam) != ConfigurationCategory.None) && CheckPresetFileExist(importSource))
                {
                    var uiService = ServiceManager.Instance.GetService<IUiService>();
                    IWindow window = uiService.CreateWindow("ModeParametersFilterWindow",
                        Tuple.Create<string, ConfigurationCategory>(importSource, configCategory));
                    uiService.ShowUi(window);
                }
                else
                {
                    // This direct path passes no selected apps, so the import task skips the
                    // AppParam folders and imports only the other chosen categories.
                    TranformFilterConfiguration(importSource, configCategory);
                }
            }
        }
        #endregion

        #region Common

        /// <summary>
        /// Checks whether AppParm backup files exist.
        /// </summary>
        /// <param name="source">The path of import source.</param>
        /// <returns>True indicates backup files exists,otherwise false.</returns>
        private static bool CheckPresetFileExist(string source)
        {
            // Only top-level "*.xml" files in the first AppParam folder count; subfolders and
            // other file types do not make this true.
            if (!string.IsNullOrEmpty(source))
            {
                // Index 0 is the preset folder; see FeatureToPaths.
                string presetsFolder = Path.Combine(source, FeatureToPaths[ConfigurationCategory.AppParam][0]);
                if (!string.IsNullOrEmpty(presetsFolder) && Directory.Exists(presetsFolder))
                {
                    return Directory.GetFiles(presetsFolder, "*.xml").Length != 0;
                }
            }

            return false;
        }

        public void GetModeParameterPresetFiles(string userConfigMenu, out FileInfo[] configFiles)
        {
            // The validator rejects a null or empty root before any path is built.
            Validator.CheckArgumentStringNotNullOrEmpty(userConfigMenu, "userConfigMenu");
            // Left null when the preset folder is missing, so callers must tell "no folder" (null)
            // apart from "empty folder" (an empty array).
            configFiles = null;
            var modeParametersPath = Path.Combine(userConfigMenu, FeatureToPaths[ConfigurationCategory.AppParam][0]);
            if (Directory.Exists(modeParametersPath))
            {
                var directory = new DirectoryInfo(modeParametersPath);
                // Only the top-level files are listed, with no extension filter.
                configFiles = directory.GetFiles();
            }
        }

        /// <summary>
        /// Also reachable from outside this class; the defaults match the direct import path:
        /// Cover, no filtered files and no selected apps, which makes the task skip AppParam.
        /// </summary>
        public void TranformFilterConfiguration(string outerConfigPath, ConfigurationCategory selectedCategory, ImportMannerEnum importManner = ImportMannerEnum.Cover, IList<string> filterPresetFiles = null, IDictionary<string, IList<string>> selectedApps =null)
        {
            // Reuses the export cancel handler, which works for import too because both store
            // their task in _transferTask.
            WizardButton wizardButton = new WizardButton(WizardButtonEnum.Cancel, OnWizardCancelExport, null);
            WizardManager.Startup("Import", "ImportingUserDefineConfiguration",
                        () => StartImportTask(outerConfigPath, selectedCategory, importManner , filterPresetFiles, selectedApps),
                        double.NaN, wizardButton);
        }

        private void StartImportTask(string importSource, ConfigurationCategory selectedCategory, ImportMannerEnum importManner = ImportMannerEnum.Cover, IList<string> filterPresetFiles = null, IDictionary<string, IList<string>> selectedApps = null )
        {
            var taskManager = ServiceManager.Instance.GetService<ITaskManager>();
            // The five arguments are packed into the tag in this exact order;
            // CancelableImportUserDefineConfigurationFiles unpacks them by position, so both Tuple
            // types must stay identical or the cast there fails.
            _transferTask = taskManager.StartNewTaskProxy("ImportConfiguration",
                new Action<TaskProxy>(CancelableImportUserDefineConfigurationFiles), 
                new Action<TaskProxy>(OnTaskFinished), 
                new Tuple<string, ConfigurationCategory, ImportMannerEnum, IList<string>, IDictionary<string, IList<string>>>(importSource, selectedCategory, importManner, filterPresetFiles, selectedApps));
        }

        /// <summary>
        /// Checks the existence of user backup configuration files.
        /// </summary>
        /// <param name="category">The ConfigurationCategory object.</param>
        /// <param name="topPath">The path of import top directory.</param>
        /// <returns>True indicatesbackup configuration files exist, otherwise false.</returns>
        private bool FeatureBackupFileExist(ConfigurationCategory category, string topPath)
        {
            // True as soon as any mapped folder holds at least one file at any depth; missing
            // folders are ignored.
            bool feature = false;
            foreach (string appParam in FeatureToPaths[category])
            {
                string scanPath = Path.Combine(topPath, appParam);
                if (Directory.Exists(scanPath))
                {
                    feature = Directory.EnumerateFiles(scanPath, "*", SearchOption.AllDirectories).Any();
                    if (feature)
                    {
                        break;
                    }
                }
            }

            return feature;
        }

        /// <summary>
        /// Imports configurations task.
        /// </summary>
        /// <param name="taskProxy">The TaskProxy object.</param>
        private void CancelableImportUserDefineConfigurationFiles(TaskProxy taskProxy)
        {
            // Runs in the task started by StartImportTask; the tag layout is fixed by that method.
            Tuple<string, ConfigurationCategory, ImportMannerEnum, IList<string>,IDictionary<string,IList<string>>> tag = (Tuple<string, ConfigurationCategory, ImportMannerEnum, IList<string>, IDictionary<string, IList<string>>>)taskProxy.Tag;
            string importSource = tag.Item1;
            ConfigurationCategory selectedCategory = tag.Item2;
            ImportMannerEnum importManner = tag.Item3;
            IList<string> filterFiles = tag.Item4;
            IDictionary<string, IList<string>> selectedApps = tag.Item5;

            // Despite its name, this holds the local user-defined path, which is the copy
            // destination here.
            string usbPath = ServiceManager.UserDefinedPath;

            // The enum is walked value by value and tested against the flag mask; None is never
            // matched because AND-ing with zero gives None.
            foreach (ConfigurationCategory category in Enum.GetValues(typeof(ConfigurationCategory)))
            {
                // Cancelling between categories can leave earlier categories already replaced and
                // later ones untouched.
                taskProxy.ThrowIfCancellationRequested();

                if ((selectedCategory & category) != ConfigurationCategory.None)
                {
                    foreach (string featurePath in FeatureToPaths[category])
                    {
                        string localPath = Path.Combine(usbPath, featurePath);
                        string sourcePath = Path.Combine(importSource, featurePath);
                        if (category == ConfigurationCategory.AppParam)
                        {
                            // Without a per-app selection both AppParam folders are left exactly
                            // as they are, not even deleted under Cover.
                            if (selectedApps == null || selectedApps.Count == 0)
                                continue;

                            // Cover wipes the local folder first so only the imported presets
                            // remain; any other manner keeps the existing files and adds to them.
                            if (importManner == ImportMannerEnum.Cover
                                && Directory.Exists(localPath))
                            {
                                Directory.Delete(localPath, true);
                            }

                            if (!Directory.Exists(localPath))
                            {
                                Directory.CreateDirectory(localPath);
                            }

                            // Only the files the user picked are copied into the preset folder;
                            // this loop expects filterFiles to be non-null whenever selectedApps
                            // is non-empty.
                            if (featurePath == FeatureToPaths[ConfigurationCategory.AppParam][0])
                            {
                                foreach (string filterFile in filterFiles)
                                {
                                    // The destination keeps just the part after the last
                                    // backslash; for example
                                    // "E:\backup\8\ModeParametersV3\Cardiac.xml" becomes
                                    // "<local>\ModeParametersV3\Cardiac.xml".
                                    string destFile = Path.Combine(localPath, filterFile.Substring(filterFile.LastIndexOf('\\') + 1));
                                    AlsarenIO.CopyFile(filterFile, destFile);
                                }
                            } //Probe&Apps
                            else if (featurePath == FeatureToPaths[ConfigurationCategory.AppParam][1])
                            {
                                // Probe and app presets are merged through the parameters service,
                                // not copied.
                                MergeProbeAppPresets(localPath, sourcePath, selectedApps);
                            }
                        }
                        else
                        {
                            // Every other category is replaced wholesale; if the backup lacks this
                            // folder, the local folder is still deleted and nothing takes its
                            // place.
                            if (Directory.Exists(localPath))
                            {
                                Directory.Delete(localPath, true);
                            }

                            if (Directory.Exists(sourcePath))
                            {
                                AlsarenIO.CopyFolder(sourcePath, localPath);
                            }
                        }
                    }
                }
            }
        }

        private void MergeProbeAppPresets(string target, string source, IDictionary<string, IList<string>> selectedProbeApps)
        {
            // With any missing argument or source folder the merge does nothing, leaving the
            // target as the import step created it.
            if (string.IsNullOrEmpty(target) || string.IsNullOrEmpty(source) || !Directory.Exists(source) || selectedProbeApps == null || selectedProbeApps.Count == 0)
                return;

            var parametersService = ServiceManager.Instance.GetService<IParametersService>();
            // Top-level files are simple probe-app presets and top-level folders are professional
            // ones; each kind is matched to the selection by its own name.
            var dataSource = Directory.GetFileSystemEntries(source);
            foreach (string item in dataSource)
            {
                if (File.Exists(item))
                {
                    var file = new FileInfo(item);
                    // The key is the file name up to its first dot; for example "Linear.v2.xml"
                    // becomes "Linear", and only a file whose key was selected is merged.
                    string simpleProbeApp = file.Name.Split('.')[0];
                    if (selectedProbeApps.ContainsKey(simpleProbeApp))
                    {
                        string curFile = Path.Combine(target, file.Name);
                        // The selected entries for that key tell the service what to merge into
                        // the same-named local file; the out result is discarded.
                        parametersService.MergeImportSimpleProbeApp(curFile, item, selectedProbeApps[simpleProbeApp], out _);
                    }

                    continue;
                }

                if (Directory.Exists(item))
                {
                    var directory = new DirectoryInfo(item);
                    // Folders whose names were not selected are skipped entirely.
                    if (!selectedProbeApps.ContainsKey(directory.Name))
                    {
                        continue;
                    }

                    string curFolder = Path.Combine(target, directory.Name);
                    foreach (var file in directory.GetFiles())
                    {
                        // Each file in the folder is merged into the file with the same name in
                        // the matching local subfolder, using the folder's selection list.
                        parametersService.MergeImportProfessionalProbeApp(Path.Combine(curFolder, file.Name), file.FullName, selectedProbeApps[directory.Name]);
                    }
                }
            }
        }

        /// <summary>
        /// Action after import or export task has done.
        /// </summary>
        /// <param name="taskProxy">The TaskProxy object.</param>
        private void OnTaskFinished(TaskProxy taskProxy)
        {
            // Called by the task manager when either transfer task ends; the task name decides
            // whether it is handled as an export or an import.
            Logger.WriteLineInfo(@"Task {0} runs finished.", taskProxy.Name);
            // The disposable returned by ClosingWizard wraps every Close call below, including the
            // restart message for imports.
            using (WizardManager.ClosingWizard())
            {
                if (taskProxy.IsCanceled || taskProxy.IsFaulted)
                {
                    string closeResultText;
                    if (taskProxy.Name == "ExportConfiguration")
                    {// If export configuration task failed or cacnel, delete directory of export target.
                        try
                        {
                            // For an export task the tag is the export folder, so a cancelled or
                            // failed export leaves no partial backup on the drive.
                            string exportTarget = (string) taskProxy.Tag;
                            Logger.ForceWriteLine(@"Revert configuration export, delete fold:{0}.", exportTarget);
                            if (!string.IsNullOrEmpty(exportTarget) && Directory.Exists(exportTarget))
                            {
                                Directory.Delete(exportTarget, true);
                            }

                            // _usbDrive is the drive set by GenerateExportFilesPath for this
                            // export; any error here, including a missing drive, is only logged.
                            ServiceManager.Instance.GetService<IDeviceManager>().WaitForRemovalbeDriveIdle(_usbDrive.Name, 100, 50);
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError("{0}", ex);
                        }
                    }

                    // A cancelled task keeps the cancel text; a task that carries an exception
                    // gets the failure text, and the exception is logged.
                    closeResultText =  ("OperationCancelledMessagePrefix");
                    if (taskProxy.Task.Exception != null)
                    {
                        closeResultText = "ImportOrExportUserConfigurationFailed";
                        Logger.WriteLineError("{0}", taskProxy.Task.Exception);
                    }

                    // The second argument is true for a cancelled task and false for a faulted
                    // one.
                    WizardManager.Close(closeResultText, !taskProxy.IsFaulted);
                }
                else
                {
                    if (taskProxy.Name == "ExportConfiguration")
                    {
                        // After a successful export the code waits on the same drive before the
                        // wizard reports completion.
                        ServiceManager.Instance.GetService<IDeviceManager>().WaitForRemovalbeDriveIdle(_usbDrive.Name, 100, 50);
                    }

                    WizardManager.Close(("OperationCompletedMessagePrefix"), true);
                }

                // After an import, the restart message is always shown and the application
                // restarted, even when the import failed or was cancelled.
                if (taskProxy.Name == "ImportConfiguration")
                {// Restart software to adapt changes of import operation.
                    // Chooses between the two restart message keys by the same CanRestartSoftware
                    // check that RestartApp uses to pick its script.
                    string messageBoxPage = "RestartAppToApplyChanges";
                    IHostManager hostManager = ServiceManager.Instance.GetService<IHostManager>();
                    if (hostManager == null || !hostManager.CanRestartSoftware)
                    {
                        messageBoxPage += "_old";
                    }

                    WizardManager.Close(messageBoxPage, true);
                    RestartApp();
                }
            }
        }

        #endregion

        #endregion

        #endregion

        #region Common

        /// <summary>
        /// Exports configurations to storage volume of certain type.
        /// </summary> 
        /// <param name="storageVolume">Volume type to export.</param>
        public void Export(StorageVolumeType storageVolume)
        {
            // Only USB is handled; any other volume type throws, so callers must pass USB.
            switch (storageVolume)
            {
                case StorageVolumeType.USB:// Alsaren USB.
                    ExportToUSB();
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Imports configruations from storage volume of certain type.
        /// </summary>
        /// <param name="storageVolume">Volume type to import.</param>
        public void Import(StorageVolumeType storageVolume)
        {
            IDeviceManager deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            // Import stops silently when the device manager is missing or IsDiskFull reports true
            // for the local user-defined path.
            if (deviceManager == null || deviceManager.IsDiskFull(ServiceManager.UserDefinedPath, true))
            {// If users canceled.
                return;
            }

            switch (storageVolume)
            {
                case StorageVolumeType.USB:// Alsaren USB.
                    ImportFromUSB();
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        #endregion
    }

    /// <summary>
    /// For configuration selecting page navigate.
    /// A type of configuration category should be a alsaren user task point,it describes the details what the action to  this category is.
    /// The value of configuration category must be a constant.
    /// </summary>
    public class ConfigCategoryItem : SelectionItem
    {
        #region Properties

        /// <summary>
        /// Read-only from outside; SelectImportConfigCategory ORs this value into the final flag
        /// mask.
        /// </summary>
        internal ConfigurationCategory Category
        {
            get;
            private set;
        }

        /// <summary>
        /// Set by the selection UI; the constructor starts it as the opposite of IsEmpty.
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// True when the backup has no files for this category; such items are left out of the
        /// result even if selected.
        /// </summary>
        public bool IsEmpty { get; private set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Value holds the enum name and Description the key "ImportExportConfig." plus that name;
        /// for example Measure gives "ImportExportConfig.Measure".
        /// </summary>
        internal ConfigCategoryItem(ConfigurationCategory category,bool isEmpty)
        {
            Category = category;
            Value = category.ToString();
            IsEmpty = isEmpty;
            IsSelected = !isEmpty;
            Description = "ImportExportConfig." + category.ToString();
        }
        #endregion
    }
}
