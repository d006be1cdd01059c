/*
 * Maps a mode name to a ModeTypeEnum value; only four exact, case-sensitive names are recognised.
 */
using Alsaren.Models.Base.Modes;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Modes
{
    public class LorvizoModeTypes
    {
        public static ModeTypeEnum GetModeTypeEnum(string modeType)
        {
            switch (modeType)
            {
                case "Tissue":
                    return ModeTypeEnum.Tissue;
                case "Flow":
                    return ModeTypeEnum.Flow;
                case "Doppler":
                    return ModeTypeEnum.Doppler;
                // The long name "TissueTimeMotion" maps to the shorter enum member TissueTM.
                case "TissueTimeMotion":
                    return ModeTypeEnum.TissueTM;
                // Any other name, including null, an empty string or a different letter case,
                // gives Undefined instead of throwing.
                default:
                    return ModeTypeEnum.Undefined;
            }
        }
    }
}
