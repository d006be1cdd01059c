/*
 * Draws one five-pointed star. On every render, OnRender builds a new Canvas holding a Polygon and
 * sets it as the control's Content, filled with SelectedBackground or UnSelectedBackground
 * depending on IsSelected. On Loaded, the control's size is fixed to a square with sides of 2 ×
 * Radius. GetFivePoints places five vertices on a circle of radius Radius centred at (Radius,
 * Radius). It lists them so that each point skips the next vertex around the circle, which traces
 * a star and not a plain pentagon.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// The pentagon control
    /// </summary>
    public class PentagramControl : UserControl
    {
        #region Radius

        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof(int), typeof(PentagramControl),
                new PropertyMetadata(10));

        /// <summary>
        /// PentagramRadius
        /// </summary>
        public int Radius
        {
            // InvalidateVisual runs only when the value is assigned through this CLR setter;
            // values set by SetValue or by a binding do not pass through it.
            get { return (int)GetValue(RadiusProperty); }
            set
            {
                SetValue(RadiusProperty, value);
                InvalidateVisual();
            }
        }

        #endregion

        #region Is Selected

        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(PentagramControl),
                new PropertyMetadata(false));
        /// <summary>
        /// Is the pentagon selected or not
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set
            {
                SetValue(IsSelectedProperty, value);
                InvalidateVisual();
            }
        }

        #endregion

        #region Selected Background

        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty SelectedBackgroundProperty = DependencyProperty.Register(
            "SelectedBackground"
            , typeof(Brush), typeof(PentagramControl), new PropertyMetadata(new SolidColorBrush
            {
                Color = Colors.YellowGreen
            }));

        /// <summary>
        /// The background of the current control when selected.
        /// </summary>
        public Brush SelectedBackground
        {
            get { return (Brush)GetValue(SelectedBackgroundProperty); }
            set { SetValue(SelectedBackgroundProperty, value); }
        }

        #endregion

        #region UnSelected Background

        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty UnSelectedBackgroundProperty = DependencyProperty.Register(
            "UnSelectedBackground"
            , typeof(Brush), typeof(PentagramControl), new PropertyMetadata(new SolidColorBrush
            {
                Color = Colors.DarkGray
            }));

        /// <summary>
        /// The background of the current control when unselected.
        /// </summary>
        public Brush UnSelectedBackground
        {
            get { return (Brush)GetValue(UnSelectedBackgroundProperty); }
            set { SetValue(UnSelectedBackgroundProperty, value); }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of <see cref="PentagramControl"/> class.
        /// </summary>
        public PentagramControl()
        {
            Loaded += Onloaded;
        }

        /// <summary>
        /// Method for processing when load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Onloaded(object sender, RoutedEventArgs e)
        {
            // Example: Radius 10 gives a fixed 20 × 20 box. The size is set only at load, so a
            // later change to Radius does not resize the control.
            MinHeight = Radius * 2;
            MaxHeight = Radius * 2;

            MinWidth = Radius * 2;
            MaxWidth = Radius * 2;
            // A transparent background, unlike a null one, lets the whole square, including the
            // gaps between the points, take mouse hits.
            Background = Brushes.Transparent;
        }

        /// <summary>
        /// 绘制五角星
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            var pointsCollection = GetFivePoints(new Point());
            var panel = new Canvas();
            // The stroke is transparent, so only the fill shows. With the Nonzero rule, the inner
            // pentagon where the path crosses itself is filled as well; EvenOdd would leave it
            // hollow.
            var p = new Polygon
            {
                Points = pointsCollection,
                Stroke = Brushes.Transparent,
                StrokeThickness = 2,
                Fill = IsSelected ? SelectedBackground : UnSelectedBackground,
                FillRule = FillRule.Nonzero
            };
            panel.Children.Add(p);
            Content = panel;
        }

        /// <summary>
        /// Draw pentagonal method
        /// </summary>
        /// <param name="center"></param>
        /// <returns></returns>
        private PointCollection GetFivePoints(Point center)
        {
            // Angles are in radians: 0.1π is 18° and 0.2π is 36°. The top vertex points straight
            // up. The two upper side vertices lie 18° above the horizontal, and the two lower
            // vertices lie 36° either side of straight down.
            int r = Radius;
            var topX = Radius;
            // With the (0, 0) argument passed by OnRender, the top vertex sits at (Radius, 0), on
            // the top edge of the square.
            var topY = center.X;

            var d180Left = r * System.Math.Sin(0.1 * System.Math.PI);
            var d180Top = r * System.Math.Cos(0.1 * System.Math.PI);

            var d72Left = r * System.Math.Sin(0.2 * System.Math.PI);
            var d72Top = r * System.Math.Cos(0.2 * System.Math.PI);

            // Example for Radius 10: the offsets are about 9.51 (cos 18°), 3.09 (sin 18°), 5.88
            // (sin 36°) and 8.09 (cos 36°). This gives vertices near (10, 0), (0.49, 6.91),
            // (19.51, 6.91), (4.12, 18.09) and (15.88, 18.09), all inside the 20 × 20 box.
            var topLeftX = Radius - d180Top;
            var topLeftY = Radius - d180Left;
            var bottomLeftX = Radius - d72Left;
            var bottomLeftY = Radius + d72Top;

            var bottomRightX = Radius + d72Left;
            var topRightX = Radius + d180Top;

            // The order is top, lower-left, upper-right, upper-left, lower-right. The polygon
            // closes back to the top, so each edge is one arm of the star.
            var p1 = new Point(topX, topY);
            var p2 = new Point(bottomLeftX, bottomLeftY);
            var p3 = new Point(topRightX, topLeftY);
            var p4 = new Point(topLeftX, topLeftY);
            var p5 = new Point(bottomRightX, bottomLeftY);
            return new PointCollection(new List<Point>
            {
                p1,
                p2,
                p3,
                p4,
                p5
            });
        }
    }
}
