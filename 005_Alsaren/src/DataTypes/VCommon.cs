/*
 * Pairs a fetal measurement type with its points in an object fixed at construction, whose array
 * is kept by reference. PlaneResult bundles a navigation output with a list of such measurements.
 */
#region
using Alsaren.DataManager.Data;
using Alsaren.Infrastructure.DataTypes;
using NativeArrayUtility = Alsaren.DataManager.Utilities.NativeArray;
#endregion

namespace Alsaren.DataTypes
{
    public class VFetusMeasureInfo
    {
        public VFetusMeasureType MeasureItemType { get; }

        public DPoint[] Points { get; }

        public VFetusMeasureInfo(VFetusMeasureType type, DPoint[] points)
        {
            MeasureItemType = type;
            Points = points;
        }
    }

    public class PlaneResult
    {
        public OBNavOut ObNavOut;
        /// <summary>
        /// Not initialized, so it is null until assigned.
        /// </summary>
        public System.Collections.Generic.List<VFetusMeasureInfo> MeasureResults;
    }
}
