/*
 * Holds scan and aperture geometry settings as plain settable properties. Only MinBeamPitch has
 * logic: its setter ignores changes too small to matter and replaces a zero value with a default,
 * so it never holds a value within 0.000001 of zero.
 */
using Alsaren.Enums;
using Alsaren.Utilities;
using Alsaren.Models.Base.Utilities;

namespace Alsaren
{
    public class ApmInfo
    {
        /// <summary>
        /// 1-sector,
        /// 2-sectorST,
        /// 3-linearST,
        /// 21-sector1LSI,
        /// 22-sectorST1LSI,
        /// 23-linearST1LSI
        /// </summary>
        public BaseScanTypeEnum ScanType { get; set; }

        public uint NumOfAprt { get; set; }

        public uint NumOfFov { get; set; }

        /// <summary>
        /// 角度（度）
        /// </summary>
        public float FocusEl { get; set; }

        /// <summary>
        ///  mm
        /// </summary>
        public float WidthX { get; set; }

        /// <summary>
        ///  mm
        /// </summary>
        public float WidthY { get; set; }

        public float RocAz { get; set; }

        /// <summary>
        /// mm
        /// </summary>
        public float WidthOfAprtX { get; set; }

        public uint NumOfLine { get; set; }

        public int NumOfPPL { get; set; }

        /// <summary>
        /// 声束最小角度间隔
        /// </summary>
        public float MinBeamPitch
        {
            get => _minBeamPitch;
            set
            {
                // A value within 0.000001 of the stored one is ignored; for example, with 0.1
                // stored, setting 0.1000005 leaves 0.1 unchanged.
                if (!NumericTools.AlmostEquals(_minBeamPitch, value, 0.000001f))
                {
                    _minBeamPitch = value;
                    // A zero or near-zero pitch falls back to 0.1, so setting 0 stores 0.1.
                    if (NumericTools.AlmostEquals(_minBeamPitch, 0f, 0.000001f))
                    {
                        _minBeamPitch = 0.1f;
                    }
                }
            }
        }

        /// <summary>
        /// Starts at 0.1, the same value used as the zero fallback, so a fresh instance already
        /// satisfies the non-zero rule.
        /// </summary>
        private float _minBeamPitch = 0.1f;
    }
}
