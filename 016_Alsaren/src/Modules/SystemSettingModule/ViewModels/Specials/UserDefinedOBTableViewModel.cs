/*
 * View model of a modal window that lists user-defined obstetric tables, GA first and then FG,
 * read as XML from the user-defined path. The window can import CSV files from an OBTables folder
 * on a USB drive through CsvFileParser, or delete the selected tables. After either change, the
 * list is rebuilt from disk. The enum choices of the combined GA_FGTable parameter and of each
 * per-item GA parameter are then rewritten, with user-defined authors marked by "*". Settings are
 * saved, and the obstetric data provider reloads its tables. Dispose detaches the USB handler
 * attached in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Mode.Interfaces;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.CustomEventArgs;
using Alsaren.Services.StorageVolumeService.Enums;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class UserDefinedOBTableViewModel : ModalUiViewModel
    {
        #region Fields
        #endregion Fields

        #region Properties
        /// <summary>
        /// The tables shown in the window. SaveSystemSettingParameters and GetTableAuthors read
        /// author names from this list, so it must be current before settings are rebuilt.
        /// </summary>
        public ObservableCollection<OBTableDescription> OBTableDescriptions { get; private set; }
        /// <summary>
        /// The rows the user has selected. OnDelete deletes these, and CanDelete enables Delete
        /// only while the collection is non-empty.
        /// </summary>
        public ObservableCollection<OBTableDescription> SelectedTableDescItems { get; private set; }
        public ButtonCommand ImportCommand { get; private set; }
        public ButtonCommand DeleteCommand { get; private set; }
        #endregion Properties

        #region Constructors

        public UserDefinedOBTableViewModel()
        {
            this.Cancel.Description = "Exit";

            // Import is enabled only while a USB volume is present. That state is queried again on
            // each USB volume change.
            ImportCommand = new ButtonCommand("Import", OnImport, CanImport)
            {
                Description = "Import",
                Icon = IconEnum.UsbEnable
            };

            DeleteCommand = new ButtonCommand("Delete", OnDelete, CanDelete)
            {
                Description = "Delete",
                Icon = IconEnum.Delete
            };

            OBTableDescriptions = new ObservableCollection<OBTableDescription>();
            SelectedTableDescItems = new ObservableCollection<OBTableDescription>();
            // The two collections made above are replaced here: the list becomes the GA tables
            // followed by the FG tables.
            OBTableDescriptions = LoadOBTables(OBTableCategory.GA);
            var furOBTableDescriptions = LoadOBTables(OBTableCategory.FG);
            OBTableDescriptions.AddRange(furOBTableDescriptions);
            // Subscribing here keeps the Import button in step with USB insertion and removal.
            IDeviceManager deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            if (deviceManager != null)
            {
                deviceManager.StorageVolumeChanged += OnStorageVolumeChanged;
            }
        }
        #endregion Constructors

        #region Private Function
        /// <summary>
        /// Imports every ".csv" file under the USB drive's OBTables folder, subfolders included. It
        /// then rebuilds the list, rewrites the table choices and reloads the obstetric tables. The
        /// finally block shows exactly one message box on every path.
        /// </summary>
        private void OnImport(object parameter)
        {
            var messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();

            List<string> successImportFiles = new List<string>();
            
            // The title stays "Error" on every early return and on any exception. Only the full
            // success path clears it.
            string title = "Error";
            string description = string.Empty;

            IDeviceManager deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            // Fetched outside the try so the finally block can test it. Null means no USB volume
            // was found.
            DriveInfo driveInfo = deviceManager.RetrieveStorageVolume(StorageVolumeType.USB);
            try
            {
                if (driveInfo == null)
                {
                    description = "OBGraphUsbMissing";
                    // A return inside the try still runs finally, which shows this key as the
                    // message.
                    return;
                }

                var filePath = Path.Combine(driveInfo.RootDirectory.FullName, "OBTables");
                if (!Directory.Exists(filePath))
                {
                    string strLanguage = TranslateHelper.Translate("OBTablesFolderNotExist");
                    description = String.Format(strLanguage, driveInfo.RootDirectory.FullName);
                    return;
                }
                // EndsWith is case-sensitive here, so a file named "A.CSV" is not picked up.
                var filenames = Directory.EnumerateFiles(filePath, "*.*", SearchOption.AllDirectories).Where(s => s.EndsWith(".csv"));
                if (!filenames.Any())
                {
                    description = "ImportedFileNotExists";
                    return;
                }

                // ParserFile, SaveToXml and GetParserSucceedFiles all act on this one parser
                // instance. SaveToXml takes no file argument and works on what the instance has
                // already parsed.
                var fileParser = new CsvFileParser();
                foreach (var file in filenames)
                {
                    description = "";
                    var isSucceed = fileParser.ParserFile(file, out description);
                    if (!isSucceed)
                    {
                        // Any failure other than a same-named table already existing aborts the
                        // whole import. The files the parser reports as produced so far are
                        // deleted, and its message is shown.
                        if (!description.Equals("OBTableExistsInUserDefinedFolder"))
                        {
                            var failedImportfiles = fileParser.GetParserSucceedFiles();
                            foreach (var failedfile in failedImportfiles)
                            {
                                if (File.Exists(failedfile))
                                    File.Delete(failedfile);
                            }
                            return;
                        }

                        // On a name clash the user is asked. Yes saves over the existing table; No
                        // skips only this file, and the loop goes on.
                        string strLanguage = TranslateHelper.Translate("OverrideOBTable");
                        description = String.Format(strLanguage, file);
                        var messageBoxResult = messageBoxService.ShowMessageBox("Warning", description,
                            MessageBoxButtonEnum.YesNo, true);
                        //(override),then save it. 
                        if (messageBoxResult == MessageBoxResultExtend.Yes)
                        {
                            // If saving fails, the import stops with the save's message, and the
                            // list and settings are not refreshed.
                            if (!fileParser.SaveToXml(out description))
                                return;
                            successImportFiles.Add(file);
                        }
                    }
                    else
                    {
                        successImportFiles.Add(file);
                    }

                }
                // The list is rebuilt from the folders, GA then FG as in the constructor, so it
                // reflects the new and overwritten tables.
                OBTableDescriptions.Clear();
                var obDescriptions = LoadOBTables(OBTableCategory.GA);
                OBTableDescriptions.AddRange(obDescriptions);
                var furOBDescriptions = LoadOBTables(OBTableCategory.FG);
                OBTableDescriptions.AddRange(furOBDescriptions);
                // This must follow the rebuild, because the choices are derived from
                // OBTableDescriptions.
                SaveSystemSettingParameters();

                IMeasureService measureService = ServiceManager.Instance.GetService<IMeasureService>();
                measureService.ObstetricDataProvider.UpdateOBTables();
                title = "";
                var succeedString = TranslateHelper.Translate("ImportOBTableSuccess");
                var files = "";
                // The imported paths are joined with ";". For example, a.csv and b.csv give
                // "a.csv;b.csv" with a count of 2; files skipped by answering No are not counted.
                for (int i = 0; i < successImportFiles.Count; i++)
                {
                    files += successImportFiles[i];
                    if (i != successImportFiles.Count - 1)
                        files += ";";

                }
                description = String.Format(succeedString, successImportFiles.Count, files);

            }
            catch (System.Exception ex)
            {
                // Any exception, including file I/O while parsing or deleting, is logged, and its
                // message becomes the body of the Error box.
                Logger.WriteLineError("{0}", ex);
                description = ex.Message;
            }
            finally
            {
                // Waits for the USB drive to go idle before the message appears. This is skipped
                // when no drive was found.
                if (driveInfo != null) deviceManager.WaitForRemovalbeDriveIdle(driveInfo.Name);
                messageBoxService.ShowMessageBox(title, description, MessageBoxButtonEnum.OK, true);
            }
        }

        /// <summary>
        /// True when at least one USB volume is reported, and false when the device manager service
        /// is unavailable.
        /// </summary>
        private bool CanImport(object obj)
        {
            IDeviceManager deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            if (deviceManager != null)
            {
                var drive = deviceManager.RetrieveStorageVolumes(StorageVolumeType.USB);
                return drive.Count > 0;
            }
            return false;
        }
        /// <summary>
        /// Only after a Yes answer, this deletes each selected table's file, removes the entry from
        /// the list, then rebuilds the choices and reloads the obstetric tables. Answering No
        /// changes nothing.
        /// </summary>
        private void OnDelete(object parameter)
        {
            var messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
            var messageBoxResult = messageBoxService.ShowMessageBox("Warning", "DeleteUserDefinedOBTable",
                  MessageBoxButtonEnum.YesNo, true);
            if (messageBoxResult == MessageBoxResultExtend.Yes)
            {
                // The loop runs over a copy, so changes to the selection while entries are removed
                // cannot break the enumeration.
                foreach (var obDes in SelectedTableDescItems.ToList())
                {
                    if (obDes != null)
                    {
                        // A failed file delete is only logged. The entry is still removed from the
                        // list below.
                        try
                        {
                            if (File.Exists(obDes.FilePath))
                                File.Delete(obDes.FilePath);
                        }
                        catch (System.Exception ex)
                        {
                            Logger.WriteLineError("Delete user defined file error, ex = {0}", ex.Message);
                        }
                        // Removes the selected object once an entry with the same file path is
                        // found. The break leaves the loop before the modified collection is
                        // enumerated again.
                        foreach (var des in OBTableDescriptions)
                        {
                            if (des.FilePath == obDes.FilePath)
                            {
                                OBTableDescriptions.Remove(obDes);
                                break;
                            }
                        }
                    }
                }
                // As in OnImport, settings are rebuilt from the updated list before the provider
                // reloads its tables.
                SaveSystemSettingParameters();
                IMeasureService measureService = ServiceManager.Instance.GetService<IMeasureService>();
                measureService.ObstetricDataProvider.UpdateOBTables();
            }
        }
        private bool CanDelete(object obj)
        {
            var isEnable = SelectedTableDescItems != null && SelectedTableDescItems.Count > 0;
            return isEnable;
        }

        /// <summary>
        /// Only USB changes are relevant, because Import depends only on a USB volume being
        /// present.
        /// </summary>
        private void OnStorageVolumeChanged(object sender, StorageVolumeEventArgs e)
        {
            if (e.StorageVolumeType == StorageVolumeType.USB)
            {
                ImportCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Rewrites the choice lists of GA_FGTable and of each per-item GA parameter. Built-in
        /// names come first, then each user-defined author with "*" appended, unless that author is
        /// already there plain or starred. Changed metadata and parameters are saved afterwards.
        /// </summary>
        private void SaveSystemSettingParameters()
        {
            // Built once per call from the installed tables. Per-item parameters without an entry
            // here are skipped below.
            var dictiontry = LoadGASpecificItemAuthors();
            ISystemSettingManager systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            if (systemSettingManager != null)
            {
                foreach (var para in systemSettingManager.Parameters)
                {
                    StringParameter stringPara = para as StringParameter;
                    if (stringPara != null && stringPara.Meta.Name == "GA_FGTable")
                    {
                        var parameter = (ParameterMeta)stringPara.Meta as EnumMeta;
                        if (parameter != null)
                        {
                            // The fixed built-in list for the combined table choice. Its starting
                            // length, spLen, later shows whether any user entry was added.
                            var values = new List<string>()
                            {
                                "ASUM", "ASUM2000", "Chitty", "FCFU_CFEF", "Hadlock", "Hansmann", "Jeanty", "JSUM", "Mediscan", "Merz", "Shinozuka.1", "Shinozuka.2", 
                                    "Berkowitz","Eik-Nes", "Kurtz", "Osaka", "Paris", "Rempen", "Tokyo", "Yarkoni",
                                    "ASUM2001","Nelson", "Robinson", "Mercer", "Hellman", "Mayden", "Bertagnoli", "Eriksen", 
                                    "Goldstein", "Hill", "Kurmanavicius", "Bahlmann", "Shinozuka"
                            };
                            var spLen = values.Count;
                            foreach (var obDescription in OBTableDescriptions)
                            {
                                // For example, an imported author "MyTable" is added as
                                // "MyTable*". An author "Hadlock" adds nothing, because that plain
                                // name is already listed.
                                string measure = obDescription.Author + "*";

                                if (!values.Contains(obDescription.Author) && !values.Contains(measure))
                                {
                                    values.Add(measure);
                                }
                            }
                            parameter.Update(values.ToArray());
                            // UserDefinedValue is null when no starred entry was added. Otherwise
                            // it holds the whole list formatted by FormateValues.
                            parameter.UserDefinedValue = spLen == values.Count ? null : FormateValues(values);
                            var currentValue = stringPara.GetAsString();
                            // A changed value that is no longer offered, such as a starred author
                            // whose table was deleted, is reset to the parameter's default.
                            if (!values.Contains(currentValue) && stringPara.ParamValueDirty)
                            {
                                stringPara.SetFromObject(stringPara.Default.DefaultValue);
                            }

                        }
                    }
                    else if (stringPara != null && stringPara.Meta.Section == "GATableForSpecificItem")
                    {
                        var parameter = (ParameterMeta)stringPara.Meta as EnumMeta;
                        if (parameter != null)
                        {
                            // Items with no built-in entry (HD, TD, missing folders or load
                            // errors) keep their choices unchanged.
                            if (!dictiontry.ContainsKey(parameter.Name))
                            {
                                continue;
                            }
                            // A copy, so the dictionary's built-in list is not extended.
                            var values = dictiontry[parameter.Name].ToList();
                            var spLen = values.Count;
                            
                            // GA user tables are appended before FG ones. Each is checked against
                            // both plain and starred names, so no author appears twice.
                            var basicTableAuthors = GetTableAuthors(OBTableCategory.GA, parameter.Name);
                            var furTableAuthors = GetTableAuthors(OBTableCategory.FG, parameter.Name);
                            foreach (var measure in basicTableAuthors)
                            {
                                var measureTag = measure + "*";
                                if (!values.Contains(measure) && !values.Contains(measureTag))
                                {
                                    values.Add(measureTag);
                                }
                            }
                            foreach (var measure in furTableAuthors)
                            {
                                var measureTag = measure + "*";
                                if (!values.Contains(measure) && !values.Contains(measureTag))
                                {
                                    values.Add(measureTag);
                                }
                            }
                            parameter.Update(values.ToArray());
                            parameter.UserDefinedValue = spLen == values.Count ? null : FormateValues(values);
                            var currentValue = stringPara.GetAsString();
                            if (!values.Contains(currentValue) && stringPara.ParamValueDirty)
                            {
                                stringPara.SetFromObject(stringPara.Default.DefaultValue);
                            }
                        }
                    }
                }
                // Both saves run once, after every parameter has been updated.
                systemSettingManager.SaveModifiedMetaValues();
                systemSettingManager.SaveModifiedParameters();
            }
        }

        /// <summary>
        /// Maps each per-item GA parameter to the names of its built-in XML tables. The GA
        /// folder is used first, and FG only when GA has no subfolder for the item.
        /// </summary>
        private Dictionary<string, List<string>> LoadGASpecificItemAuthors()
        {
            Dictionary<string, List<string>> dictionary = new Dictionary<string, List<string>>();
            // The built-in tables are read from the install root, not from the user-defined path
            // that LoadOBTables uses.
            string folder = Path.Combine(ServiceManager.RootPath,
                ResourceManager.GetValue<string>("PathManager", "OBTableFolder", @"..\etc\OBTables"), OBTableCategory.GA.ToString());
            // With no GA folder the result is empty, so every per-item parameter is skipped
            // later.
            if (!Directory.Exists(folder)) return dictionary;
            ISystemSettingManager systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            if (systemSettingManager != null)
            {
                foreach (var para in systemSettingManager.Parameters)
                {
                    StringParameter stringPara = para as StringParameter;
                    if (stringPara != null && stringPara.Meta.Section == "GATableForSpecificItem")
                    {
                        var parameter = (ParameterMeta)stringPara.Meta as EnumMeta;
                        if (parameter != null)
                        {
                            // HD and TD get no entry, so SaveSystemSettingParameters leaves their
                            // choices alone.
                            if(parameter.Name == "HD" || parameter.Name == "TD")
                            {
                                continue;
                            }
                            try
                            {
                                var subFolder = Path.Combine(folder, parameter.Name);
                                List<string> values = new List<string>();
                                // Uses the FG folder for this item only when the GA subfolder is
                                // missing.
                                if (!Directory.Exists(subFolder))
                                {
                                    var furTableFolder = Path.Combine(ServiceManager.RootPath,
                                        ResourceManager.GetValue<string>("PathManager", "OBTableFolder", @"..\etc\OBTables"), OBTableCategory.FG.ToString());
                                    subFolder = Path.Combine(furTableFolder, parameter.Name);
                                }
                                // If the FG subfolder is missing too, enumeration throws. The
                                // catch logs this, and the item gets no entry.
                                foreach (var filePath in Directory.EnumerateFiles(subFolder, "*.xml", SearchOption.AllDirectories))
                                {
                                    // The author name is the file name without extension; for
                                    // example, ...\GA\CRL\Hadlock.xml gives Hadlock. A name found
                                    // in several nested folders is kept once.
                                    var attrs = Path.GetFileNameWithoutExtension(filePath);
                                    if (!values.Contains(attrs))
                                        values.Add(attrs);
                                }
                                dictionary.Add(parameter.Name, values);
                            }
                            catch (System.Exception ex)
                            {
                                Logger.WriteLineError("Load GA authors error. ex = {0}", ex.Message);
                            }
                        }
                    }
                }
            }
            return dictionary;
        }
        /// <summary>
        /// Builds descriptions of the user-defined XML tables of one category, searching all
        /// subfolders of that category's folder.
        /// </summary>
        private ObservableCollection<OBTableDescription> LoadOBTables(OBTableCategory category)
        {
            ObservableCollection<OBTableDescription> obTableDescriptions = new ObservableCollection<OBTableDescription>();
            string userDefinedFolder = Path.Combine(ServiceManager.UserDefinedPath,
                ResourceManager.GetValue<string>("PathManager", "OBTableFolder", "OBTables"), category.ToString());
            // A missing category folder gives an empty collection rather than an error.
            if (!Directory.Exists(userDefinedFolder)) return obTableDescriptions;
            // ApplicableSceneMode decides the species. With 0, every table is Human; with 1, the
            // species comes from matching the file name against SpeciesMap. Any other value adds
            // no tables.
            int mode = ResourceManager.GetValue<int>("Product-GeneralSpecification", "ApplicableSceneMode", 0);
            foreach (var file in Directory.EnumerateFiles(userDefinedFolder, "*.xml", SearchOption.AllDirectories))
            {
                var dirInfo = Path.GetDirectoryName(file);
                // The name of the file's own folder, for example CRL for ...\GA\CRL\Hadlock.xml.
                // It is passed to the description along with the file name.
                var meausreDir = Path.GetFileName(dirInfo);
                var filename = Path.GetFileNameWithoutExtension(file);
                if (mode == 0)
                {
                    obTableDescriptions.Add(new OBTableDescription(file, filename, meausreDir, category, SpeciesType.Human, TablePriorityEnum.UserDefined));
                }
                else if (mode == 1)
                {
                    SpeciesType species = SpeciesType.Human;
                    foreach (var value in ApplicationInfo.SpeciesMap)
                    {
                        // A case-insensitive match of the file name to a species name. The first
                        // match wins, and with no match the species stays Human.
                        if (filename.ToUpper().Equals(value.Value.ToUpper()))
                        {
                            species = value.Key;
                            break;
                        }
                    }
                    obTableDescriptions.Add(new OBTableDescription(file, filename, meausreDir, category, species, TablePriorityEnum.UserDefined));
                }
            }
            return obTableDescriptions;
        }

        /// <summary>
        /// Returns the distinct authors, in list order, of loaded tables that match both the
        /// category and the measure item. SaveSystemSettingParameters uses them to add starred
        /// per-item choices.
        /// </summary>
        private List<string> GetTableAuthors(OBTableCategory category, string measureItem)
        {
            List<string> values = new List<string>();
            foreach (var obDescription in OBTableDescriptions)
            {
                if (obDescription.Category == category && obDescription.MeasureNomenclature == measureItem &&
                    !values.Contains(obDescription.Author))
                    values.Add(obDescription.Author);
            }
            return values;
        }
        /// <summary>
        /// Wraps each value in quotes followed by a space, all inside brackets. For example, ASUM
        /// and X* give ["ASUM" "X*" ].
        /// </summary>
        private string FormateValues(IEnumerable<string> values)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("[");
            foreach (var value in values)
            {
                stringBuilder.Append("\"");
                stringBuilder.AppendFormat("{0}", value);
                stringBuilder.Append("\"");
                stringBuilder.Append(" ");
            }
            stringBuilder.Append("]");
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Removes the USB handler attached in the constructor. Otherwise the device manager would
        /// keep referencing this view model and calling OnStorageVolumeChanged.
        /// </summary>
        public void Dispose()
        {
            IDeviceManager dm = ServiceManager.Instance.GetService<IDeviceManager>();
            if (dm != null)
            {
                dm.StorageVolumeChanged -= OnStorageVolumeChanged;
            }
        }
        #endregion Private Function
    }

}
