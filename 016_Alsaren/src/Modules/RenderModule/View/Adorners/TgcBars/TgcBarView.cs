/*
 * Draws the TGC curve as connected line segments. Each point's X value is mapped to (X * 100 +
 * OffSet) * Scale + CoerciveOffset, and its Y is kept as given. For example, X 0.5 with OffSet
 * 255, scale 1 and offset 10 maps to 315. The path is rebuilt in OnUpdate and stroked with the Pen
 * in OnRender.
 */
namespace Alsaren.Modules.RenderModule.View.Adorners.TgcBars
{
    using System.Windows;
    using System.Windows.Media;
    using Alsaren.Modules.RenderModule.View.Adorners.Geometries;

    public class TgcBarView : SychroAdornerViewBase<TgcBarGeometry>
    {
        #region Const

        private const double TgcBarWidth = 100;

        #endregion

        #region Property
        public double OffSet
        {
            get { return (double)GetValue(OffSetProperty); }
            set { SetValue(OffSetProperty, value); }
        }

        #endregion

        #region DependencyProperty

        /// <summary>
        /// Default 255. There is no change callback, so a new value only applies at the next
        /// update.
        /// </summary>
        public static readonly DependencyProperty OffSetProperty =
            DependencyProperty.Register("OffSet", typeof(double), typeof(TgcBarView), new PropertyMetadata(255.0d));

        #endregion

        #region 字段 _pointsPathGeometry
        /// <summary>
        /// Stays null until the first update that has points; OnRender skips drawing while it is
        /// null or empty.
        /// </summary>
        private Geometry _pointsPathGeometry;
        /// <summary>
        /// 字段：_pointsPathGeometry = 同线条的Geometry
        /// </summary>
        private readonly PathGeometry _pointsGeometry = new PathGeometry();
        #endregion

        #region Method

        public TgcBarView()
        {
        }

        protected override void OnUpdate()
        {
            if (Geometry.Points == null)
                return;
            double scale = Scale;
            double o = CoerciveOffset;

            // The same PathGeometry is cleared and refilled on each update rather than replaced.
            _pointsGeometry.Clear();
            for (int i = 0; i < Geometry.Points.Length; i++)
            {
                // Each point is joined to the next, so n points give n - 1 segments.
                if (i < Geometry.Points.Length - 1)
                {
                    int ii = i + 1;

                    var startPoint = new Point((Geometry.Points[i].Position.X * TgcBarWidth + OffSet) * scale + o, Geometry.Points[i].Position.Y);
                    var endPoint = new Point((Geometry.Points[ii].Position.X * TgcBarWidth + OffSet) * scale + o, Geometry.Points[ii].Position.Y);

                    var lineGeometry = new LineGeometry(startPoint, endPoint);
                    _pointsGeometry.AddGeometry(lineGeometry);
                }
            }

            _pointsPathGeometry = _pointsGeometry;
            base.OnUpdate();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The transparent fill means only the Pen's stroke is visible.
            if (_pointsPathGeometry != null && !_pointsPathGeometry.IsEmpty())
                drawingContext.DrawGeometry(Brushes.Transparent, Pen, _pointsPathGeometry);
        }

        #endregion
    }
}
