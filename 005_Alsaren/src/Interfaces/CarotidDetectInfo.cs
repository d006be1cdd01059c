/*
 * Declares value types for carotid artery results: a section type enum, a per-frame detection
 * record and a vessel tracking result.
 */
using Alsaren.DataManager.Data;
using Alsaren.DataTypes;

namespace Alsaren.Interfaces
{
    /// <summary>
    /// 颈动脉切面类型
    /// </summary>
    public enum CarotidArterySectionType
    {
        None = 0,
        CarotidArteryShortAxis = 1,
        CarotidArteryLongAxis = 2,
    }

    public struct CarotidDetectInfo
    {
        public bool Changed;
        public TimeStamp FrameTime;
        /// <summary>
        /// Contour is an array reference inside a struct, so a copied struct shares the same array.
        /// </summary>
        public DPoint[] Contour;
        public CarotidArterySectionType SectionType;
        public bool IsDetect;
    }

    public struct VesselTrackResult
    {
        public float Angle;
        public DPoint[] Vertexs;
        public int PixelWidth;
        public int PixelHeight;
    }
}
