using System;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.Services.SystemServices.Licensing
{
    /// <summary>
    /// Stand-in for the dongle reader and licence verifier (the dongle is a device; its driver and
    /// key check are not rebuilt). No dongle is ever found: Load and ReValidateDongle fail, no
    /// licence verifies or is written, no feature and no trial is valid, and nothing here can be
    /// switched to pass. The names of products, markets and features are the enums' own names.
    /// </summary>
    public class ProductMeta
    {
        public enum LicenseEncodingCommand
        {
            Modules,
            MachineTrialMode,
        }

        private readonly List<TrialFeature> _trialFeatures = new List<TrialFeature>();
        private readonly List<ProbeLowInfo> _probeFeatures = new List<ProbeLowInfo>();

        public static IEnumerable<FeatureEnum> AvailableFeatures
        {
            get { return Enum.GetValues(typeof(FeatureEnum)).Cast<FeatureEnum>(); }
        }

        public static string GetFeatureDesc(FeatureEnum feature)
        {
            return feature.ToString();
        }

        public static bool TryGetFeature(string desc, out FeatureEnum feature)
        {
            return Enum.TryParse(desc, false, out feature) && Enum.IsDefined(typeof(FeatureEnum), feature);
        }

        public static ProductEnum GetProductId(string productName)
        {
            return (ProductEnum)Enum.Parse(typeof(ProductEnum), productName, false);
        }

        public static MarketingEnum GetMarketingId(string marketing)
        {
            return (MarketingEnum)Enum.Parse(typeof(MarketingEnum), marketing, false);
        }

        public static string GetProductDesc(ProductEnum product)
        {
            return product.ToString();
        }

        public static string GetMarketingDesc(MarketingEnum marketing)
        {
            return marketing.ToString();
        }

        public ProductEnum Product
        {
            get { return ProductEnum.Undefined; }
        }

        public MarketingEnum Marketing
        {
            get { return MarketingEnum.China; }
        }

        public bool DemoMode
        {
            get { return false; }
        }

        public DateTime Date
        {
            get { return DateTime.MinValue; }
        }

        public string DongleId
        {
            get { return string.Empty; }
        }

        public byte HardwareRevision
        {
            get { return 0; }
        }

        public bool MachineTrialMode
        {
            get { return false; }
        }

        public TrialLicence MachineTrialLicense
        {
            get { return null; }
        }

        public List<TrialFeature> TrialFeatures
        {
            get { return _trialFeatures; }
        }

        public bool HasTrialFeatures
        {
            get { return _trialFeatures.Count > 0; }
        }

        internal IEnumerable<ProbeLowInfo> ProbeFeatures
        {
            get { return _probeFeatures; }
        }

        /// <summary>
        /// Licences a feature only on a dongle that holds it: never here.
        /// </summary>
        public bool this[FeatureEnum feature]
        {
            get { return false; }
        }

        public bool Load()
        {
            return false;
        }

        public bool ReOrderProductInDongleIf()
        {
            return false;
        }

        public bool ReValidateDongle()
        {
            return false;
        }

        public bool VerifyLicense(string license, out string features, LicenseEncodingCommand? allowonlyCommand)
        {
            features = string.Empty;
            return false;
        }

        public void WriteWithLicense(string license)
        {
            throw new InvalidOperationException("No dongle to write the licence to.");
        }

        /// <summary>
        /// Trials are cross-checked against the dongle; without one, none is taken.
        /// </summary>
        public void TryLoadTrialFeatures()
        {
            _trialFeatures.Clear();
        }

        /// <summary>
        /// Probe licences are bound to the dongle's id; without one, none is taken.
        /// </summary>
        public void TryLoadProbeFeatures()
        {
            _probeFeatures.Clear();
        }

        public void SetEnalbeFeaturesInSettings(List<string> enableFeatures)
        {
        }

        public void SetInstalledFeaturesList(List<string> installedFeatures)
        {
        }

        public bool ValidTrialFeature(FeatureEnum feature)
        {
            return false;
        }

        public bool TrialFeatureExpired(FeatureEnum feature)
        {
            return true;
        }

        public bool TrialFeatureNotStart(FeatureEnum feature)
        {
            return false;
        }

        public void StartTrialMode()
        {
            throw new InvalidOperationException("No dongle to start the machine trial on.");
        }
    }
}
