/*
 * Carries an application id, the id it originally came from, and an optional boot-up scan mode;
 * all three are set only by the constructor.
 */
using System;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Mode.Interfaces.ProbeAndApplications
{
    public class ParamsApplicationContext
    {
        public string ApplicationId { get; private set; }

        public string OriginalApplicationId { get; private set; }

        public SystemBootupScanMode BootupScanMode { get; private set; }

        public ParamsApplicationContext(string applicationId, string originalApplicationId,
            SystemBootupScanMode bootupScanMode = null)
        {
            ApplicationId = applicationId;
            OriginalApplicationId = originalApplicationId;
            // Null when the caller omits the scan mode.
            BootupScanMode = bootupScanMode;
        }
    }
}
