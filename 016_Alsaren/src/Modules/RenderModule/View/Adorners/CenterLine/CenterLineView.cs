using System.Windows;using System.Windows.Media;using Alsaren.Modules.RenderModule.View.Adorners.Geometries;using Alsaren.Models.Adorners.CenterLines;
using Alsaren.Models.Adorners.ScaleBars;
using PointCollection = Alsaren.Modules.RenderModule.View.Adorners.Geometries.PointCollection;
namespace Alsaren.Modules.RenderModule.View.Adorners.CenterLine
{
    /// <summary>
    /// view for <see cref="CenterLine"/>
    /// </summary>
    public class CenterLineView : SychroAdornerViewBase<PointCollection>
    {

        /// <summary>
        /// All tick segments are collected in one geometry, so OnRender draws them with a single
        /// call.
        /// </summary>
        private readonly PathGeometry _centerLine = new PathGeometry();

        /// <summary>
        /// Initializes a new instance of the <see cref="CenterLineView"/> class.
        /// </summary>
        public CenterLineView()
        {
        }

        /// <summary>
        /// Updates this view.
        /// </summary>
        protected override void OnUpdate()
        {
            // The geometry is cleared on every update so ticks from the previous position don't
            // stay visible.
            _centerLine.Clear();
            if (Geometry.Points != null)
            {
                var pointer = Geometry.Points;
                foreach (Point drawPoint in pointer)
                {
                    LineGeometry centerLine;

                    // Each point becomes a 4-pixel vertical tick, 2 above and 2 below it; the
                    // ticks together make the dotted centre line.
                    centerLine = new LineGeometry(new Point(drawPoint.X, drawPoint.Y - 2), new Point(drawPoint.X, drawPoint.Y + 2));

                    _centerLine.AddGeometry(centerLine);
                }
            }

            // The base update runs after the geometry is rebuilt.
            base.OnUpdate();
        }

        /// <summary>
        /// Draws the contents.
        /// </summary>
        /// <param name="drawingContext">The drawing instructions for a specific element. This context is provided to the layout system.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawGeometry(Brushes.Transparent, Pen, _centerLine);
        }
    }
}
