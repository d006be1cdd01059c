/*
 * Works out which product and market this machine runs as, loads that product's resources, and
 * decides which optional features are installed, available or enabled; afterwards it answers
 * licence queries and applies new licences. ValidateProduct drives everything. It reads the
 * identity either from settings or from the dongle through _productMeta, then publishes it as
 * resource defaults and loads the product folders. It then derives the channel count, picks the
 * factory-default folder, loads hardware-version and global configuration files, and classifies
 * features. The feature lists and dictionaries it fills are shared with EnabledFeatures,
 * RemovedNotSupportedFeature and HormReValidateProduct, so it must run before those are used.
 * ApplyLicence verifies a licence string, asks the user to confirm it and writes it through
 * _productMeta.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Services.MessageService;
using Alsaren.Services.ServiceManagerImpl;
using Alsaren.Services.StorageVolumeService.Mccs;
using Alsaren.Services.StorageVolumeService.Utilities;
using Alsaren.Infrastructure.Utilities;
using UtilityService;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Services.SystemServices.Licensing
{
    public class ProductManagerImpl : ILicenseManager, Alsaren.Mode.Interfaces.ProbeAndApplications.IPathManager
    {
        /// <summary>
        /// Relative folder that ValidateProduct combines with the root path given to the
        /// constructor before loading product resources.
        /// </summary>
        const string ProductsResourceFolder = @"..\etc\Products";
        private readonly ResourceManagerImpl _resourceManager;
        /// <summary>
        /// Relative to _rootPath; LoadAcqConfig opens it with FileMode.Open, so a missing file
        /// throws and ValidateProduct returns false.
        /// </summary>
        private const string GlobalConfigurationFile = @"..\dev\GlobalConfiguration.ini";
        /// <summary>
        /// Cache for FactoryDefaultPath, set only after the folder has been found to exist.
        /// </summary>
        string _factoryFullPath;
        /// <summary>
        /// Source of dongle and licence data; most licence members below delegate to it.
        /// </summary>
        ProductMeta _productMeta = new ProductMeta();
        /// <summary>
        /// Filled by ValidateOptionalFeatures, keyed by feature with the setting name as value;
        /// EnabledFeatures prints the values and HormReValidateProduct looks up trial ids here.
        /// </summary>
        Dictionary<FeatureEnum, string> _enabledFeaturesDict = new Dictionary<FeatureEnum, string>();
        /// <summary>
        /// Maps each feature description to its enum; built in ValidateProduct before any feature
        /// classification and null until then.
        /// </summary>
        Dictionary<string, FeatureEnum> _featureMap;
        List<string> _optionalFeaturesInSetting;
        List<string> _enableFeaturesInSettings;
        /// <summary>
        /// Set during ValidateProduct; switches on the verbose feature logging below.
        /// </summary>
        bool _inDebugLicence = false;
        string _rootPath;

        public string EnabledFeatures
        {
            get
            {
                // Each enabled feature's name goes on its own tab-indented, CRLF-terminated line,
                // in dictionary order; with no enabled features the result is an empty string.
                StringBuilder sb = new StringBuilder();

                foreach (KeyValuePair<FeatureEnum, string> entry in _enabledFeaturesDict)
                {
                    sb.AppendFormat("\t{0}\r\n", entry.Value);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Null until ValidateProduct has built the lists; RemovedNotSupportedFeature may shrink it
        /// afterwards.
        /// </summary>
        public List<OptionalFeature> InstalledFeatures
        {
            get;
            private set;
        }

        public List<OptionalFeature> AvailableFeatures
        {
            get;
            private set;
        }

        public bool DemoMode
        {
            get { return _productMeta.DemoMode; }
        }

        /// <summary>
        /// Days of demo use left, counted from the licence date; 0 outside demo mode.
        /// </summary>
        public int DemoLeftDays
        {
            get
            {
                if (!DemoMode) return 0;
                // TimeSpan.Days counts whole days only. Example: licence date 10 days ago with the
                // default allowance of 180 gives 170; after 200 days Math.Max clamps the result to
                // 0.
                int used = (DateTime.Now - LicenseDate).Days;
                int allow = ResourceManager.GetValue<int>("FactoryDebug", "DemoModeAllowDays", 180);
                return Math.Max(0, allow - used);
            }
        }

        /// <summary>
        /// Outside machine trial mode this is always false. In trial mode it is true when there is
        /// no trial licence or its ValidPeriod is 0, when the trial has not been started, or when
        /// the trial end plus any grace days has passed.
        /// </summary>
        public bool MachineTrialExpired
        {
            get
            {
                var machineTrialLicense = _productMeta.MachineTrialLicense;
                if (_productMeta.MachineTrialMode)
                {
                    if (machineTrialLicense != null && machineTrialLicense.ValidPeriod != 0)
                    {
                        if (!machineTrialLicense.IsStartUse)
                        {
                            return true;
                        }
                        var expriedDate = TrialLicence.To(machineTrialLicense.StartDateTime, machineTrialLicense.ValidPeriod);
                        if (DateTime.Now > expriedDate)
                        {
                            // Grace period after the computed expiry. Example: with ExtraTrialDays
                            // 7 the trial counts as expired only once now is later than seven days
                            // past the expiry date; 0 or less means no grace.
                            int extraTrialDays = ResourceManager.GetRuntimeResource<int>("ExtraTrialDays", 0);
                            if (extraTrialDays <= 0 || DateTime.Now > expriedDate.AddDays(extraTrialDays))
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public DateTime LicenseDate
        {
            get { return _productMeta.Date; }
        }

        public string DongleId
        {
            get { return _productMeta.DongleId; }
        }

        /// <summary>
        /// Resolves the PathManager FactoryDefault value against ServiceManager.RootPath on first
        /// read and caches it; ValidateProduct publishes that value.
        /// </summary>
        public string FactoryDefaultPath
        {
            get
            {
                if (_factoryFullPath == null)
                {
                    string fullPath = Path.GetFullPath(Path.Combine(ServiceManager.RootPath, ResourceManager.GetValue<string>("PathManager", "FactoryDefault", string.Empty)));
                    // A missing folder throws and nothing is cached, so the next read tries again.
                    if (!Directory.Exists(fullPath))
                    {
                        throw new ArgumentException(string.Format("Path {0} not exists", fullPath));
                    }
                    _factoryFullPath = fullPath;
                }
                return _factoryFullPath;
            }
        }

        /// <summary>
        /// Verifies the licence, asks the user to confirm, writes it, and optionally asks about a
        /// restart. Invalid gives Failed, declined gives Cancel, and a write error gives Failed. A
        /// declined restart gives NeedRestartLater, and anything else gives Ok.
        /// </summary>
        public ApplyLicenseResultEnum ApplyLicence(string licenseStr, bool requestRestartMachine, ProductMeta.LicenseEncodingCommand? allowonlyCommand = null)
        {
            string features;
            var msgService = ServiceManager.Instance.GetService<IMessageBoxService>();
            // allowonlyCommand is passed unchanged to ProductMeta.VerifyLicense; features receives
            // the text shown in the confirmation below.
            if (!VerifyLicense(licenseStr, out features, allowonlyCommand))
            {
                //No confirm, directly inform invalid
                msgService.ShowMessageBox("LicenseUpgrade", "InvalidLicense", MessageBoxButtonEnum.OK, true);
                return ApplyLicenseResultEnum.Failed;
            }

            string message = string.Format(TranslateHelper.Translate("ConfirmLicenseUpgrade", true, false), features);
            var result = msgService.ShowMessageBox("LicenseUpgrade", message, MessageBoxButtonEnum.OKCancel, true);
            if (result == MessageBoxResultExtend.OK)
            {
                try
                {
                    // The licence is written before any restart prompt, so NeedRestartLater still
                    // means the new licence is stored.
                    _productMeta.WriteWithLicense(licenseStr);
                    if (requestRestartMachine)
                    {
                        var hostManager = ServiceManager.Instance.GetService<IHostManager>();
                        string message1 = "RestartAppConfirmInfo";
                        // Uses the message key with the "_old" suffix when no host manager is
                        // registered or it reports that it cannot restart the software.
                        if (hostManager == null || !hostManager.CanRestartSoftware)
                        {
                            message1 = message1 + "_old";
                        }
                        result = msgService.ShowMessageBox("LicenseUpgrade", message1, MessageBoxButtonEnum.OKCancel, true);
                        return result == MessageBoxResultExtend.OK ? ApplyLicenseResultEnum.Ok : ApplyLicenseResultEnum.NeedRestartLater;
                    }
                    return ApplyLicenseResultEnum.Ok;
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Apply license failed. ex:{0}", ex);
                    msgService.ShowMessageBox("LicenseUpgrade", "UpgradeFailed", MessageBoxButtonEnum.OK, true);
                    return ApplyLicenseResultEnum.Failed;
                }
            }
            // Reached when the user did not press OK on the confirmation; nothing has been
            // written.
            return ApplyLicenseResultEnum.Cancel;
        }

        public bool VerifyLicense(string license, out string features, ProductMeta.LicenseEncodingCommand? allowonlyCommand = null)
        {
            bool ret = _productMeta.VerifyLicense(license, out features, allowonlyCommand);
            return ret;
        }

        public TrialLicence GetMachineTrialLicense(out bool machineTrialMode)
        {
            machineTrialMode = _productMeta.MachineTrialMode;
            return _productMeta.MachineTrialLicense;
        }

        public int ProductChannelCount { get; private set; }

        /// <summary>
        /// Only stores its arguments; ValidateProduct must be called before the feature and path
        /// members hold data.
        /// </summary>
        public ProductManagerImpl(ResourceManagerImpl resourceManager, string rootPath)
        {
            _resourceManager = resourceManager;
            _rootPath = rootPath;
        }

        /// <summary>
        /// Returns true when every step succeeds; any exception is logged and gives false, and
        /// values already published to the resource manager before the failure stay in place.
        /// </summary>
        public bool ValidateProduct()
        {
            try
            {
                string productName, marketing;
                ProductEnum product;
                MarketingEnum market;
                // ReadDongle 1, the default, takes identity from the dongle; any other value takes
                // it from the Product settings plus debug preset flags.
                var readDonle = _resourceManager.GetValue<int>("FactoryDebug", "ReadDongle", 1) == 1;
                bool debugPresets4NoGammaMonitor = false;
                bool debugPresets4OldPower = false;
                if (!readDonle)
                {
                    productName = _resourceManager.AppSettings("Product", "AlsarenProduct", "G60");
                    marketing = _resourceManager.AppSettings("Product", "Market", "China");
                    product = ProductMeta.GetProductId(productName);
                    market = ProductMeta.GetMarketingId(marketing);

                    debugPresets4NoGammaMonitor = _resourceManager.GetValue<bool>("FactoryDebug", "DebugPresetsForNoGammaMonitor", false);
                    debugPresets4OldPower = _resourceManager.GetValue<bool>("FactoryDebug", "DebugPresetsForOldPowerVersion", false);
                }
                else
                {
                    // Load and then ReOrderProductInDongleIf must both succeed; either failing
                    // throws, which the catch below turns into false.
                    bool flag = _productMeta.Load();
                    if (flag)
                    {
                        flag = _productMeta.ReOrderProductInDongleIf();
                    }
                    if (!flag)
                    {
                        throw new NotSupportedException("Dongle Invalid");
                    }
                    product = _productMeta.Product;
                    market = _productMeta.Marketing;
                    productName = ProductMeta.GetProductDesc(_productMeta.Product);
                    marketing = ProductMeta.GetMarketingDesc(_productMeta.Marketing);
                }

                // Publishes both the description and the numeric id, formatted as a byte in
                // invariant culture, so later lookups see the same identity whichever source
                // supplied it.
                _resourceManager.UpdateDefaultValue("Product", "AlsarenProduct", productName);
                _resourceManager.UpdateDefaultValue("Product", "AlsarenProductId", ((byte)product).ToString(CultureInfo.InvariantCulture));

                _resourceManager.UpdateDefaultValue("Product", "Market", marketing);
                _resourceManager.UpdateDefaultValue("Product", "MarketId", ((byte)market).ToString(CultureInfo.InvariantCulture));

                string productFolder = Path.Combine(_rootPath, ProductsResourceFolder);
                // Loads the resource tree for this market and product; the
                // Product-GeneralSpecification values read below are looked up after this load.
                _resourceManager.RecurrenceLoadProducts(productFolder, marketing, productName);

                int channel;
                // The channel count comes from the start of ResourceFolderSurfix; an unrecognised
                // or empty suffix aborts validation.
                if (!ParseProductChannelCount(_resourceManager.GetValue<string>("Product-GeneralSpecification", "ResourceFolderSurfix", string.Empty), out channel))
                {
                    throw new NotSupportedException(string.Format("Product {0} not support!", productName));
                }
                ProductChannelCount = channel;
                Logger.ForceWriteLine("Product {0} channel No:{1}", productName, ProductChannelCount);
                // Hardware-revision overrides run before the factory folder choice, which reads
                // Product-GeneralSpecification values they may replace.
                UpdateProductGeneralSpecification();
                UpdateMonitorDevicesSepcification();

                // Runs first so the HardwareVersion section it adds can supply PowerVersion;
                // without the file the default of 1 applies.
                LoadHardwareVersion();

                var powerVersion = Infrastructure.ResourceManager.GetValue<int>("HardwareVersion", PowerVersion, (int)1);

                // Starting folder name. Example: suffix "64x" gives "factoryDef-64x". Each
                // adjustment below is kept only if the resulting folder exists under RootPath\..
                string factoryPrefix = "factoryDef-" + _resourceManager.GetValue<string>("Product-GeneralSpecification", "ResourceFolderSurfix", string.Empty);
                string factoryPrefix4NoGamma = _resourceManager.GetValue<string>("Product-GeneralSpecification", "FactoryPrefixForNoGamma", string.Empty);
                if ((readDonle || debugPresets4NoGammaMonitor) && !string.IsNullOrEmpty(factoryPrefix4NoGamma))
                {
                    //Is support Gamma Table config
                    if (!MccsUtility.SupportGammaCapability(MonitorConfiguration.PrimaryMonitor))
                    {
                        // The no-gamma folder wraps the current prefix. Example:
                        // FactoryPrefixForNoGamma "A" turns "factoryDef-64x" into
                        // "A\factoryDef-64x".
                        var temp = Path.Combine(factoryPrefix4NoGamma, factoryPrefix);
                        var temp1 = Path.Combine(ServiceManager.RootPath, string.Format(@"..\{0}", temp));
                        if (Directory.Exists(temp1))
                        {
                            factoryPrefix = temp;
                        }
                    }
                }

                string factoryPrefix4OldPower = _resourceManager.GetValue<string>("Product-GeneralSpecification",  "FactoryPrefixForOldPower", string.Empty);
                // Applies only when PowerVersion is below 1. It wraps whatever prefix is current,
                // so after both steps the example becomes "B\A\factoryDef-64x" for
                // FactoryPrefixForOldPower "B".
                if ((readDonle || debugPresets4OldPower) && !string.IsNullOrEmpty(factoryPrefix4OldPower) && powerVersion < 1)
                {
                    var temp = Path.Combine(factoryPrefix4OldPower, factoryPrefix);
                    var temp1 = Path.Combine(ServiceManager.RootPath, string.Format(@"..\{0}", temp));
                    if (Directory.Exists(temp1))
                    {
                        factoryPrefix = temp;
                    }
                }


                string factoryPrefix4Market = _resourceManager.GetValue<string>("Product-GeneralSpecification", "ProductFolderSurfix", string.Empty);
                if (!string.IsNullOrEmpty(factoryPrefix4Market))
                {
                    // The market suffix is appended with no separator. Example: "factoryDef-64x"
                    // plus "S" gives "factoryDef-64xS".
                    var temp = factoryPrefix + factoryPrefix4Market;
                    var temp1 = Path.Combine(ServiceManager.RootPath, string.Format(@"..\{0}", temp));
                    if (Directory.Exists(temp1))
                    {
                        factoryPrefix = temp;
                    }
                }

                Logger.ForceWriteLine("FactoryDefaultPath: {0}", factoryPrefix);
                // Stored with a leading "..\" so FactoryDefaultPath can resolve it against the
                // root path.
                _resourceManager.UpdateDefaultValue("PathManager", "FactoryDefault", string.Format(@"..\{0}", factoryPrefix));

                // A product-default subfolder is kept only if it exists inside the chosen factory
                // folder; otherwise an empty value is published, which clears any earlier one.
                string value = ParseProductDefaultParametersPath(productName);
                if (!string.IsNullOrEmpty(value))
                {
                    var path1 = Path.Combine(ServiceManager.RootPath, string.Format(@"..\{0}", factoryPrefix), value);
                    if (!Directory.Exists(path1))
                    {
                        value = string.Empty;
                    }
                }
                _resourceManager.UpdateDefaultValue("PathManager", "ProductDefault", value);
                if (!string.IsNullOrEmpty(value))
                {
                    Logger.ForceWriteLine("Product:{0} used product default priority,defined path is:{1}.", productName, value);
                }
                LoadAcqConfig();

                // Order matters below: _inDebugLicence must be set before the list builders log,
                // and the enable list reaches _productMeta before classification. _featureMap must
                // exist before any name lookup, and the lists must be built before
                // RemovedNotSupportedFeature edits them.
                _productMeta.TryLoadTrialFeatures();
                UpdateProbeLicense();
                _inDebugLicence = InDebugLicence();
                _optionalFeaturesInSetting = OptionalFeaturesInSetting();
                _enableFeaturesInSettings = EnableFeaturesInSetting();
                _productMeta.SetEnalbeFeaturesInSettings(_enableFeaturesInSettings);
                _featureMap = FeatureMapInMeta();
                BuildInstalledAndAvailableFeatures();
                ValidateOptionalFeatures();
                // SupportCWD defaults to true; only an explicit false strips CWD after the lists
                // are built.
                if (!_resourceManager.GetValue<bool>("Product-GeneralSpecification", "SupportCWD", true))
                {
                    RemovedNotSupportedFeature(FeatureEnum.CWD);
                }
                return true;
            } catch (Exception ex)
            {
                Logger.WriteLineError("Failed to validate product .\t Ex:{0}", ex);
                return false;
            }
        }


        private void UpdateMonitorDevicesSepcification()
        {
            MonitorConfiguration.Initialize();
        }


        /// <summary>
        /// The revision comes from FactoryDebug HardwareRevision, default 0, and is replaced by the
        /// dongle's revision when ReadDongle is "1". Every entry of section Product_HardwareRev_N,
        /// for example Product_HardwareRev_2, then overrides the matching
        /// Product-GeneralSpecification default.
        /// </summary>
        private void UpdateProductGeneralSpecification()
        {
            byte hardwareRev = _resourceManager.GetValue<byte>("FactoryDebug", "HardwareRevision", (byte)0);
            //In Product mode, inform factory choose hardware rev;In Developer mode triger dongle in jump to this place
            if (_resourceManager.AppSettings("FactoryDebug", "ReadDongle", "1") == "1")
            {
                hardwareRev = _productMeta.HardwareRevision;
            }
            string sectionName = string.Format("Product_HardwareRev_{0}", hardwareRev);
            var list = _resourceManager.AppSetting(sectionName);
            if (list.Count>0)
            {
                Logger.ForceWriteLine("Update [Product-GeneralSpecification] according to HardwareRev:{0}", hardwareRev);
                foreach (var kvp in list)
                {
                    _resourceManager.UpdateDefaultValue("Product-GeneralSpecification", kvp.Key, kvp.Value);
                    Logger.ForceWriteLine("\t {0} = {1}", kvp.Key, kvp.Value);
                }
            }

        }

        /// <summary>
        /// Loads probe features and publishes a default value for each probe title in
        /// Product-ProbeSpecification.
        /// </summary>
        private void UpdateProbeLicense()
        {
            _productMeta.TryLoadProbeFeatures();
            var sectionName = "Product-ProbeSpecification";
            foreach (var feature in _productMeta.ProbeFeatures)
            {
                _resourceManager.UpdateDefaultValue(sectionName, feature.ttTitle, "5");// xCRT has 5 width, online  width = 4.set default width greater 4
            }
        }


        /// <summary>
        /// Reads the global configuration file and adds its sections to the resource manager; the
        /// file must exist.
        /// </summary>
        private void LoadAcqConfig()
        {
            string fullPath = Path.Combine(_rootPath, GlobalConfigurationFile);
            List<ParamDefaultValueSection> parameters = null;
            using (var fileStream = new FileStream(fullPath, FileMode.Open))
            {
                var loader = new ParameterMetaLoader();
                parameters = loader.LoadDefaultValues(fileStream);
            }
            if (parameters != null)
            {
                _resourceManager.AddSections(parameters, false);
            }
        }

        public int DongleHardWareRevision
        {
            get { return _productMeta.HardwareRevision; }
        }

        public const string KzFirmwareVersion = @"KzFirmwareVersion";
        public const string PowerVersion = @"PowerVersion";

        /// <summary>
        /// Writes both versions as one HardwareVersion section in INI form. The path comes from
        /// PathManager HarwareVersionFile; if that path's drive root does not exist, the file on
        /// drive c: is used. FileMode.Create replaces any existing file, and any failure is
        /// rethrown as NotSupportedException carrying only the message.
        /// </summary>
        public void UpdateHardwareVersion(int kzFirmWareVersion, int powerVersion)
        {
            string filePath = ResourceManager.GetValue<string>("PathManager", "HarwareVersionFile", @"d:\hardwareversion.ini");
            if (!Directory.Exists(Directory.GetDirectoryRoot(filePath)))
            {
                filePath = @"c:\hardwareversion.ini";
            }
            try
            {
                var sections = new List<ParamDefaultValueSection>();
                var tempSection = new ParamDefaultValueSection("HardwareVersion");
                sections.Add(tempSection);

                tempSection.AddParam(KzFirmwareVersion, kzFirmWareVersion.ToString());
                tempSection.AddParam(PowerVersion, powerVersion.ToString());

                Logger.ForceWriteLine("Hardware version writting to file. FPGA:{0}, Power:{1}, file:{2}", kzFirmWareVersion, powerVersion, filePath);
                using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 65536, FileOptions.WriteThrough))
                {
                    WriteToStream(sections, fileStream);
                }
            }
            catch (Exception ex)
            {
                throw new NotSupportedException(string.Format("Failed to Update HardwareVersion.\t Ex:{0}", ex.Message));
            }
        }

        /// <summary>
        /// Uses the same path resolution as UpdateHardwareVersion; a missing file is not an error
        /// and leaves settings unchanged, while a read failure is rethrown as
        /// NotSupportedException.
        /// </summary>
        public void LoadHardwareVersion()
        {
            string filePath = ResourceManager.GetValue<string>("PathManager", "HarwareVersionFile", @"d:\hardwareversion.ini");
            if (!Directory.Exists(Directory.GetDirectoryRoot(filePath)))
            {
                filePath = @"c:\hardwareversion.ini";
            }
            if (!File.Exists(filePath))
            {
                return;
            }
            try
            {
                List<ParamDefaultValueSection> sections = null;
                using (var fileStream = new FileStream(filePath, FileMode.Open))
                {
                    var loader = new ParameterMetaLoader();
                    sections = loader.LoadDefaultValues(fileStream);
                }
                _resourceManager.AddSections(sections, true);
            }
            catch (Exception ex)
            {
                throw new NotSupportedException(string.Format("Failed to load Hardware version.\t Ex:{0}", ex.Message));
            }
        }
        bool InDebugLicence()
        {
            var ret =  _resourceManager.GetValue<bool>("Product-Features", "InDebugLicence", false);
            return ret;
        }

        /// <summary>
        /// Keys are feature descriptions; ToDictionary throws if two features share a description,
        /// which fails ValidateProduct.
        /// </summary>
        private Dictionary<string, FeatureEnum> FeatureMapInMeta()
        {
            var features = ProductMeta.AvailableFeatures;
            var featureMap = features.ToDictionary(ProductMeta.GetFeatureDesc, x => x);

            Logger.WriteLineInfoIf(_inDebugLicence, "FeatureMapInMeta: ");
            featureMap.ToArray().ToList().ForEach(x => Logger.WriteLineInfoIf(_inDebugLicence, "Name: {0}, FeatureEnum: {1}", x.Key, x.Value));
            return featureMap;
        }

        /// <summary>
        /// Rebuilds both lists from settings. When ReadDongle is not "1", every mapped optional
        /// feature is installed as Developer. Otherwise demo mode installs them as Demo, a licensed
        /// feature is Activated, and the rest are Available. Trial features are then reclassified,
        /// and both lists are sorted.
        /// </summary>
        private void BuildInstalledAndAvailableFeatures()
        {
            var isDevMode = _resourceManager.AppSettings("FactoryDebug", "ReadDongle", "1") == "1";

            InstalledFeatures = new List<OptionalFeature>();
            AvailableFeatures = new List<OptionalFeature>();

            foreach (var name in _optionalFeaturesInSetting)
            {
                FeatureEnum featureEnum;
                // Setting names with no matching feature description are skipped silently.
                if (_featureMap.TryGetValue(name, out featureEnum))
                {
                    var featureName = ProductMeta.GetFeatureDesc(featureEnum);    //Used Desc replace name from setting

                    if (!isDevMode)
                    {
                        Logger.WriteLineInfoIf(_inDebugLicence, "Developer, feature enum: {0}, name: {1}", featureEnum, featureName);
                        InstalledFeatures.Add(new OptionalFeature() { Name = featureName, Type = OptionalFeatureType.Developer});
                    }
                    else if (_productMeta.DemoMode)
                    {
                        Logger.WriteLineInfoIf(_inDebugLicence, "Demo, feature enum: {0}, name: {1}", featureEnum, featureName);
                        InstalledFeatures.Add(new OptionalFeature() { Name = featureName, Type = OptionalFeatureType.Demo });
                    }
                    else if (_productMeta[featureEnum])
                    {
                        Logger.WriteLineInfoIf(_inDebugLicence, "Activated, feature enum: {0}, name: {1}", featureEnum, featureName);
                        InstalledFeatures.Add(new OptionalFeature() { Name = featureName, Type = OptionalFeatureType.Activated });
                    }
                    else
                    {
                        Logger.WriteLineInfoIf(_inDebugLicence, "Available, feature enum: {0}, name: {1}", featureEnum, featureName);
                        AvailableFeatures.Add(new OptionalFeature() { Name = featureName, Type = OptionalFeatureType.Available });
                    }
                }
            }

            // Features marked NotSupport (setting value "0") still appear as installed when the
            // dongle licenses them.
            if (isDevMode)
            {
                var notSupportList = FeaturesInSetting(FeatureType.NotSupport);
                foreach (var name in notSupportList)
                {
                    FeatureEnum featureEnum;
                    if (_featureMap.TryGetValue(name, out featureEnum))
                    {
                        var featureName = ProductMeta.GetFeatureDesc(featureEnum);    //Used Desc replace name from setting
                        if (_productMeta[featureEnum])
                        {
                            Logger.WriteLineInfoIf(_inDebugLicence, "Activated, feature enum: {0}, name: {1}", featureEnum, featureName);
                            InstalledFeatures.Add(new OptionalFeature() { Name = featureName, Type = OptionalFeatureType.Activated });
                        }
                    }
                }
            }
           

            // _productMeta receives the installed names before the trial pass adds trial entries.
            _productMeta.SetInstalledFeaturesList(InstalledFeatures.Select(x => x.Name).ToList());
            var list = _productMeta.TrialFeatures;

            // The trial pass runs only with the dongle in use, outside demo mode, and when trial
            // features exist.
            if (isDevMode && !_productMeta.DemoMode && _productMeta.HasTrialFeatures)
            {
                foreach (var tempFeature in list)
                {
                    FeatureEnum featureEnum;
                    if (_featureMap.TryGetValue(tempFeature.Name, out featureEnum))
                    {
                        var featureName = ProductMeta.GetFeatureDesc(featureEnum);    //Used Desc replace name from setting

                        // Features the settings mark as enabled are never reclassified as trials.
                        if (_enableFeaturesInSettings.Contains(featureName))
                        {
                            continue;
                        }
                        // A trial feature is taken out of Available first and then re-added under
                        // a trial type, unless it is already installed.
                        var find = AvailableFeatures.Find(x => x.Name.Equals(featureName));
                        if (find != null)
                        {
                            Logger.WriteLineInfoIf(_inDebugLicence, "Trial feature enum: {0}, name: {1} remove from available list", featureEnum, featureName);
                            AvailableFeatures.Remove(find);
                        }

                        var find1 = InstalledFeatures.Find(x => x.Name.Equals(featureName));
                        if (find1 != null)
                        {
                            Logger.WriteLineInfoIf(_inDebugLicence, "feature enum: {0}, name: {1} has been in installed list", featureEnum, featureName);
                            continue;
                        }

                        // Precedence: unlimited trials are installed, expired ones become
                        // available, not-yet-started ones become available, and all others are
                        // installed as InTrial.
                        if (tempFeature.UnlimitedValidPeriod)
                        {
                            Logger.WriteLineInfoIf(_inDebugLicence, "UnlimitedTrial, feature enum: {0}, name: {1}", featureEnum, featureName);
                            InstalledFeatures.Add(new TrialFeature() { Name = featureName, Type = OptionalFeatureType.UnlimitedTrial, StartDate = tempFeature.StartDate, ValidPeriod = tempFeature.ValidPeriod });
                        }
                        else if (_productMeta.TrialFeatureExpired(featureEnum))
                        {
                            Logger.WriteLineInfoIf(_inDebugLicence, "ExpiredTrial, feature enum: {0}, name: {1}", featureEnum, featureName);
                            AvailableFeatures.Add(new TrialFeature() { Name = featureName, Type = OptionalFeatureType.ExpiredTrial, StartDate = tempFeature.StartDate, ValidPeriod = tempFeature.ValidPeriod });
                        }
                        else if (_productMeta.TrialFeatureNotStart(featureEnum))
                        {
                            Logger.WriteLineInfoIf(_inDebugLicence, "NotStartTrial, feature enum: {0}, name: {1}", featureEnum, featureName);
                            AvailableFeatures.Add(new TrialFeature() { Name = featureName, Type = OptionalFeatureType.NotStartTrial, StartDate = tempFeature.StartDate, ValidPeriod = tempFeature.ValidPeriod });
                        }
                        else
                        {
                            Logger.WriteLineInfoIf(_inDebugLicence, "InTrial, feature enum: {0}, name: {1}", featureEnum, featureName);
                            InstalledFeatures.Add(new TrialFeature() { Name = featureName, Type = OptionalFeatureType.InTrial, StartDate = tempFeature.StartDate, ValidPeriod = tempFeature.ValidPeriod });
                        }
                    }
                }
            }

            InstalledFeatures = OptionalFeaturesInRegularSort(InstalledFeatures);
            AvailableFeatures = OptionalFeaturesInRegularSort(AvailableFeatures);
        }

        List<OptionalFeature> OptionalFeaturesInRegularSort(List<OptionalFeature> src)
        {
            // Join reorders the list into ProductMeta.AvailableFeatures order. Every Name must be
            // a key in _featureMap, which holds because names come from GetFeatureDesc.
            List<OptionalFeature> list = ProductMeta.AvailableFeatures.Join(src, featureEnum => featureEnum, feature => _featureMap[feature.Name], (featureEnum, feature) => feature).ToList();
            return list;
        }

        /// <summary>
        /// Enables features and sets their Product-OptionalFeatures value to "1". An optional
        /// feature counts as enabled unless the dongle is in use, demo mode is off and it is
        /// unlicensed, in which case it needs a valid trial. With the dongle, NotSupport features
        /// are enabled if licensed or in a valid trial.
        /// </summary>
        private void ValidateOptionalFeatures()
        {
            var isDevMode = _resourceManager.AppSettings("FactoryDebug", "ReadDongle", "1") == "1";
            var sectionName = "Product-OptionalFeatures";
            foreach (var name in _optionalFeaturesInSetting)
            {
                FeatureEnum featureEnum;
                if (_featureMap.TryGetValue(name, out featureEnum))
                {
                    var isActivated = (isDevMode && !_productMeta.DemoMode && !_productMeta[featureEnum]) ? _productMeta.ValidTrialFeature(featureEnum) : true;
                    if (isActivated)
                    {
                        // Dictionary.Add throws on a repeated feature, which would fail
                        // ValidateProduct.
                        _enabledFeaturesDict.Add(featureEnum, name);
                        _resourceManager.UpdateDefaultValue(sectionName, name, "1");
                    }
                }
            }

            if (isDevMode)
            {
                var notSupportList = FeaturesInSetting(FeatureType.NotSupport);
                foreach (var name in notSupportList)
                {
                    FeatureEnum featureEnum;
                    if (_featureMap.TryGetValue(name, out featureEnum))
                    {
                        var isActivated = _productMeta[featureEnum] || _productMeta.ValidTrialFeature(featureEnum);
                        if (isActivated)
                        {
                            Logger.WriteLineInfo("Enabled feature: {0}", name);
                            _enabledFeaturesDict.Add(featureEnum, name);
                            _resourceManager.UpdateDefaultValue(sectionName, name, "1");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when the feature's setting is nonzero. It resets the setting to "0" and
        /// removes the feature from the enabled dictionary, the optional-name list and both feature
        /// lists. Errors are only logged.
        /// </summary>
        private void RemovedNotSupportedFeature(FeatureEnum feature)
        {
            try
            {
                var sectionName = "Product-OptionalFeatures";
                var featureName = ProductMeta.GetFeatureDesc(feature);
                var isActivated = _resourceManager.GetValue<int>(sectionName, featureName, 0);
                if (isActivated != 0)
                {
                    _resourceManager.UpdateDefaultValue(sectionName, featureName, "0");
                    _enabledFeaturesDict.Remove(feature);
                    _optionalFeaturesInSetting.Remove(featureName);
                    int index = InstalledFeatures.FindIndex(x => x.Name ==  featureName);
                    if (index >= 0)
                    {
                        InstalledFeatures.RemoveAt(index);
                    }
                    index = AvailableFeatures.FindIndex(x => x.Name == featureName);
                    if (index >= 0)
                    {
                        AvailableFeatures.RemoveAt(index);
                    }
                    Logger.ForceWriteLine("{0} not supported!", featureName);
                }
            }
            catch (Exception)
            {
                Logger.WriteLineError("Failed remove not support feature:{0}", feature);
            }
        }

        /// <summary>
        /// Writes "[Name]", then "  key = value" lines, then a spacer line per section. Disposing
        /// the StreamWriter also closes the stream passed in.
        /// </summary>
        private void WriteToStream(List<ParamDefaultValueSection> sections, Stream stream)
        {
            using (StreamWriter sw = new StreamWriter(stream))
            {
                foreach (var section in sections)
                {
                    sw.WriteLine("[{0}]", section.Name);

                    foreach (var item in section.Parameters)
                    {
                        sw.WriteLine("  {0} = {1}", item.Key, item.Value);
                    }
                    sw.WriteLine("  ");
                }
            }
        }

        /// <summary>
        /// First prefix match wins, tested in the order 48, 64, 128, 192. Example: "128x" gives 128
        /// and true; "32" or an empty suffix gives false with channel 0.
        /// </summary>
        private bool ParseProductChannelCount(string resourceFolderSurfix, out int channel)
        {
            channel = 0;
            if (!string.IsNullOrEmpty(resourceFolderSurfix))
            {
                KeyValuePair<string, int>[] mapping = { 
                                                      new KeyValuePair<string, int>("48", 48), 
                                                      new KeyValuePair<string, int>("64", 64), 
                                                      new KeyValuePair<string, int>("128",128),
                                                      new KeyValuePair<string,int>("192",192)
                                                  };
                for (var i = 0; i < mapping.Length; i++)
                {
                    if (resourceFolderSurfix.StartsWith(mapping[i].Key, StringComparison.InvariantCulture))
                    {
                        channel = mapping[i].Value;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the key of the first ProductDefault entry whose value contains the product name
        /// as a substring, so a name also matches longer values that include it; empty when none
        /// match.
        /// </summary>
        private string ParseProductDefaultParametersPath(string productName)
        {
            var items = _resourceManager.AppSetting("ProductDefault");
            foreach (var entry in items)
            {
                if (entry.Value.Contains(productName))
                {
                    return entry.Key;
                }
            }
            return string.Empty;
        }

        List<string> EnableFeaturesInSetting()
        {
            List<string> list = FeaturesInSetting(FeatureType.Enable);
            Logger.WriteLineInfoIf(_inDebugLicence, "EnableFeaturesInSetting:");
            list.ForEach(x => Logger.WriteLineInfoIf(_inDebugLicence, "Name: {0}", x));
            return list;
        }

        List<string> OptionalFeaturesInSetting()
        {
            List<string> list = FeaturesInSetting(FeatureType.Optional);
            Logger.WriteLineInfoIf(_inDebugLicence, "OptionalFeaturesInSetting:");
            list.ForEach(x => Logger.WriteLineInfoIf(_inDebugLicence, "Name: {0}", x));
            return list;
        }

        /// <summary>
        /// Returns the keys of Product-OptionalFeatures whose value exactly equals the type's
        /// number as text: "0" NotSupport, "1" Enable, "2" Optional.
        /// </summary>
        List<string> FeaturesInSetting(FeatureType type)
        {
            List<string> list = new List<string>();
            var sectionName = "Product-OptionalFeatures";
            var result = _resourceManager.AppSetting(sectionName).Where(x => x.Value.Equals(((int)type).ToString())).ToList();
            foreach (var temp in result)
            {
                list.Add(temp.Key);
            }
            return list;
        }

        enum FeatureType
        {
            NotSupport = 0,
            Enable = 1,
            Optional = 2,
        }

        /// <summary>
        /// Only acts when a touch device exists. Touch is allowed by MultiTouchSupport 1, or by
        /// Smart Touch Zoom 1 when ShowZoomPanel is true. If no system settings service is
        /// registered, Smart Touch Zoom alone decides. The return value is whatever
        /// SwitchMultiTouch reports.
        /// </summary>
        public bool SynchMultiTouchEnable()
        {
            bool needRestart = false;
            if (MonitorConfiguration.HasTouchDevice)
            {
                bool allowTouchFigner =  1 == ResourceManager.GetValue<int>("Product-OptionalFeatures", "MultiTouchSupport", 0);
                if (!allowTouchFigner)
                {
                    allowTouchFigner = 1 == ResourceManager.GetValue<int>("Product-OptionalFeatures", "Smart Touch Zoom", 0);
                    if (allowTouchFigner)
                    {
                        var sys = ServiceManager.Instance.GetService<Infrastructure.Interfaces.ISystemSettingValues>();
                        if (sys != null)
                        {
                            var value = sys.GetParameter("ShowZoomPanel") as Models.Base.Parameters.BoolParameter;
                            allowTouchFigner = value != null && value.Value;
                        }
                    }
                }
                Logger.ForceWriteLine("SynchMultiTouchEnable: allowTouchFingerOperations {0}", allowTouchFigner);
                needRestart = MultiTouchSwitch.SwitchMultiTouch(allowTouchFigner);
                Logger.ForceWriteLine("SynchMultiTouchEnable: allowTouchFingerOperations {0}, need restart:{1}", allowTouchFigner, needRestart);
            }
            return needRestart;
        }

        /// <summary>
        /// Without the dongle this returns true with no checks. With it, the dongle must revalidate
        /// and no enabled feature may have a past-due trial; expired names are returned through the
        /// out list. Any error while loading trial data gives false.
        /// </summary>
        public bool HormReValidateProduct(out List<string> expiredTralFeatures)
        {
            Alsaren.Infrastructure.Logger.ForceWriteLine("Horm ReValidateProduct Start");
            expiredTralFeatures = new List<string>();
            var readDonle = _resourceManager.GetValue<int>("FactoryDebug", "ReadDongle", 1) == 1;
            bool flag = true;
            if (readDonle)
            {
                flag = _productMeta.ReValidateDongle();

                //Check Trail feature if expired
                if (flag)
                {
                    try
                    {
                        TrialLicence trialLicence;
                        var trialFeatures = TrialLicenceManager.LoadTrialLicence(out trialLicence);

                        foreach (var tf in trialFeatures)
                        {
                            Alsaren.Infrastructure.Logger.ForceWriteLine("TrialFeature expired{0}", tf);
                            string featureName;
                            // Only trial features that are both past their expiry and currently
                            // enabled are reported.
                            if (System.DateTime.Now > tf.ExpiredDate
                                && _enabledFeaturesDict.TryGetValue(tf.Id, out featureName))
                            {
                                expiredTralFeatures.Add(featureName);
                            }
                        }

                        flag = expiredTralFeatures.Count == 0;
                    }
                    catch(Exception ex)
                    {
                        flag = false;
                        Alsaren.Infrastructure.Logger.WriteLineError("Failed compare trial feature expired status!ex:{0}", ex);
                    }
                }

            }
            Alsaren.Infrastructure.Logger.ForceWriteLine("Horm ReValidateProduct End!Dongle is validate=:{0}", flag);
            return flag;
        }

        /// <summary>
        /// Delegates to ProductMeta.StartTrialMode; MachineTrialExpired reads the started state
        /// this sets.
        /// </summary>
        public void StartMachineTrialMode()
        {
            _productMeta.StartTrialMode();
        }
    }
}
