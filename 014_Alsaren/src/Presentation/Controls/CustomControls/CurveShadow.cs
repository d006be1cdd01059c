/*
 * Shapes a templated Border named "topBorder" into a shadow with a curved lower edge. It clips the
 * border to the union of a rectangle over the top 75% of the control's height and a two-segment
 * Bézier bulge that reaches the full height at the horizontal middle. The clip is rebuilt whenever
 * the control's size changes. The border's top corners are set once per template application,
 * derived from the parent border's corner radius and thickness.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Alsaren.Infrastructure;

namespace Alsaren.Presentation.Controls.CustomControls
{
    public class CurveShadow : Control
    {
        /// <summary>
        /// A single shared converter parses the path-markup strings built in UpdateCurve.
        /// </summary>
        private static readonly PathFigureCollectionConverter PathFigureCollectionConverter 
                                                                = new PathFigureCollectionConverter();

        static CurveShadow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CurveShadow),
                                                  new FrameworkPropertyMetadata(typeof(CurveShadow)));

        }

        public static readonly DependencyProperty ParentBorderCornerRadiusProperty =
            DependencyProperty.Register("ParentBorderCornerRadius", typeof(CornerRadius),
            typeof(CurveShadow),
            new UIPropertyMetadata(new CornerRadius(0), OnParentBorderPropertyChanged));

        public static readonly DependencyProperty ParentBorderThicknessProperty =
            DependencyProperty.Register("ParentBorderThickness",
            typeof(Thickness),
            typeof(CurveShadow),
            new UIPropertyMetadata(new Thickness(0), OnParentBorderPropertyChanged));

        private Border TopBorder
        {
            get;
            set;
        }

        public CornerRadius ParentBorderCornerRadius
        {
            get { return (CornerRadius)GetValue(ParentBorderCornerRadiusProperty); }
            set { SetValue(ParentBorderCornerRadiusProperty, value); }
        }

        public Thickness ParentBorderThickness
        {
            get { return (Thickness)GetValue(ParentBorderThicknessProperty); }
            set { SetValue(ParentBorderThicknessProperty, value); }
        }


        protected static void OnParentBorderPropertyChanged(DependencyObject obj,
                                                    DependencyPropertyChangedEventArgs args)
        {

        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // UpdateCornerRadius and UpdateCurve both dereference TopBorder, so it has to be
            // looked up first, and the template must contain a Border with that name.
            TopBorder = Template.FindName("topBorder", this) as Border;
            UpdateCornerRadius();
            UpdateCurve();
            // Resizing changes ActualWidth and ActualHeight, which the clip geometry is built
            // from, so the curve is rebuilt on each size change.
            this.SizeChanged += ButtonTopShadowLoaded;

        }

        private void ButtonTopShadowLoaded(object sender, RoutedEventArgs e)
        {
            UpdateCurve();
        }

        private void UpdateCurve()
        {
            // For a 100 x 40 control, curveHeight is 30 and the string becomes "M100,30 C100,38
            // 60,40 50,40 40,40 0,38 0,30". That runs from the right edge at 30 down to the bottom
            // centre at (50,40), then back up to the left edge at 30.
            var curveHeight = ActualHeight*0.75;
            var rect = new Rect(0, 0, ActualWidth, curveHeight);
            // Invariant culture keeps a dot as the decimal separator, which the path-markup parser
            // expects.
            var geometryString = string.Format(CultureInfo.InvariantCulture,
                             "M{0},{1} C{0},{2} {3},{4} {5},{4} {6},{4} 0,{2} 0,{1}",
                             ActualWidth, curveHeight,
                             ActualHeight*0.95,
                             ActualWidth*0.6,
                             ActualHeight,
                             ActualWidth*0.5,
                             ActualWidth*0.4
            );
            var pathFigureCollection = PathFigureCollectionConverter.ConvertFrom(geometryString) as PathFigureCollection;
            // When the string cannot be parsed, the error is logged and the existing clip is left
            // in place.
            if (pathFigureCollection == null)
            {
                Logger.WriteLineError("{0} can't conveter to PathFigureCollection", geometryString);
                return;
            }
            var geometry = new PathGeometry(pathFigureCollection);
            // Taking the union with the rectangle keeps the full top area visible, and the curve
            // adds the bulge below it.
            TopBorder.Clip = Geometry.Combine(new RectangleGeometry(rect),
                                              geometry,
                                              GeometryCombineMode.Union,
                                              Transform.Identity
                                             );
        }

        private void UpdateCornerRadius()
        {
            // Each top corner shrinks by a quarter of the sum of its two adjoining thicknesses and
            // is clamped at zero. For example, radius 10 with Top 4 and Left 2 gives 10 - 1.5 =
            // 8.5. The bottom corners are always square.
            var reducedTop = (ParentBorderThickness.Top + ParentBorderThickness.Left)/4;
            var reducedTopRight = (ParentBorderThickness.Top + ParentBorderThickness.Right)/4;
            var cornerRadiusTopLeft = ParentBorderCornerRadius.TopLeft - reducedTop;
            var cornerRadiusTopRight = ParentBorderCornerRadius.TopRight - reducedTopRight;
            if (cornerRadiusTopLeft < 0)
            {
                cornerRadiusTopLeft = 0;
            }
            if (cornerRadiusTopRight < 0)
            {
                cornerRadiusTopRight = 0;
            }
            TopBorder.CornerRadius = new CornerRadius(cornerRadiusTopLeft, cornerRadiusTopRight, 0, 0);
        }
    }
}
