/*
 * A single shared coordinate that does nothing, usable as both a tissue and a time-motion physical
 * coordinate. Its conversions return the point unchanged, Download reports false, every boundary
 * passes and Reset has no effect. The tissue and time-motion viewports fall back to it when no
 * mode is set.
 */
using System;
using System.Windows;
using System.Xml;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.Base.ViewPorts
{
    public class EmptyPhysicalCoordinate : ITissuePhysicalCoordinate, ITimeMotionPhysicalCoordiante
    {
        private static readonly EmptyPhysicalCoordinate instance = new EmptyPhysicalCoordinate();

        /// <summary>
        /// The constructor is private, so PhysicalCoordinate is the only instance; Width is 1 while
        /// every other measure stays 0.
        /// </summary>
        private EmptyPhysicalCoordinate()
        {
            Width = 1;
        }

        public static EmptyPhysicalCoordinate PhysicalCoordinate
        {
            get
            {
                return instance;
            }
        }

        public bool Download(IVisualArea area, ILogicalCoordinate logicalCoordinate)
        {
            return false;
        }

        public double DepthEnd { get; private set; }
        public double DepthStart { get; private set; }
        public double SweepSpeed { get; private set; }
        public double BeamPosition { get; private set; }
        public double Width { get; private set; }

        public Point Convert(Point point)
        {
            return point;
        }

        public Point ConvertBack(Point point)
        {
            return point;
        }

        public double Max { get; private set; }

        public double Min { get; private set; }

        public bool CheckBoundary(IImageBoundary boundary)
        {
            return true;
        }

        public void Reset()
        {
        }

        /// <summary>
        /// This coordinate cannot be written or read back, so callers must not serialize or
        /// deserialize it.
        /// </summary>
        public void Serialize(XmlWriter writer)
        {
            throw new NotSupportedException();
        }

        public void Deserialize(XmlReader reader, ILogicalCoordinate logicalCoordinate)
        {
            throw new NotSupportedException();
        }
    }
}
