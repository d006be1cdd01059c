/*
 * Reads the user-defined preset folder name and the user probe and application folder name from
 * Preset settings once, in the static constructor, with built-in defaults. Both values then stay
 * fixed for the process.
 */
using Alsaren.Infrastructure;

namespace Alsaren.Models.Base.ProbeAndApplications
{
    public class ProbeApplicationHelper
    {
        static ProbeApplicationHelper()
        {
            UserPresetFolder = ResourceManager.GetValue("Preset", "PresetUserDefinedFolder", "ModeParametersV5");
            UserProbeAppFolderName = ResourceManager.GetValue<string>("Preset", "ProbeAppUserDefinedFolder", "Probe&Apps5");
        }

        public static string UserPresetFolder { get; }
        public static string UserProbeAppFolderName { get; }
    }
}
