/*
 * Draws a single measurement-point marker as a WPF Shape. The geometry reported to layout is an
 * empty PathGeometry, while OnRender draws the configured Calliper around the element's own origin
 * with the style's pen and size.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class LineDataPointShape : Shape
    {
        #region Dependency Properties

        /// <summary>
        /// One instance shared by every shape, used both as the property default and as the
        /// fallback when CalliperStyle is set to null.
        /// </summary>
        private static readonly CalliperStyle DefaultCalliperStyle = new CalliperStyle();

        public static readonly DependencyProperty CalliperStyleProperty =
            DependencyProperty.Register("CalliperStyle", typeof (CalliperStyle), typeof (LineDataPointShape),
                                        new FrameworkPropertyMetadata(DefaultCalliperStyle));

        #endregion

        #region Private Members

        private static readonly Point Location = new Point(0, 0);
        private readonly PathGeometry _geometry;

        #endregion

        #region Public properties

        public CalliperStyle CalliperStyle
        {
            get { return (CalliperStyle) GetValue(CalliperStyleProperty); }
            set { SetValue(CalliperStyleProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get { return _geometry; }
        }

        #endregion

        #region Constructors

        public LineDataPointShape()
        {
            // The marker takes no mouse input, so hit tests pass through to whatever lies beneath
            // it.
            IsHitTestVisible = false;
            _geometry = new PathGeometry();
        }
        #endregion

        #region Methods

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            var tmpStyle = CalliperStyle ?? DefaultCalliperStyle;

            // The marker is centred on (0,0), the element's top-left corner in its own
            // coordinates, so moving the marker means moving the element.
            var geometry = tmpStyle.Calliper.CreateCalliperView(Location, tmpStyle.Size);
            drawingContext.DrawGeometry(Brushes.Transparent, tmpStyle.Pen, geometry);
        }

        #endregion
    }
}
