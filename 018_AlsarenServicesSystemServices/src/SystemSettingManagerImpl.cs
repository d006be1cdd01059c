/*
 * Builds the system-setting parameter list from layered configuration files and serves it to the
 * rest of the program for reading, saving, reloading and resetting. The constructor first moves an
 * older user value file to its newer name. It then loads the parameters: factory metas, each
 * possibly replaced by a user meta, get root defaults from the default ini, then
 * product-specification overrides, then the user values file on top. Translation is set up from
 * the Language parameter, and the date format is pushed into the calling thread's cultures. Saving
 * writes either dirty values or user-defined meta values to an ini-style file, grouped by section.
 * Other members look up values by name, choose a printer, and report tend and demo mode.
 */
namespace Alsaren.Services.SystemServices
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;

    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Infrastructure.Interfaces;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Mode.Interfaces;
    using Alsaren.Models.Base.Parameters;
    using Alsaren.Models.Base.ParamMetas;
    using Alsaren.Infrastructure.Enums;

    using Alsaren.Services.StorageVolumeService.Devices;
    using System.Runtime.InteropServices;
    using Alsaren.Services.StorageVolumeService;
    using Alsaren.Services.SystemServices.UserManage;

/// <summary>
    /// System setting manager.
    /// </summary>
    public class SystemSettingManagerImpl : ISystemSettingManager, ISystemSettingValues, ITendManager, IPostInitialize
    {
        /// <summary>
        /// All parameters.
        /// </summary>
        private NamedList<ParameterBase> _parameters;

        /// <summary>
        /// Created in the constructor only after the parameters are loaded; ParseUserFolderPath
        /// reads its LastLoginUser and ReloadParameters asks it to reload user information.
        /// </summary>
        private UserRepository _userRepository;
        /// <summary>
        /// The "Dateformat" parameter, or null when the setting files do not define it;
        /// OnDateFormatParameter reads its Value every time it runs.
        /// </summary>
        private StringParameter _dateFormatParameter;

        /// <summary>
        /// Win32 import, reached through the two-argument static wrapper further down, which
        /// supplies the flags.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern bool SetProcessPreferredUILanguages(
            uint dwFlags,
            string pwszLanguagesBuffer,
            out int pulNumLanguages);

        /// <summary>
        /// Raised by RaiseForceSaveModified with a null sender and fresh EventArgs.
        /// </summary>
        public event EventHandler ForceSaveModified;

        public IConfigurationFileTransfer ConfigTransfer { get; private set; }

        /// <summary>
        /// Factory meta file, resolved one level above ServiceManager.RootPath; LoadParameters
        /// throws when it is missing.
        /// </summary>
        private string MetaFilePath
        {
            get { return Path.Combine(ServiceManager.RootPath, "..\\etc\\systemsetting\\systemsetting.tbl"); }
        }

        /// <summary>
        /// Optional user meta file; its entries replace factory metas by section and name, and
        /// SaveModifiedMetaValues rewrites it.
        /// </summary>
        private string UserMetaFilePath
        {
            get { return Path.Combine(ServiceManager.UserDefinedPath, @"systemsetting\systemsetting.tbl"); }
        }

        /// <summary>
        /// Factory default values; read for root defaults in LoadParameters and applied again by
        /// ReloadParameters.
        /// </summary>
        private string DefaultValuesFilePath
        {
            get { return Path.Combine(ServiceManager.RootPath, "..\\etc\\systemsetting\\systemsetting.ini"); }
        }

        /// <summary>
        /// Older user values file; the constructor copies it to UserValuesFilePath once, when only
        /// the old one exists.
        /// </summary>
        private string OldUserValuesFilePath
        {
            get { return Path.Combine(ServiceManager.UserDefinedPath, @"systemsetting\systemsetting.ini"); }
        }

        /// <summary>
        /// User value overrides: applied last in LoadParameters so they win, written by
        /// SaveModifiedParameters, deleted by RestoreSettingParametersToFactory.
        /// </summary>
        private string UserValuesFilePath
        {
            get { return Path.Combine(ServiceManager.UserDefinedPath, @"systemsetting\systemsetting2.ini"); }
        }

        /// <summary>
        /// Source of the "NLS" and "Bilingual" sections read by InitializeNationalLanguageSupport.
        /// </summary>
        private string NationalLanguageSupportFilePath
        {
            get { return Path.Combine(ServiceManager.RootPath, "..\\etc\\systemsetting\\NationalLanguageSupport.ini"); }
        }

        /// <summary>
        /// Gets the system setting server's parameters.
        /// </summary>
        public NamedList<ParameterBase> Parameters
        {
            get
            {
                return this._parameters;
            }
        }

        public UserRepository UserRepository
        {
            get
            {
                return this._userRepository;
            }
        }

        /// <summary>
        /// Order matters: migrate the values file, load parameters, then language, users, date
        /// format and transfer, and run the upgrader last, once everything it might read exists.
        /// </summary>
        public SystemSettingManagerImpl()
        {
            bool copyOriginUserValuesFile = false;
            // The copy happens only when the new file is absent, so an existing systemsetting2.ini
            // is never overwritten; an IOException leaves the flag false and the upgrader is
            // skipped.
            if (File.Exists(this.OldUserValuesFilePath) && !File.Exists(this.UserValuesFilePath))
            {
                try
                {
                    File.Copy(this.OldUserValuesFilePath, this.UserValuesFilePath);
                    copyOriginUserValuesFile = true;
                }
                catch (IOException)
                {
                }
            }

            // Must run before InitializeLanguage and the Dateformat lookup, both of which read
            // Parameters; a missing factory file throws out of the constructor.
            this._parameters = this.LoadParameters();

            this.InitializeLanguage();

            this._userRepository = new UserRepository();

            this._dateFormatParameter = this.Parameters.GetItem<StringParameter>("Dateformat");
            if (this._dateFormatParameter != null)
            {
                this._dateFormatParameter.ValueChanged += this.OnDateFormatParameter;
                // Applies the stored format right away, not only on later changes.
                this.OnDateFormatParameter(null, EventArgs.Empty);
            }

            this.ConfigTransfer = new UserConfigurationTransfer();

            // The upgrader runs only on the startup that copied the old values file, and it is
            // handed this fully built instance.
            if (copyOriginUserValuesFile)
            {
                KeyConfigUpgrader upgrader = new KeyConfigUpgrader(this);
                upgrader.Upgrade();
            }
        }

        /// <summary>
        /// Load all parameters.
        /// </summary>
        /// <returns>A list of parameter objects.</returns>
        public NamedList<ParameterBase> LoadParameters()
        {
            // Both the meta file and the default values file are required; if either is missing,
            // an error is logged and NotSupportedException is thrown.
            if (!File.Exists(this.MetaFilePath) || !File.Exists(this.DefaultValuesFilePath))
            {
                Logger.WriteLineError("Not find configuration file {0}", this.MetaFilePath);
                throw new NotSupportedException("System setting configuration not found!");
            }

            NamedList<ParameterBase> parameters = new NamedList<ParameterBase>(null, 4);
            var loader = new ParameterMetaLoader();
            using (FileStream factoryMetaStream = new FileStream(this.MetaFilePath, FileMode.Open))
            {
                // Load factory param meta, which is not user changeable
                var factoryMeta = loader.LoadParamMetas(factoryMetaStream);

                // Load user custom param metas
                List<ParamMetaSection> userMeta = null;
                if (File.Exists(this.UserMetaFilePath))
                {
                    using (var userMetaStream = new FileStream(this.UserMetaFilePath, FileMode.Open))
                    {
                        userMeta = loader.LoadParamMetas(userMetaStream);
                    }
                }

                // Load system setting default values
                using (FileStream defaultValuesStream = new FileStream(this.DefaultValuesFilePath, FileMode.Open))
                {
                    // Layering order: root defaults, then product overrides, then user values from
                    // UserValuesFilePath, each one able to overwrite the one before.
                    var defaultValues = loader.LoadDefaultValues(defaultValuesStream);

                    // Initialize params
                    this.InitializeFactoryValues(factoryMeta, userMeta, defaultValues, parameters);

                    // Update factory values with product specification
                    this.UpdateProductSpecifiedValues(parameters);
                }

                // Initialize other params which loading from ini file
                this.UpdateFactoryValues(parameters, loader, this.UserValuesFilePath);
            }

            return parameters;
        }

        /// <summary>
        /// Checks six named parameters against the product specification; any that is present and
        /// whose current value differs gets a new default token with ProductDefault priority.
        /// Booleans become text through string.Format, giving "True" or "False". Parameters absent
        /// from the list are skipped.
        /// </summary>
        private void UpdateProductSpecifiedValues(NamedList<ParameterBase> parameters)
        {
            BoolParameter useSimpleUiAsDefaultMode = parameters.TryGetItem("SimpleUI") as BoolParameter;
            if (useSimpleUiAsDefaultMode != null)
            {
                bool useSimpleUIAsDefault = ResourceManager.GetValue<bool>("Product-GeneralSpecification", "UseSimpleUIAsDefault", false);
                if (useSimpleUiAsDefaultMode.Value != useSimpleUIAsDefault)
                {
                    useSimpleUiAsDefaultMode.SetDefaultInformation(
                        new DefaultValueToken(useSimpleUiAsDefaultMode.Name, string.Format("{0}", useSimpleUIAsDefault), useSimpleUiAsDefaultMode.Meta.Section, ParameterMetaPriorities.ProductDefault));
                }
            }

            BoolParameter showEddAfterMeasureParam = parameters.TryGetItem("ShowEDDAfterMeasure") as BoolParameter;
            if (showEddAfterMeasureParam!=null)
            {
                bool showEDDAfterMeasure = ResourceManager.GetValue<bool>("Product-GeneralSpecification", "SupportEDD", true);
                if (showEddAfterMeasureParam.Value != showEDDAfterMeasure)
                {
                    showEddAfterMeasureParam.SetDefaultInformation(
                        new DefaultValueToken(showEddAfterMeasureParam.Name, string.Format("{0}", showEDDAfterMeasure), showEddAfterMeasureParam.Meta.Section, ParameterMetaPriorities.ProductDefault));
                }
            }

            BoolParameter autoEFWCalculatorParam = parameters.TryGetItem("AutoEFWCalculator") as BoolParameter;
            if (autoEFWCalculatorParam != null)
            {
                bool autoEFWCalculator = ResourceManager.GetValue<bool>("Product-GeneralSpecification", "SupportEFW", true);
                if (autoEFWCalculatorParam.Value != autoEFWCalculator)
                {
                    autoEFWCalculatorParam.SetDefaultInformation(
                        new DefaultValueToken(autoEFWCalculatorParam.Name, string.Format("{0}", autoEFWCalculator), autoEFWCalculatorParam.Meta.Section, ParameterMetaPriorities.ProductDefault));
                }
            }

            BoolParameter showPercentileAfterMeasureParam = parameters.TryGetItem("ShowPercentileAfterMeasure") as BoolParameter;
            if (showPercentileAfterMeasureParam != null)
            {
                // ApplicableSceneMode 0 (also the fallback) gives true; any other number, for
                // example 2, gives false. The same rule drives ShowGaByLMP below.
                bool showPercentileAfterMeasure = ResourceManager.GetValue<int>("Product-GeneralSpecification", "ApplicableSceneMode", 0) == 0;
                if (showPercentileAfterMeasureParam.Value != showPercentileAfterMeasure)
                {
                    showPercentileAfterMeasureParam.SetDefaultInformation(
                        new DefaultValueToken(showPercentileAfterMeasureParam.Name, string.Format("{0}", showPercentileAfterMeasure), showPercentileAfterMeasureParam.Meta.Section, ParameterMetaPriorities.ProductDefault));
                }
            }

            BoolParameter showGaByLmpParam = parameters.TryGetItem("ShowGaByLMP") as BoolParameter;
            if (showGaByLmpParam != null)
            {
                bool showGaByLmp = ResourceManager.GetValue<int>("Product-GeneralSpecification", "ApplicableSceneMode", 0) == 0;
                if (showGaByLmpParam.Value != showGaByLmp)
                {
                    showGaByLmpParam.SetDefaultInformation(
                        new DefaultValueToken(showGaByLmpParam.Name, string.Format("{0}", showGaByLmp), showGaByLmpParam.Meta.Section, ParameterMetaPriorities.ProductDefault));
                }
            }

            StringParameter autoFreezeTimeOutParam = parameters.TryGetItem("AutoFreezeTimeOut") as StringParameter;
            if (autoFreezeTimeOutParam!=null)
            {
                // Falls back to "15" and compares as text, so "15" and "015" count as different.
                string orgTimeOut = ResourceManager.GetValue<string>("Product-GeneralSpecification", "AutoFreezeTimeOut", "15");
                if (autoFreezeTimeOutParam.Value != orgTimeOut)
                {
                    autoFreezeTimeOutParam.SetDefaultInformation(
                        new DefaultValueToken(autoFreezeTimeOutParam.Name, orgTimeOut, autoFreezeTimeOutParam.Meta.Section, ParameterMetaPriorities.ProductDefault));
                }
            }
        }

        /// <summary>
        /// Initialize parameters factory values
        /// </summary>
        /// <param name="sections"> The section list of factory meta</param>
        /// <param name="userMetaSections"> The section list of user custom configuration meta </param>
        /// <param name="paramDefaultValueSections"> The section list of default value </param>
        /// <param name="parameters"> The generated parameter instances </param>
        private void InitializeFactoryValues(IEnumerable<ParamMetaSection> sections, IEnumerable<ParamMetaSection> userMetaSections, List<ParamDefaultValueSection> paramDefaultValueSections, NamedList<ParameterBase> parameters)
        {
            // Only factory metas are iterated, so a parameter that appears only in the user meta
            // file is never created.
            foreach (var paramMetaSection in sections)
            {
                foreach (var paramMeta in paramMetaSection.Params)
                {
                    try
                    {
                        // A meta whose section is missing from the default file makes List.Find
                        // return null, and the dereference throws; the catch below logs it and
                        // rethrows, which fails LoadParameters.
                        string defaultValue = paramDefaultValueSections.Find(x => x.Name == paramMeta.Section).Parameters.Find(x => x.Key == paramMeta.Name).Value;

                        // If current product has user metas for that parameter,
                        // override original meta with user custom meta
                        ParamMetaSection userMetaSection = userMetaSections == null ? null : userMetaSections.FirstOrDefault(x => x.Name == paramMetaSection.Name);
                        ParameterMeta targetParamMeta = paramMeta;
                        if (userMetaSection != null)
                        {
                            ParameterMeta tempMeta = userMetaSection.Params.Find(x => x.Name == paramMeta.Name);
                            targetParamMeta = tempMeta ?? paramMeta;
                        }

                        // Linear and array metas become float parameters; float.Parse uses the
                        // thread's current culture at load time, before the date format handler
                        // changes it.
                        if (targetParamMeta is LinearMeta || targetParamMeta is ArrayMeta)
                        {
                            var param = new FloatParameter(targetParamMeta) { Name = targetParamMeta.Name, Value = float.Parse(defaultValue) };
                            param.SetDefaultInformation(new DefaultValueToken(targetParamMeta.Name, defaultValue, targetParamMeta.Section, ParameterMetaPriorities.Root));
                            parameters.Add(param);
                        }
                        else if (targetParamMeta is EnumMeta || targetParamMeta is StringMeta)
                        {
                            var param = new StringParameter(targetParamMeta) { Name = targetParamMeta.Name, Value = defaultValue };
                            param.SetDefaultInformation(new DefaultValueToken(targetParamMeta.Name, defaultValue, targetParamMeta.Section, ParameterMetaPriorities.Root));
                            parameters.Add(param);
                        }
                        else if (targetParamMeta is BoolMeta)
                        {
                            var param = new BoolParameter(targetParamMeta) { Name = targetParamMeta.Name, Value = bool.Parse(defaultValue) };
                            param.SetDefaultInformation(new DefaultValueToken(targetParamMeta.Name, defaultValue, targetParamMeta.Section, ParameterMetaPriorities.Root));
                            parameters.Add(param);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("ParameterMeta {0} error: {1}", paramMeta.Name, ex);
                        // Rethrown after logging, so one bad entry aborts the whole load.
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Update factory values
        /// </summary>
        /// <param name="parameters">The created parameter instances</param>
        /// <param name="loader"> The ParameterMeta loader</param>
        /// <param name="highPriorityFilePath"> The high priority value file path</param>
        private void UpdateFactoryValues(NamedList<ParameterBase> parameters, ParameterMetaLoader loader, string highPriorityFilePath)
        {
            try
            {
                // Update values by the high priority configuration file at last
                if (File.Exists(highPriorityFilePath))
                {
                    using (Stream stream = new FileStream(highPriorityFilePath, FileMode.Open))
                    {
                        var paramDefaultValueSections = loader.LoadDefaultValues(stream);

                        // Only file sections whose name matches a section used by existing
                        // parameters are read; other sections are skipped.
                        var groups = parameters.GroupBy(x => x.Meta.Section);
                        foreach (var @group in groups)
                        {
                            var meta = paramDefaultValueSections.Find(x => x.Name == @group.Key);
                            if (meta == null)
                            {
                                continue;
                            }

                            var parameterList = meta.Parameters;
                            foreach (var param in parameterList)
                            {
                                // The key is searched across the whole list, not just the current
                                // section, so the first parameter with that name gets the value.
                                ParameterBase target = parameters.Find(x => x.Name == param.Key);
                                if (target != null)
                                {
                                    target.SetFromString(param.Value);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged. Values set before the failure stay set and the rest
                // keep their previous values.
                Logger.WriteLineError("System setting - UpdateFactoryValues exception : {0}", ex.Message);
            }
        }

        /// <summary>
        /// Initialize Language.
        /// </summary>
        private void InitializeLanguage()
        {
            // Used when there is no Language parameter or its value is empty.
            string language = "English";

            // If exists language parameter, Initialize language with language value in setting.
            StringParameter param = this.Parameters.TryGetItem("Language") as StringParameter;
            if (param != null && !string.IsNullOrEmpty(param.Value))
            {
                language = param.Value;
            }

            // Get national language support mapping to English and Chinese bilingual mapping
            Dictionary<string, string> nationalToLanguage;
            Dictionary<string, string> bilingualMapping;
            this.InitializeNationalLanguageSupport(out nationalToLanguage, out bilingualMapping);

            IList<KeyValuePair<string, string>> probeDisplayNames = null;
            BoolParameter paramsPresetModeParam = this.Parameters.TryGetItem("ParamsPresetMode") as BoolParameter;

            // Probe display names are fetched only when ParamsPresetMode is absent or false;
            // otherwise null is passed on.
            if (paramsPresetModeParam == null || !paramsPresetModeParam.Value)     // "Use Preset Mode" is selected: Disable Probes label change!
            {
                probeDisplayNames = ResourceManager.AppSetting("ProbesDisplayName");    // Fetch translating "Probe displaying display name"
            }

            IList<KeyValuePair<string, string>> productRedirectTerm = ResourceManager.AppSetting("ProductRedirectTerm");

            // Either mapping may be null if the NLS file is missing or could not be read.
            TranslateHelper.Initialize(language, nationalToLanguage, probeDisplayNames, productRedirectTerm, bilingualMapping);
        }

        /// <summary>
        /// Initialize national language and bilingual mapping from Conf.
        /// </summary>
        /// <param name="nationalToLanguage"> The national language mapping to language dictionary. </param>
        /// <param name="bilingualMapping"> The bilingual mapping dictionary. </param>
        private void InitializeNationalLanguageSupport(out Dictionary<string, string> nationalToLanguage, out Dictionary<string, string> bilingualMapping)
        {
            // Both outputs start as null and stay null for any section the file does not contain.
            nationalToLanguage = null;
            bilingualMapping = null;

            string filePath = this.NationalLanguageSupportFilePath;
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                try
                {
                    using (FileStream stream = new FileStream(filePath, FileMode.Open))
                    {
                        var loader = new ParameterMetaLoader();
                        List<ParamDefaultValueSection> sections = loader.LoadDefaultValues(stream);
                        if (sections != null)
                        {
                            // Section names are matched ignoring case, so "nls" and "NLS" both
                            // count.
                            ParamDefaultValueSection defaultNationalSupport =
                                sections.FirstOrDefault(x => string.Equals(x.Name, "NLS", StringComparison.InvariantCultureIgnoreCase));
                            if (defaultNationalSupport != null)
                            {
                                // get national language to language mapping data from Conf.
                                nationalToLanguage =
                                    defaultNationalSupport.Parameters.ToDictionary(x => x.Key, x => x.Value);
                            }

                            ParamDefaultValueSection bilingualSupport =
                                sections.FirstOrDefault(
                                    x => string.Equals(x.Name, "Bilingual", StringComparison.InvariantCultureIgnoreCase));
                            // get Chinese bilingual support from Conf.
                            if (bilingualSupport != null)
                            {
                                bilingualMapping = bilingualSupport.Parameters.ToDictionary(x => x.Key, x => x.Value);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Failed to parse file {0}. Ex:{1}", filePath, ex.Message);
                }
            }
        }

        /// <summary>
        /// Save modified user parameters.
        /// </summary>
        public void SaveModifiedParameters()
        {
            // Writes changed values; UserValuesFilePath is the file read last at load time, so
            // these values win on the next start.
            this.SaveParameters(this.UserValuesFilePath, true);
        }

        public void SaveModifiedMetaValues()
        {
            // Writes user-defined meta values to the user meta file instead of parameter values.
            this.SaveParameters(this.UserMetaFilePath, false);
        }

        /// <summary>
        /// The bool picks what is written: true writes dirty parameter values, false writes
        /// Meta.UserDefinedValue. Runtime parameters are left out in both modes. Output per section
        /// is "[Section]", then one tab-indented "Name = value" line per parameter, then a blank
        /// line.
        /// </summary>
        public void SaveParameters(string filePath, bool isParameterValue)
        {
            try
            {
                // Get changed parameters list
                IList<ParameterBase> parametersList;

                if (isParameterValue)
                {
                    // Only parameters that have a default value and are dirty are saved, so an
                    // unchanged parameter never reaches the user file.
                    parametersList = this.Parameters.FindAll(x => x.Default != null && x.Default.DefaultValue != null && x.ParamValueDirty && !(x is IRuntimeParameter)).ToList();
                }
                else
                {
                    parametersList = this.Parameters.FindAll(x => x.Meta.UserDefinedValue != null && !(x is IRuntimeParameter)).ToList();
                }

                // An empty selection deletes the target file, so a later load falls back to the
                // lower layers.
                if (parametersList.Count <= 0)
                {
                    // Nothing need to save. Delete the output file and return.
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }

                    return;
                }

                // Is disk full
                var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
                // When no device manager is registered or the disk is full, nothing is written and
                // nothing is logged.
                if (deviceManager != null && !deviceManager.IsDiskFull(filePath, true))
                {
                    // Prepare folder
                    string folderPath = Path.GetDirectoryName(filePath);
                    // Path.GetDirectoryName returns null or empty for a root or bare path, and
                    // saving is then skipped.
                    if (string.IsNullOrEmpty(folderPath))
                    {
                        return;
                    }

                    if (!Directory.Exists(folderPath))
                    {
                        Directory.CreateDirectory(folderPath);
                    }

                    // Save System Setting config
                    using (var s = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 65536, FileOptions.WriteThrough))
                    {
                        using (StreamWriter writer = new StreamWriter(s))
                        {
                            var groups = parametersList.GroupBy(x => x.Meta.Section);
                            foreach (var group in groups)
                            {
                                writer.WriteLine("[{0}]", group.Key);
                                foreach (var parameter in @group)
                                {
                                    // If process save values, save parameter's value. Otherwise save user defined meta.
                                    string valueStr = isParameterValue ? parameter.GetAsString() : parameter.Meta.UserDefinedValue;
                                    writer.WriteLine("\t{0} = {1}", parameter.Meta.Name, valueStr);
                                }

                                writer.WriteLine();
                            }
                        }
                    } // Close: using s = new FileStream(filePath, FileMode.Create).
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, and callers get no result telling them whether the
                // save happened.
                Logger.WriteLineError("{0}", ex);
            }
        }

        public void ShowSystemSettingWindow()
        {
            // The window is created by name with no data context; a null result is not shown.
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            var systemSettingWindow = uiService.CreateWindow(
                "SystemSettingWindow", null);
            if (systemSettingWindow != null)
            {
                uiService.ShowUi(systemSettingWindow);
            }
        }

        /// <summary>
        /// Deletes only the values file. The parameters in memory keep their current values until
        /// ReloadParameters runs or the program restarts, and the user meta file is kept.
        /// </summary>
        public void RestoreSettingParametersToFactory()
        {
            // Delete User System Setting File
            if (File.Exists(this.UserValuesFilePath))
                File.Delete(this.UserValuesFilePath);
        }

#region Implementation of ISystemSettingValues interface

        string ISystemSettingValues.GetParameterValue(string parameterName)
        {
            ParameterBase param = this.Parameters.TryGetItem(parameterName);
            if (param != null)
            {
                return param.GetAsString();
            }

            // An unknown name gives an empty string rather than null.
            return string.Empty;
        }

        object ISystemSettingValues.GetParameter(string parameterName)
        {
            // Returns the ParameterBase itself, or null when the name is unknown.
            return this.Parameters.TryGetItem(parameterName);
        }

        /// <summary>
        /// The parameter's text converted to T; the default for an unknown name or a text that
        /// does not convert.
        /// </summary>
        T ISystemSettingValues.GetParameterValue<T>(string parameterName, T defaultValue)
        {
            ParameterBase param = this.Parameters.TryGetItem(parameterName);
            if (param == null)
            {
                return defaultValue;
            }

            try
            {
                // Converts with the invariant culture, so "1.5" becomes 1.5f whatever the thread
                // culture is, and "True" becomes true.
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(param.GetAsString());
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Nothing calls this power-on entry and nothing says what it does to the probes.
        /// </summary>
        void ISystemSettingValues.G1_4PVasG1_4PVL(System.Collections.IEnumerable probes)
        {
            // Throws NotSupportedException on every call, whatever probes are passed.
            throw new NotSupportedException();
        }
#endregion

        public string ParseUserFolderPath(string feature)
        {
            string root = ServiceManager.UserDefinedPath;
            string commonUserName = ServiceManager.AppSettings("CommonUserName", "Common");
            string userName = commonUserName;
            User user = this._userRepository.LastLoginUser;
            if (user != null)
            {
                userName = user.UserName;
                if (string.IsNullOrEmpty(userName))
                {
                    userName = commonUserName;
                }
            }
            // The result is ServiceManager.UserDefinedPath joined with feature; for example, a
            // feature "Reports" gives that root followed by \Reports.
            return Path.Combine(root, feature);
        }

        public void RaiseForceSaveModified()
        {

            // Copying the delegate to a local keeps the null check and the call on the same list,
            // even if a handler is removed in between.
            EventHandler handler = this.ForceSaveModified;
            if (handler != null)
            {
                handler(null, new EventArgs());
            }
        }

#region IPostInitialize interaface methods

        /// <summary>
        /// Nothing to do here; all setup happens in the constructor.
        /// </summary>
        void IPostInitialize.PostInitialize()
        {
        }

#endregion

#region Event Handlers

        /// <summary>
        /// Rebuilds both the UI culture and the formatting culture of the calling thread only;
        /// other threads keep their cultures. Because "/" in a .NET pattern means the date
        /// separator, a value such as "yyyy/MM/dd" prints with dashes.
        /// </summary>
        private void OnDateFormatParameter(object sender, EventArgs args)
        {
            CultureInfo newCulture = CultureInfo.CreateSpecificCulture(Thread.CurrentThread.CurrentUICulture.Name);
            newCulture.DateTimeFormat.ShortDatePattern = this._dateFormatParameter.Value;
            newCulture.DateTimeFormat.DateSeparator = "-";
            Thread.CurrentThread.CurrentUICulture = newCulture;

            newCulture = CultureInfo.CreateSpecificCulture(Thread.CurrentThread.CurrentCulture.Name);
            newCulture.DateTimeFormat.ShortDatePattern = this._dateFormatParameter.Value;
            newCulture.DateTimeFormat.DateSeparator = "-";
            Thread.CurrentThread.CurrentCulture = newCulture;
        }
#endregion

        // Set type
        private static bool SetProcessPreferredUILanguages(string language, out int numLanguages)
        {
            // This flag tells Windows that the buffer holds language names rather than numeric
            // language IDs.
            uint dwFlags = 0x0008;// MUI_LANGUAGE_NAME
            return SetProcessPreferredUILanguages(dwFlags, language, out numLanguages);
        }

        public string GetTargetPrinterName(PrinterType targetPrinterType)
        {
            string targetPrinter = string.Empty;

            // ThermalPrinter reads "SelectedPrinter"; LaserPrinter and All read "ReportPrinter";
            // any other value leaves the name empty.
            switch (targetPrinterType)
            {
                case PrinterType.ThermalPrinter:
                    targetPrinter = "SelectedPrinter";
                    break;
                case PrinterType.LaserPrinter:
                case PrinterType.All:
                    targetPrinter = "ReportPrinter";
                    break;
            }

            StringParameter selectedPrinterNameParam =
                this.Parameters.TryGetItem(targetPrinter) as StringParameter;
            // A stored name is used unless it is empty or the literal "NotSelected".
            if (selectedPrinterNameParam != null && !string.IsNullOrEmpty(selectedPrinterNameParam.Value) && !string.Equals(selectedPrinterNameParam.Value, "NotSelected"))
            {
                return selectedPrinterNameParam.Value;
            }

            // Is null.
            // Get default printer and Set
            var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            // When nothing usable is stored, the first printer the device manager lists for the
            // type becomes the default.
            IReadableList<Printer> printers = deviceManager.RetrievePrinters(targetPrinterType);
            string defaultPrinterName = string.Empty;
            if (printers.Count > 0)
            {
                defaultPrinterName = printers[0].FullName;
                if (selectedPrinterNameParam != null)
                {
                    // Persisted through SaveModifiedParameters, so the choice is reused next time;
                    // if no printers are found, the result is empty and nothing is stored.
                    selectedPrinterNameParam.Value = defaultPrinterName;
                    // Save.
                    this.SaveModifiedParameters();
                }
            }

            return defaultPrinterName;
        }

        /// <summary>
        /// Whether any parameter's value differs from its default (compared as text).
        /// </summary>
        public bool IsParameterValueChanged()
        {
            // Skips null entries and parameters without a default value, so these never count as
            // changed.
            return Parameters.Any(para => para != null && para.Default != null && para.Default.DefaultValue != null && para.Default.DefaultValue.ToString() != para.GetAsString());
        }

        /// <summary>
        /// Reapplies the default ini and then the user values file onto the existing parameter
        /// objects, so user values win; each step swallows and logs its own errors before the user
        /// information is reloaded.
        /// </summary>
        public void ReloadParameters()
        {
            Logger.ForceWriteLine("horm ReloadParameters().");
            var loader = new ParameterMetaLoader();

            this.UpdateFactoryValues(_parameters, loader, DefaultValuesFilePath);
            this.UpdateFactoryValues(_parameters, loader, this.UserValuesFilePath);

            _userRepository.LoadUsersInformation();
        }

        bool ITendManager.IsTendMode
        {
            get
            {
                BoolParameter param = this.Parameters.TryGetItem("TendRunMode") as BoolParameter;
                // False when there is no TendRunMode parameter.
                return param != null && param.Value;
            }
        }

        bool ITendManager.IsDemoMode
        {
            get
            {
                // Demo mode comes from the license service; it is false when no license service is
                // registered.
                var licensingService = ServiceManager.Instance.GetService<ILicenseManager>();
                if (licensingService != null)
                {
                    return licensingService.DemoMode;
                }

                return false;
            }
        }
    }
}
