/*
 * Converts visual area objects to string names, and those names to VisualAreaTypeEnum. Both
 * directions fall back to tissue for anything unrecognised.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.VisualAreas;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.VisualAreas
{
    public class LorvizoVisualAreaTypes
    {
        /// <summary>
        /// The checks run in order and the first matching type wins. No match, including a null
        /// argument, gives "TissueArea".
        /// </summary>
        public static string GetRdVisualAreaType(IVisualArea visualArea)
        {
            if (visualArea is Alsaren.Models.Base.VisualAreas.TissueArea)
                return "TissueArea";
            if (visualArea is Alsaren.Models.Base.VisualAreas.FlowArea)
                return "FlowArea";
            if (visualArea is Alsaren.Models.Base.VisualAreas.TimeMotionArea)
                return "TimeMotionArea";
            if (visualArea is Alsaren.Models.FourDMode.Tissue3DArea)
                return "Tissue3DArea";
            return "TissueArea";
        }

        /// <summary>
        /// The comparison is exact and case-sensitive, so "flowarea" or null returns Tissue.
        /// </summary>
        public static VisualAreaTypeEnum GetVisualAreaType(string visualAreaType)
        {
            if (visualAreaType == "TissueArea")
                return VisualAreaTypeEnum.Tissue;
            if (visualAreaType == "FlowArea")
                return VisualAreaTypeEnum.Flow;
            if (visualAreaType == "TimeMotionArea")
                return VisualAreaTypeEnum.TimeMotion;
            if (visualAreaType == "Tissue3DArea")
                return VisualAreaTypeEnum.Tissue3D;
            return VisualAreaTypeEnum.Tissue;
        }
    }
}
