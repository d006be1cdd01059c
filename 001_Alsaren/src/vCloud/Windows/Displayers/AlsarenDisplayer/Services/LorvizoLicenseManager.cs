/*
 * Supplies the ILicenseManager members for the display with no license logic: each method shown
 * throws NotImplementedException when called. The properties have private setters that nothing in
 * the class assigns, so they keep their type defaults (null, false, 0 and DateTime.MinValue).
 */
using System;
using System.Collections.Generic;
using Alsaren.Services.SystemServices;
using Alsaren.Services.SystemServices.Licensing;
using static Alsaren.Services.SystemServices.Licensing.ProductMeta;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Services
{
    public class LorvizoLicenseManager : ILicenseManager
    {
        public bool ValidateProduct()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A call that passes only the license string binds to the one-parameter overload further
        /// down, because C# prefers a candidate that needs no omitted optional arguments.
        /// </summary>
        public ApplyLicenseResultEnum ApplyLicence(string licenseStr, bool requestRestartMachine = true, LicenseEncodingCommand? allowonlyCommand = null)
        {
            throw new NotImplementedException();
        }

        public TrialLicence GetMachineTrialLicense(out bool machineTrialMode)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The same overload rule applies here: a call with just the license and the out argument
        /// binds to the two-parameter overload.
        /// </summary>
        public bool VerifyLicense(string license, out string features, LicenseEncodingCommand? allowonlyCommand = null)
        {
            throw new NotImplementedException();
        }

        public bool HormReValidateProduct(out List<string> expiredTralFeatures)
        {
            throw new NotImplementedException();
        }

        public void StartMachineTrialMode()
        {
            throw new NotImplementedException();
        }

        public void ApplyLicence(string license)
        {
            throw new NotImplementedException();
        }

        public bool VerifyLicense(string license, out string features)
        {
            throw new NotImplementedException();
        }

        public string EnabledFeatures { get; private set; }

        public List<OptionalFeature> InstalledFeatures { get; private set; }

        public List<OptionalFeature> AvailableFeatures { get; private set; }

        public bool MachineTrialExpired { get; private set; }

        public bool DemoMode { get; private set; }

        public int DemoLeftDays { get; private set; }

        public DateTime LicenseDate { get; private set; }

        public string DongleId { get; private set; }

        public int ProductChannelCount { get; private set; }

        public bool SupportCustomTouchScroll { get; private set; }

        public int DongleHardWareRevision { get; private set; }
    }
}
