/*
 * Draws a linear ROI as its top edge, bottom edge and centre line, plus up to eight dashed scan
 * lines spread evenly from its left edge to its right edge. OnUpdate rewrites the outline and the
 * first LineCount scan-line geometries. OnRender strokes the outline with Pen and each scan line
 * with the pen of the same index.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;

namespace Alsaren.Modules.RenderModule.View.Adorners.Rois
{
    public class ScanLinesRoiView : LinearRoiView
    {

        public int LineCount
        {
            get
            {
                return (int)GetValue(LineCountProperty);
            }
            set
            {
                SetValue(LineCountProperty, value);
            }
        }

        public static readonly DependencyProperty LineCountProperty =
            DependencyProperty.Register("LineCount", typeof(int), typeof(ScanLinesRoiView),
                new UIPropertyMetadata(0)
                {
                    CoerceValueCallback = CoerceLineCount
                });

        /// <summary>
        /// Keeps LineCount between 0 and the number of scan-line pens (8), so it never indexes past
        /// _scanLines or ScanLinesPen.
        /// </summary>
        private static object CoerceLineCount(DependencyObject d, object baseValue)
        {
            return Math.Max(0, Math.Min(ScanLinesPen.Length, (int)baseValue));
        }

        private readonly StreamGeometry _linearRoi = new StreamGeometry();
        /// <summary>
        /// One reusable geometry per scan-line pen; entries at or above LineCount are neither
        /// rewritten nor drawn.
        /// </summary>
        private readonly StreamGeometry[] _scanLines = new[] { new StreamGeometry(), new StreamGeometry(), new StreamGeometry(), new StreamGeometry(), new StreamGeometry(), new StreamGeometry(), new StreamGeometry(), new StreamGeometry() };


        protected override void OnUpdate()
        {
            using (var ctx = _linearRoi.Open())
            {
                ctx.BeginFigure(Geometry.TopLeft, false, false);
                ctx.LineTo(Geometry.TopRight, true, true);
                ctx.BeginFigure(Geometry.BottomLeft, false, false);
                ctx.LineTo(Geometry.BottomRight, true, true);
                // The centre line joins the midpoints of the left and right sides.
                var startPoint = Geometry.TopLeft + (Geometry.BottomLeft - Geometry.TopLeft) / 2;
                var endPoint = Geometry.TopRight + (Geometry.BottomRight - Geometry.TopRight) / 2;
                ctx.BeginFigure(startPoint, false, false);
                ctx.LineTo(endPoint, true, true);
            }

            if (LineCount > 0)
            {
                // Each edge is split into LineCount-1 steps: with 3 lines on a top edge from (0,0)
                // to (100,0) the step is (50,0), giving lines at x 0, 50 and 100; a single line
                // uses divisor 1 and lies on the left edge.
                var topVector = (Geometry.TopRight - Geometry.TopLeft) / Math.Max(1, LineCount - 1);
                var bottomVector = (Geometry.BottomRight - Geometry.BottomLeft) / Math.Max(1, LineCount - 1);
                for (var i = 0; i < LineCount; i++)
                {
                    using (var ctx = _scanLines[i].Open())
                    {
                        var startPoint = Geometry.TopLeft + topVector * i;
                        // Each scan line joins the matching points on the top and bottom edges.
                        var endPoint = Geometry.BottomLeft + bottomVector * i;
                        ctx.BeginFigure(startPoint, false, false);
                        ctx.LineTo(endPoint, true, true);
                    }
                }
            }

        }

        #region Overrides of LinearRoiView

        private static readonly Pen[] ScanLinesPen = CreateScanLinePen();

        private static Pen[] CreateScanLinePen()
        {
            // Dashes of 2 and gaps of 4, measured in multiples of the pen thickness; frozen so
            // every pen can share it.
            var dashStyle = new DashStyle(new double[] { 2, 4 }, 0);
            dashStyle.Freeze();

            var tempColors = new []
            {
                Brushes.Blue,
                Brushes.Red,
                Brushes.Orange,
                Brushes.Yellow,
                Brushes.LimeGreen,
                Brushes.DeepSkyBlue,
                Brushes.DarkCyan,
                Brushes.DarkOrchid
            };
            // One pen per color, in the order of tempColors; each is frozen so the static pens can
            // be shared by every view.
            Pen[] pens = new Pen[8];
            int index = 0;
            foreach (var color in tempColors)
            {
                pens[index] = new Pen(color, 2) { DashStyle = dashStyle };
                // The index advances only after the pen at that index is frozen.
                pens[index++].Freeze();
            }

            return pens;
        }

        /// <summary>
        /// Scan lines are drawn after the outline, so they appear on top of it.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawGeometry(Brushes.Transparent, Pen, _linearRoi);

            for (var i = 0; i < LineCount; i++)
            {
                drawingContext.DrawGeometry(Brushes.Transparent, ScanLinesPen[i], _scanLines[i]);
            }
        }

        #endregion

    }
}
