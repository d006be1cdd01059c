/*
 * Provides the fixed boot-up scan modes and works out which mode name a live visual should start
 * in.
 */
using Alsaren.DataManager.Infrastructure;
using Alsaren.Models.Base.Parameters;
namespace Alsaren.Models.Base.Visuals
{
    public class SystemBootupScanModes
    {
        public static SystemBootupScanMode GetBootupScanMode(string modeName)
        {
            // Only a name equal to B's ModeName picks B; any other name, including null or empty,
            // falls back to Har.
            if (modeName == B.ModeName) { return B; } else return Har;
        }

        public static readonly SystemBootupScanMode B = new SystemBootupScanMode(N.B, "B");
        public static readonly SystemBootupScanMode Empty = new SystemBootupScanMode(string.Empty, string.Empty);

        public static readonly SystemBootupScanMode Har = new SystemBootupScanMode(
            "TNonL", "HAR");



        public static string ParseBootupScanModeName(ILiveVisual liveVisual)
        {
            if (liveVisual == null) return string.Empty;
            var bootupScanModeName = "B";
            // The visual's own mode wins when it differs from Empty. Otherwise a non-empty region
            // parameter is used, and "B" is the default.
            if (liveVisual.BootupScanMode != Empty)
            {
                bootupScanModeName = liveVisual.BootupScanMode.ModeName;
            }
            else
            {
                var p = liveVisual.Params.TryGetItem(RecordParams.Region_UgBootupScanMode) as StringParameter;
                if (p != null && !string.IsNullOrEmpty(p.Value))
                {
                    bootupScanModeName = p.Value;
                }
            }
            return bootupScanModeName;
        }



    }
}
