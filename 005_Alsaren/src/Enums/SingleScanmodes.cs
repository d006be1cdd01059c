/*
 * Sorts SingleScanModeEnum values into groups with switch tests. The wider checks call the
 * narrower ones, so adding a case to IsFlow or IsDopplerTimeMotion also changes what
 * IsTissueOrFlow or IsTimeMotion return.
 */
namespace Alsaren.Enums
{
    public class SingleScanModes
    {
        public static bool IsFlow(SingleScanModeEnum scanMode)
        {
            switch (scanMode)
            {
                case SingleScanModeEnum.CF:
                case SingleScanModeEnum.PDI:
                case SingleScanModeEnum.TVI:
                case SingleScanModeEnum.EI:
                    return true;
                // Every mode not listed above returns false, including B, which only
                // IsTissueOrFlow adds.
                default:
                    return false;
            }
        }

        public static bool IsTissueOrFlow(SingleScanModeEnum scanMode)
        {
            return IsFlow(scanMode) || scanMode == SingleScanModeEnum.B;
        }

        public static bool IsDopplerTimeMotion(SingleScanModeEnum scanMode)
        {
            switch (scanMode)
            {
                case SingleScanModeEnum.PW:
                case SingleScanModeEnum.CW:
                case SingleScanModeEnum.TD:
                    return true;
                // M is not listed here, so it counts as time motion only through IsTimeMotion.
                default:
                    return false;
            }
        }

        public static bool IsTimeMotion(SingleScanModeEnum scanMode)
        {
            return IsDopplerTimeMotion(scanMode) || scanMode == SingleScanModeEnum.M;
        }
    }
}
