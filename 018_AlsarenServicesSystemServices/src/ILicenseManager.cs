/*
 * Licensing contract covering several areas. It validates the product, and applies or verifies
 * licence strings with an optional ProductMeta.LicenseEncodingCommand filter. It exposes installed
 * and available OptionalFeature lists, demo, dongle and channel data, and machine trial state
 * through TrialLicence and MachineTrialExpired.
 */
using System;
using System.Collections.Generic;
using Alsaren.Services.SystemServices.Licensing;

namespace Alsaren.Services.SystemServices
{
    public interface ILicenseManager
    {
        bool ValidateProduct();

        string EnabledFeatures { get; }

        /// <summary>
        /// requestRestartMachine defaults to true. The result is an ApplyLicenseResultEnum, where
        /// Success and Ok share the value 0 and so cannot be told apart.
        /// </summary>
        ApplyLicenseResultEnum ApplyLicence(string licenseStr, bool requestRestartMachine = true, ProductMeta.LicenseEncodingCommand? allowonlyCommand = null);

        List<OptionalFeature> InstalledFeatures { get; }

        List<OptionalFeature> AvailableFeatures { get; }

        TrialLicence GetMachineTrialLicense(out bool machineTrialMode);

        bool MachineTrialExpired { get; }

        bool VerifyLicense(string license, out string features, ProductMeta.LicenseEncodingCommand? allowonlyCommand = null);

        bool DemoMode { get; }
        int DemoLeftDays { get; }
        DateTime LicenseDate { get; }
        string DongleId { get; }
        int ProductChannelCount { get; }
        int DongleHardWareRevision { get; }
        bool HormReValidateProduct(out List<string> expiredTralFeatures);
        void StartMachineTrialMode();
    }
}
