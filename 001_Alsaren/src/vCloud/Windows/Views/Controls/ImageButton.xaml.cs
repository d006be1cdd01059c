/*
 * A Button subclass that adds dependency properties for an image (source, width, height, stretch),
 * an orientation, a text margin, a corner radius, and "active" background, border brush and border
 * thickness. The class holds these values and calls InitializeComponent, and nothing else. No code
 * in it reads the values, so they take effect only through bindings against them. Each property
 * follows the same pattern: a static registration with a default, and a CLR wrapper that goes
 * through GetValue and SetValue.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// ImageButton.xaml 的交互逻辑
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]

    public partial class ImageButton : Button
    {
        /// <summary>
        /// Defaults to Uniform, which scales content to fit while keeping its aspect ratio.
        /// </summary>
        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register("Stretch", typeof(Stretch), typeof(ImageButton), new PropertyMetadata(Stretch.Uniform));
        public Stretch Stretch
        {
            get => (Stretch)GetValue(StretchProperty);
            set => SetValue(StretchProperty, value);
        }

        /// <summary>
        /// Defaults to Horizontal when no value is set.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(ImageButton), new PropertyMetadata(Orientation.Horizontal));
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Thickness(4, 0, 0, 0) is left, top, right, bottom, so the default is a 4-unit left
        /// margin and nothing else.
        /// </summary>
        public static readonly DependencyProperty TextMarginProperty = 
            DependencyProperty.Register("TextMargin", typeof(Thickness), typeof(ImageButton), new PropertyMetadata(new Thickness(4, 0, 0, 0)));
        public Thickness TextMargin
        {
            get { return (Thickness)GetValue(TextMarginProperty); }
            set { SetValue(TextMarginProperty, value); }
        }

        /// <summary>
        /// A default CornerRadius has all four radii at zero, which gives square corners.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(ImageButton), new PropertyMetadata(new CornerRadius()));
        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// No default is given, so ImageSource is null until it is set.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata());

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        /// <summary>
        /// Both image dimensions default to 48.0. The literal must be a double, because an int
        /// default would fail registration against typeof(double).
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register("ImageWidth", typeof(double), typeof(ImageButton), new PropertyMetadata(48.0));

        public double ImageWidth
        {
            get => (double)GetValue(ImageWidthProperty);
            set => SetValue(ImageWidthProperty, value);
        }

        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register("ImageHeight", typeof(double), typeof(ImageButton), new PropertyMetadata(48.0));

        public double ImageHeight
        {
            get => (double)GetValue(ImageHeightProperty);
            set => SetValue(ImageHeightProperty, value);
        }

        /// <summary>
        /// The default brush is created once at registration and shared by every ImageButton that
        /// does not set its own. ActiveBorderBrush works the same way.
        /// </summary>
        public static readonly DependencyProperty ActiveBackgroundProperty =
            DependencyProperty.Register("ActiveBackground", typeof(SolidColorBrush), typeof(ImageButton), new PropertyMetadata(new SolidColorBrush(Colors.Transparent)));
        public SolidColorBrush ActiveBackground
        {
            get => (SolidColorBrush)GetValue(ActiveBackgroundProperty);
            set => SetValue(ActiveBackgroundProperty, value);
        }

        public static readonly DependencyProperty ActiveBorderBrushProperty =
            DependencyProperty.Register("ActiveBorderBrush", typeof(SolidColorBrush), typeof(ImageButton), new PropertyMetadata(new SolidColorBrush(Colors.Transparent)));
        public SolidColorBrush ActiveBorderBrush
        {
            get => (SolidColorBrush)GetValue(ActiveBorderBrushProperty);
            set => SetValue(ActiveBorderBrushProperty, value);
        }

        /// <summary>
        /// A default Thickness is zero on all four sides, so by default no active border is drawn.
        /// </summary>
        public static readonly DependencyProperty ActiveBorderThicknessProperty =
            DependencyProperty.Register("ActiveBorderThickness", typeof(Thickness), typeof(ImageButton), new PropertyMetadata(new Thickness()));
        public Thickness ActiveBorderThickness
        {
            get => (Thickness)GetValue(ActiveBorderThicknessProperty);
            set => SetValue(ActiveBorderThicknessProperty, value);
        }

        public ImageButton()
        {
            InitializeComponent();
        }
    }
}
