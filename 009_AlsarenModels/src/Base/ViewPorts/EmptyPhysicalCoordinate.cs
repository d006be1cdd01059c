/*
 * Provides one shared do-nothing coordinate that serves as both a tissue and a time-motion
 * physical coordinate. Convert and ConvertBack return the point unchanged, CheckBoundary accepts
 * any boundary, Download reports no change, Reset does nothing, and XML serialization in either
 * direction throws NotSupportedException. The constructor is private, so PhysicalCoordinate is the
 * only instance.
 */
using System;
using System.Xml;
using vector2 = Alsaren.DataTypes.DPoint;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.Base.ViewPorts
{
    /// <summary>
    /// For those need to implement defective product of physical coordinate, EmptyPhysicalCoordinate will
    /// return.
    /// </summary>
    public partial class EmptyPhysicalCoordinate : ITissuePhysicalCoordinate, ITimeMotionPhysicalCoordiante
    {
        private EmptyPhysicalCoordinate()
        {
            // Width is the only value set; DepthStart, DepthEnd, SweepSpeed, Max, Min and
            // BeamPosition stay 0.
            Width = 1;
        }

        private static readonly EmptyPhysicalCoordinate instance = new EmptyPhysicalCoordinate();

        public double DepthEnd { get; private set; }

        public double DepthStart { get; private set; }

        public double SweepSpeed { get; private set; }

        public double Max { get; private set; }

        public double Min { get; private set; }

        public static EmptyPhysicalCoordinate PhysicalCoordinate
        {
            get { return instance; }
        }

        public double BeamPosition { get; private set; }

        public double Width { get; private set; }


        public bool Download(IVisualArea area, ILogicalCoordinate logicalCoordinate)
        {
            // Returning false tells callers that no coordinate data changed.
            return false;
        }

        public vector2 Convert(vector2 point)
        {
            return point;
        }

        public vector2 ConvertBack(vector2 point)
        {
            return point;
        }

        public bool CheckBoundary(IImageBoundary boundary)
        {
            return true;
        }

        public void Reset()
        {
        }

        public void Serialize(XmlWriter writer)
        {
            // Callers must not serialize this instance, because both Serialize and Deserialize
            // throw.
            throw new NotSupportedException();
        }

        public void Deserialize(XmlReader reader, ILogicalCoordinate logicalCoordinate)
        {
            throw new NotSupportedException();
        }
    }
}
