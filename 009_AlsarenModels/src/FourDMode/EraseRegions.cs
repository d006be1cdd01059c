// Written for the build: declared nowhere in the sources. The magic cut's erasers on a 4D render: the trace the
// finger or cursor draws (circle centres of a given radius, or a lasso that erases inside or outside it), whether
// erasing is on, and the view's generator of the erase mask (a bitmap of the given width and height) that the
// cut takes when it applies the trace.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Alsaren.DataManager.Utilities;
using Alsaren.Models.Base.Adorners;

namespace Alsaren.Models.FourDMode
{
    public abstract class EraseRegion : SychroAdorner
    {
        private readonly ObservableCollection<Point> _tracePoints = new ObservableCollection<Point>();
        private bool _erasingMode;

        protected EraseRegion(string name) : base(name)
        {
            TracePoints = new ReadOnlyObservableCollection<Point>(_tracePoints);
        }

        public ReadOnlyObservableCollection<Point> TracePoints { get; private set; }

        public bool ErasingMode
        {
            get { return _erasingMode; }
            set
            {
                _erasingMode = value;
                TryUpdate();
            }
        }

        public Func<int, int, NativeArray> BitmapGenerator { get; private set; }

        public void RegisterBitmapGenerator(Func<int, int, NativeArray> generator)
        {
            BitmapGenerator = generator;
        }
    }

    public class CirclesEraseRegion : EraseRegion
    {
        public CirclesEraseRegion() : base("CirclesEraseRegion")
        {
        }

        /// <summary>
        /// The circles' radius, as a part of the area's width.
        /// </summary>
        public double Radius { get; set; }
    }

    public class LassoEraseRegion : EraseRegion
    {
        public LassoEraseRegion() : base("LassoEraseRegion")
        {
        }

        public bool EraseInside { get; set; }
    }
}
