/*
 * Groups SingleScanModeEnum values into families for callers that branch on scan mode: flow modes
 * are CF, PDI, TVI and EI, and adding B gives tissue-or-flow; Doppler time-motion modes are PW, CW
 * and TD, and adding M gives time-motion.
 */
namespace Alsaren.Infrastructure.Enums
{
    public class SingleScanModes
    {
        public static bool IsFlow(SingleScanModeEnum scanMode)
        {
            return scanMode == SingleScanModeEnum.CF ||
                   scanMode == SingleScanModeEnum.PDI ||
                   scanMode == SingleScanModeEnum.TVI ||
                   scanMode == SingleScanModeEnum.EI;
        }

        /// <summary>
        /// Builds on IsFlow, so a mode added there also widens this check.
        /// </summary>
        public static bool IsTissueOrFlow(SingleScanModeEnum scanMode)
        {
            return IsFlow(scanMode) || scanMode == SingleScanModeEnum.B;
        }

        public static bool IsDopplerTimeMotion(SingleScanModeEnum scanMode)
        {
            return scanMode == SingleScanModeEnum.PW ||
                   scanMode == SingleScanModeEnum.CW ||
                   scanMode == SingleScanModeEnum.TD;
        }

        public static bool IsTimeMotion(SingleScanModeEnum scanMode)
        {
            return IsDopplerTimeMotion(scanMode) || scanMode == SingleScanModeEnum.M;
        }
    }
}
