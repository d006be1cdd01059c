/*
 * Maps display modes onto the measure mode type strings and derives from those a unit mode type
 * and a worksheet label.
 */
using System;

using Alsaren.Models.Base.Modes;

namespace Alsaren.Modules.MeasureModule.Applications
{
    internal static class MeasureModeTypes
    {
        public const string Undefined = "Undefined";
        public const string Tissue = "Tissue";
        public const string Flow = "Flow";
        public const string Doppler = "Doppler";
        public const string TissueTM = "TissueTM";
        public const string Tissue3D = "Tissue3D";
        public const string EI = "EI";

        /// <summary>
        /// The 3D checks run first, so a 3D mode that also implements IEI maps to Tissue3D. IFlowM
        /// modes get null. Every other mode uses its ModeType name.
        /// </summary>
        internal static string ToMeasureModeType(this IMode mode)
        {
            if (mode == null) throw new ArgumentNullException("mode");
            if (mode is IThreeD || mode.Meta.Is3D)
            {
                return Tissue3D;
            }
            if (mode is IEI)
            {
                return EI;
            }
            if (mode is IFlowM)
            {
                return null;
            }
            return mode.ModeType.ToString();
        }
        /// <summary>
        /// Tissue, Flow, Tissue3D and Undefined share Tissue units; for example Flow gives Tissue
        /// and Doppler gives Doppler.
        /// </summary>
        internal static string GetModeTypeForUnit(string modeType)
        {
            switch (modeType)
            {
                case Tissue:
                case Flow:                
                case Tissue3D:
                case Undefined:
                    return Tissue;                
                default:
                    return modeType;
            }
        }

        /// <summary>
        /// Types not listed here fall back to the mode's own ModeName.
        /// </summary>
        internal static string GetModeNameForWorkSheet(MeasureMode mode)
        {
            switch (mode.ModeType)
            {
                case Tissue:
                case Flow:
                case EI:
                    return "2D";
                case Tissue3D:
                    return "3D/4D";
                case TissueTM:
                    return "M";
                case Doppler:
                    return "Doppler";
                default:
                    return mode.ModeName;
            }
        }
    }
}
