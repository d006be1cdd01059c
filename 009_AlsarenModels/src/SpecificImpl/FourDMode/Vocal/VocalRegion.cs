// Written for the build: declared nowhere in the sources. The VOCAL contour traced on a 4D plane: its points
// (PolyLineChanged when they change), whether it is being drawn (IsDrawingChanged) and the sample line the
// volume is measured along.
using System;
using System.Collections.Generic;
using System.Windows;
using Alsaren.Models.Base.Adorners;

namespace Alsaren.Models.SpecificImpl.FourDMode.Vocal
{
    public class VocalRegion : SychroAdorner
    {
        private bool _enableDrawCurve;
        private List<Point> _polyLine = new List<Point>();

        public VocalRegion() : base("VocalRegion")
        {
            VocalSamplePoints = new List<Point>();
        }

        public event EventHandler PolyLineChanged;

        public event EventHandler IsDrawingChanged;

        public List<Point> PolyLine
        {
            get { return _polyLine; }
            set
            {
                _polyLine = value;
                PolyLineChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public List<Point> VocalSamplePoints { get; private set; }

        /// <summary>
        /// Drops the traced contour and its sample line.
        /// </summary>
        public void Clear()
        {
            VocalSamplePoints.Clear();
            PolyLine = new List<Point>();
        }

        public bool EnableDrawCurve
        {
            get { return _enableDrawCurve; }
            set
            {
                _enableDrawCurve = value;
                IsDrawingChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
