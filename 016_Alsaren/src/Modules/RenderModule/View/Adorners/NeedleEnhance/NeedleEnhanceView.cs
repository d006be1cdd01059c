/*
 * Draws a needle-enhancement border as one straight line between the two points of a
 * PointCollection geometry. OnUpdate rebuilds that line and requests a redraw, and OnRender
 * strokes it with the inherited Pen.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;
using PointCollection = Alsaren.Modules.RenderModule.View.Adorners.Geometries.PointCollection;

namespace Alsaren.Modules.RenderModule.View.Adorners.NeedleEnhance
{
    public class NeedleEnhanceView:SychroAdornerViewBase<PointCollection>
    {
        private LineGeometry _borderLine;
        #region Overrides of SychroAdornerViewBase

        protected override void OnUpdate()
        {
            // Exactly two points give a line and any other count sets it to null; a null point
            // list keeps the previous line.
            if(Geometry.Points !=null)
            _borderLine = Geometry.Points.Count() == 2 ? new LineGeometry() { StartPoint = Geometry[0], EndPoint = Geometry[1] } : null;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawGeometry(Brushes.Transparent, Pen, _borderLine);
        }

        #endregion

    }
}
