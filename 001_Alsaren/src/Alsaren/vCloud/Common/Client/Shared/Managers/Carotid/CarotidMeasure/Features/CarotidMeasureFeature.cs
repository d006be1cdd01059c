using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features.ResultNode;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features
{
    // Written for the build (declared nowhere; the carotid display's shapes and results use them): what is
    // measured or noted on the carotid measure image. Points are canvas points; values are in the unit of
    // the surface file, one canvas pixel being the manager's scale.

    /// <summary>
    /// Anything placed on the measure image: a measure or an annotation.
    /// </summary>
    public interface ICarotidFeature
    {
    }

    /// <summary>
    /// A measure: its outline, its number on the image (Annotation) and its value.
    /// </summary>
    public abstract class CarotidMeasureFeature : ICarotidFeature
    {
        private string _annotation;
        private double _resultValue;

        protected CarotidMeasureFeature(string name, string unit)
        {
            Name = name;
            Unit = unit;
            InnerPoints = new ObservableCollection<MeasureCarotidPoint>();
        }

        /// <summary>
        /// The measure's brief name in the results.
        /// </summary>
        public string Name { get; }

        public ObservableCollection<MeasureCarotidPoint> InnerPoints { get; }

        public string Annotation
        {
            get { return _annotation; }
            set
            {
                if (_annotation != value)
                {
                    _annotation = value;
                    AnnotationChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public string Unit { get; internal set; }

        public double ResultValue
        {
            get { return _resultValue; }
            internal set
            {
                _resultValue = value;
                ResultValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler AnnotationChanged;

        public event EventHandler ResultValueChanged;

        /// <summary>
        /// Works the value out of the points; scale is the length of one canvas pixel.
        /// </summary>
        internal virtual void Calculate(double scale)
        {
        }

        internal void SetPoint(int index, MeasureCarotidPoint point)
        {
            if (index < InnerPoints.Count)
            {
                InnerPoints[index] = point;
            }
            else
            {
                InnerPoints.Add(point);
            }
        }
    }

    /// <summary>
    /// A distance between the two points.
    /// </summary>
    public class StraightLineFeature : CarotidMeasureFeature
    {
        public StraightLineFeature(string name, string unit) : base(name, unit)
        {
        }

        internal override void Calculate(double scale)
        {
            if (InnerPoints.Count >= 2)
            {
                var start = InnerPoints[0];
                var end = InnerPoints[InnerPoints.Count - 1];
                ResultValue = Math.Sqrt(Math.Pow(end.X - start.X, 2) + Math.Pow(end.Y - start.Y, 2)) * scale;
            }
        }
    }

    /// <summary>
    /// The area inside a traced outline, closed from its last point back to its first.
    /// </summary>
    public class AreaFeature : CarotidMeasureFeature
    {
        public AreaFeature(string name, string unit) : base(name, unit)
        {
        }

        internal override void Calculate(double scale)
        {
            var sum = 0.0;
            for (var i = 0; i < InnerPoints.Count; i++)
            {
                var current = InnerPoints[i];
                var next = InnerPoints[(i + 1) % InnerPoints.Count];
                sum += current.X * next.Y - next.X * current.Y;
            }
            ResultValue = Math.Abs(sum) / 2 * scale * scale;
        }
    }

    /// <summary>
    /// A measure whose results are worked out by the display (intima and plaque detection, IMT in a range)
    /// or gathered from other measures (stenosis): the outlines it found and its result lines.
    /// </summary>
    public class AutoMeasureFeature : CarotidMeasureFeature
    {
        public AutoMeasureFeature(string name, string unit) : base(name, unit)
        {
            AutoMeasureResultFeatures = new FeatureCollection<CarotidMeasureFeature>();
            AutoMeasureResultFeatures.Changed += (sender, e) => MeasureResultCollectionChanged?.Invoke(this, e);
            AutoMeasureInnerResults = new FeatureCollection<CarotidInnerNode>();
            AutoMeasureInnerResults.Changed += (sender, e) => InnerResultCollectionChanged?.Invoke(this, e);
        }

        public FeatureCollection<CarotidMeasureFeature> AutoMeasureResultFeatures { get; }

        public FeatureCollection<CarotidInnerNode> AutoMeasureInnerResults { get; }

        public event EventHandler<CollectionChangedArgs<CarotidMeasureFeature>> MeasureResultCollectionChanged;

        public event EventHandler<CollectionChangedArgs<CarotidInnerNode>> InnerResultCollectionChanged;
    }

    /// <summary>
    /// IMT measured inside the rectangle dragged from StartPoint to EndPoint, on the wall(s) SearchHeightType
    /// names; MeasureFinished tells the display to measure once the rectangle is drawn.
    /// </summary>
    public class AutoRangeFeature : AutoMeasureFeature
    {
        public AutoRangeFeature(string name, IMTType searchHeightType) : base(name, null)
        {
            SearchHeightType = searchHeightType;
        }

        public IMTType SearchHeightType { get; }

        public MeasureCarotidPoint StartPoint { get; private set; }

        public MeasureCarotidPoint EndPoint { get; private set; }

        public event EventHandler MeasureFinished;

        internal void SetRange(MeasureCarotidPoint start, MeasureCarotidPoint end)
        {
            StartPoint = start;
            EndPoint = end;
            SetPoint(0, start);
            SetPoint(1, new MeasureCarotidPoint(end.X, start.Y));
            SetPoint(2, end);
            SetPoint(3, new MeasureCarotidPoint(start.X, end.Y));
        }

        internal void Finish()
        {
            MeasureFinished?.Invoke(this, EventArgs.Empty);
        }
    }

    public class IntimaDetectionFeature : AutoMeasureFeature
    {
        public IntimaDetectionFeature(string name) : base(name, null)
        {
        }
    }

    public class PlaqueDetectionFeature : AutoMeasureFeature
    {
        public PlaqueDetectionFeature(string name) : base(name, null)
        {
        }
    }

    /// <summary>
    /// Diameter stenosis from the lines D1 (the vessel's diameter) and D2 (the remaining lumen):
    /// (1 - D2 / D1) × 100 %.
    /// </summary>
    public class StenosisFeature : AutoMeasureFeature
    {
        public StenosisFeature(string name) : base(name, "%")
        {
        }

        /// <summary>
        /// Starts the line of the given name again, dropping the one measured before under it.
        /// </summary>
        internal StraightLineFeature StartLine(string lineName, string unit)
        {
            var old = AutoMeasureResultFeatures.FirstOrDefault(f => f.Name == lineName);
            if (old != null)
            {
                AutoMeasureResultFeatures.Remove(old);
                AutoMeasureInnerResults.Remove(AutoMeasureInnerResults.First(n => n.MeasureFeature == old));
            }
            var line = new StraightLineFeature(lineName, unit);
            AutoMeasureResultFeatures.Add(line);
            AutoMeasureInnerResults.Add(new CarotidInnerNode(lineName, line));
            return line;
        }

        internal override void Calculate(double scale)
        {
            var lines = AutoMeasureResultFeatures.OrderBy(f => f.Name).ToList();
            if (lines.Count == 2 && lines[0].ResultValue > 0)
            {
                ResultValue = (1 - lines[1].ResultValue / lines[0].ResultValue) * 100;
            }
        }
    }

    /// <summary>
    /// An outline an automatic measure found, with its label.
    /// </summary>
    public class AutoMeasureResultFeature : CarotidMeasureFeature
    {
        public AutoMeasureResultFeature(IEnumerable<MeasureCarotidPoint> points, string annotation) : base(null, null)
        {
            foreach (var point in points)
            {
                InnerPoints.Add(point);
            }
            Annotation = annotation;
        }
    }

    /// <summary>
    /// An intima line found in a range or on the whole image.
    /// </summary>
    public class AutoRangeMeasureResultFeature : AutoMeasureResultFeature
    {
        public AutoRangeMeasureResultFeature(IEnumerable<MeasureCarotidPoint> points) : this(points, string.Empty)
        {
        }

        public AutoRangeMeasureResultFeature(IEnumerable<MeasureCarotidPoint> points, string annotation) : base(points, annotation)
        {
        }
    }

    /// <summary>
    /// The edge of a plaque found, labelled P1, P2, ...
    /// </summary>
    public class PlaqueResultFeature : AutoMeasureResultFeature
    {
        public PlaqueResultFeature(IEnumerable<MeasureCarotidPoint> points, string plaqueIndex) : base(points, plaqueIndex)
        {
        }
    }
}
