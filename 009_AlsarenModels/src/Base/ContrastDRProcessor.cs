using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// Written from its caller (the general settings page): whether the contrast dynamic range
    /// enhancement may be switched for a probe type, which is so when the system settings hold that
    /// probe type's switch (DREnhance, DREnhanceLinear, DREnhanceSector).
    /// </summary>
    public static class ContrastDRProcessor
    {
        public static void CheckIsAllowDR(ProbePhysicalEnum probeType, out bool allowed)
        {
            var settings = ServiceManager.Instance.GetService<ISystemSettingValues>();
            allowed = settings != null && settings.GetParameter(SettingName(probeType)) != null;
        }

        private static string SettingName(ProbePhysicalEnum probeType)
        {
            switch (probeType)
            {
                case ProbePhysicalEnum.Linear:
                    return "DREnhanceLinear";
                case ProbePhysicalEnum.Sector:
                    return "DREnhanceSector";
                default:
                    return "DREnhance";
            }
        }
    }
}
