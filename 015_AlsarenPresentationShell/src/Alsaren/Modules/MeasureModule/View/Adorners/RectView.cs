/*
 * Draws a rectangle measurement as one closed, filled figure through its Points, in order. Each
 * geometry update builds a new PathGeometry, which DefiningGeometry returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Alsaren.Modules.RenderModule.View.Adorners.Geometries;
using PointCollection = System.Windows.Media.PointCollection;
using System.Collections.Generic;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class RectView : MeasureAdornerViewBase
    {
        #region DefiningGeometry重载
        public new PathGeometry PathGeometry { get; private set; }          //图形几何形状集合
        protected override Geometry DefiningGeometry
        {
            get
            {
                return PathGeometry;
            }
        }
        #endregion

        public RectView()
        {
            PathGeometry = new PathGeometry();
        }

        protected override void OnUpdateGeometry()
        {
            base.OnUpdateGeometry();
            // Null or empty points leave the previous geometry in place.
            if (Points != null && Points.Count > 0)
            {
                PathGeometry = CreateLine(Points);
            }
        }

        protected override List<Geometry> OnUpdateCalliper()
        {
            List<Geometry> _geometry = base.OnUpdateCalliper();
            return _geometry;
        }
        #region 创建Lines
        /// <summary>
        /// The figure is always closed, so the last point joins back to the first. No length is
        /// computed here.
        /// </summary>
        private static PathGeometry CreateLine(PointCollection pts)
        {
            if (pts == null || pts.Count < 1) return null;

            var polyLineSegment = new PolyLineSegment();
            var pathFigure = new PathFigure
            {
                IsClosed = true,
                IsFilled = true,
                StartPoint = pts[0]
            };

            // pts[0] is both the StartPoint and the first segment point, so the first leg has zero
            // length.
            polyLineSegment.Points = pts;
            pathFigure.Segments.Add(polyLineSegment);
            var pathGeometry = new PathGeometry();
            pathGeometry.Figures.Add(pathFigure);
            return pathGeometry;
        }
        #endregion
    }
}
