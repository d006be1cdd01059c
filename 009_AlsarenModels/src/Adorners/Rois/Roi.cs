// Written for the build: declared nowhere in the sources. The regions of interest drawn on an image (colour box,
// sample region): a ROI keeps where it lies, and its boundary generator turns that into the four corners (and,
// on a convex probe, the two arcs) the render module's ROI view models draw.
using System;
using System.Collections.Generic;
using Alsaren.Models.Adorners.Rois.RoiBoundaryGenerators;
using Alsaren.Models.Base.Adorners;

namespace Alsaren.Models.Adorners.Rois
{
    /// <summary>
    /// The parts a ROI is made of; a view asks it for the boundary generator of the kind it draws.
    /// </summary>
    public class RoiComponents
    {
        private readonly List<object> _components = new List<object>();

        public void Add(object component)
        {
            _components.Add(component);
        }

        public T GetBoundaryGenerator<T>() where T : class, IRoiBoundaryGenerator
        {
            foreach (var component in _components)
            {
                var generator = component as T;
                if (generator != null)
                {
                    return generator;
                }
            }

            throw new InvalidOperationException(string.Format("{0} has no {1}.", GetType().Name, typeof(T).Name));
        }
    }

    public abstract class Roi : SychroAdorner
    {
        private RoiType _roiType;

        protected Roi(string name, IRoiBoundaryGenerator boundaryGenerator) : base(name)
        {
            Components = new RoiComponents();
            Components.Add(boundaryGenerator);
        }

        public RoiComponents Components { get; private set; }

        public RoiType RoiType
        {
            get { return _roiType; }
            set
            {
                if (_roiType != value)
                {
                    _roiType = value;
                    TryUpdate();
                }
            }
        }
    }

    /// <summary>
    /// A rectangular ROI (linear probe), its edges in the view port's physical units.
    /// </summary>
    public class LinearRoi : Roi
    {
        public LinearRoi() : this("LinearRoi")
        {
        }

        protected LinearRoi(string name) : base(name, new LinearRoiBoundaryGenerator())
        {
        }

        public double Left { get; set; }

        public double Right { get; set; }

        public double Top { get; set; }

        public double Bottom { get; set; }
    }

    /// <summary>
    /// A sector ROI (convex probe): two beam angles (radians from the probe's axis) and two depths, on a probe
    /// whose curve has the given radius.
    /// </summary>
    public class ConvexRoi : Roi
    {
        public ConvexRoi() : this("ConvexRoi")
        {
        }

        protected ConvexRoi(string name) : base(name, new ConvexRoiBoundaryGenerator())
        {
            ConvexData = new ConvexRoiData();
        }

        public ConvexRoiData ConvexData { get; private set; }

        public double StartAngle { get; set; }

        public double EndAngle { get; set; }

        public double TopDepth { get; set; }

        public double BottomDepth { get; set; }

        public double Radius { get; set; }

        public bool InvertDirection { get; set; }
    }

    public class ConvexRoiData
    {
        /// <summary>
        /// The beam a pre-3D box is turned to, in degrees.
        /// </summary>
        public double BeamPosition { get; set; }
    }
}
