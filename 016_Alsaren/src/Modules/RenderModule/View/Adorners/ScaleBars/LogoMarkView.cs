/*
 * Draws a logo image in the rectangle given by its geometry. When zoomed in, the image shrinks by
 * the scale factor and keeps its right edge fixed. When ImageRelayout is set, it is also pushed
 * back inside the hosting area by the coercive offset. The final rectangle is computed in OnUpdate
 * and only drawn in OnRender.
 */
namespace Alsaren.Modules.RenderModule.View.Adorners.ScaleBars
{
    using System.Windows;
    using System.Windows.Media;
    using Alsaren.Modules.RenderModule.View.Adorners.Geometries;

    public class LogoMarkView : SychroAdornerViewBase<Rectangle>
    {
        #region Method
        public LogoMarkView()
        {

        }
        protected override void OnUpdate()
        {
            if (MarkImage != null)
            {

                // Rebuilt from the geometry corners on every update; the stored value is then
                // replaced by the adjusted rectangle.
                _locationRect = new Rect(Geometry.TopLeft, Geometry.BottomRight);
                if (_locationRect != Rect.Empty)
                {
                    Rect newRect = _locationRect;

                    double scale = Scale;
                    // Only zooming in shrinks the image. For example, a 100x40 rect at X=500 with
                    // scale 2 becomes 50x20 at X=550, so its right edge stays at 600.
                    if (scale > 1)
                    {
                        newRect.Width = newRect.Width / scale;
                        newRect.Height = newRect.Height / scale;
                        newRect.X = newRect.X + (_locationRect.Width - newRect.Width);
                    }
                    double o = CoerciveOffset;

                    // The image's left edge decides which side it is pushed from: a rect starting
                    // right of the area's midpoint is checked against the right edge, otherwise
                    // against the left edge.
                    if (ImageRelayout)
                    {

                        //CEN单图和undock调整位置
                        if (newRect.X > ParentAreaActualWidth / 2)
                        {
                            // If the right edge is within o of the area's right side, it is moved
                            // to ParentAreaActualWidth - o - 2.5. For example, width 800, o 20 and
                            // rect width 50 give X = 727.5.
                            if (ParentAreaActualWidth - newRect.TopRight.X < o)
                            {
                                newRect.Offset(ParentAreaActualWidth - newRect.X - o - 2.5 - newRect.Width, 0);
                            }
                        }
                        else
                        {
                            // A left edge closer than o is moved to X = o, or to o + 3 when the
                            // display format is not the enum's zero value.
                            if (newRect.X < o)
                            {
                                if ((int)ScanImageDisplayFormat != 0)
                                {
                                    newRect.Offset(o - newRect.X + 3, 0);
                                }
                                else
                                {
                                    newRect.Offset(o - newRect.X, 0);
                                }
                            }
                        }
                    }
                    
                    _locationRect = newRect;
                }

            }

        }
        #endregion
        #region Field
        /// <summary>
        /// Rect.Empty means there is nothing to draw yet; OnRender checks for it.
        /// </summary>
        private Rect _locationRect = Rect.Empty;
        #endregion
        #region Property
        public ImageSource MarkImage
        {
            get { return (ImageSource)GetValue(MarkImageProperty); }
            set { SetValue(MarkImageProperty, value); }
        }
        #endregion
        #region Dependency Property
        /// <summary>
        /// Setting a new image runs TryUpdate, so the rectangle is recomputed and redrawn.
        /// </summary>
        public static readonly DependencyProperty MarkImageProperty =
            DependencyProperty.Register(
                                        "MarkImage",
                                        typeof(ImageSource),
                                        typeof(LogoMarkView),
                                        new FrameworkPropertyMetadata(null, OnProperyChaned));
        #endregion
        #region OverWrite

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (_locationRect != Rect.Empty && MarkImage != null)
            {
                drawingContext.DrawImage(MarkImage, _locationRect);
            }
        }

        #endregion
    }
}
