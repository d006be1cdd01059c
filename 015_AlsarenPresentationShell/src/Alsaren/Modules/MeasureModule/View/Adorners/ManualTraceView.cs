/*
 * Shows a manual trace as one polyline through all points, with no callipers and an empty
 * annotation. Each geometry update rebuilds the path from Points through CreateLine and resets
 * StrokeThickness to 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
	public class ManualTraceView : MeasureAdornerViewBase
	{
        public PathGeometry PathGeometry { get; private set; }

        protected override Geometry DefiningGeometry
        {
            get
            {
                return PathGeometry;
            }
        }

		public ManualTraceView()
		{
            PathGeometry = new PathGeometry();
		}
        #region
        protected override void OnUpdateGeometry()
        {
            base.OnUpdateGeometry();
            StrokeThickness = 1;
            // An empty path is used when there are no points, so DefiningGeometry is not null.
            PathGeometry = CreateLine(Points) ?? new PathGeometry();

        }

        protected override List<Geometry> OnUpdateCalliper()
        {
            List<Geometry> geometries = new List<Geometry>();
            return geometries;
        }

        protected override void OnUpdateAnnotation(out Point location, out FormattedText formattedText)
        {
            // Annotation is blanked before the base builds the text, so the trace shows no label.
            Annotation = string.Empty;
            base.OnUpdateAnnotation(out location, out formattedText);
        }

        #endregion


        /// <summary>
        /// Returns null for a null or empty collection. The figure starts at pts[0] and the
        /// polyline also lists pts[0], so its first segment has zero length; the figure is not
        /// closed.
        /// </summary>
        public static PathGeometry CreateLine(PointCollection pts)
        {
            if (pts == null || pts.Count < 1)
                return null;
            PolyLineSegment ls = new PolyLineSegment();
            PathFigure pfg2 = new PathFigure()
            {
                IsFilled = true,
                StartPoint = pts[0],
            };
            ls.Points = pts;
            pfg2.Segments.Add(ls);
            var pgg2 = new PathGeometry();
            pgg2.Figures.Add(pfg2);
            return pgg2;
        }
	}
}
