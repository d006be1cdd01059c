/*
 * A busy overlay that starts collapsed and exposes a circle diameter, caption text and caption
 * colour as dependency properties. IsActive turns a boolean into Visibility. The visibility-change
 * handler begins the "ProgressAnimation" storyboard when the control becomes visible and stops it
 * when it is hidden. A TextColor string is parsed into a solid brush on the Txt element.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// Interaction logic for BusyIndicator.xaml
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public partial class BusyIndicator : UserControl
    {
        /// <summary>
        /// Registered as int with a default of 120, so any value set must be an int or the property
        /// system rejects it.
        /// </summary>
        public static readonly DependencyProperty CircleDiameterProperty = 
            DependencyProperty.Register("CircleDiameter", typeof(int), typeof(BusyIndicator), new PropertyMetadata(120));

        public int CircleDiameter
        {
            get => (int)GetValue(CircleDiameterProperty);
            set => SetValue(CircleDiameterProperty, value);
        }

        /// <summary>
        /// No default value is given, so Text is null until it is set.
        /// </summary>
        public static readonly DependencyProperty TextProperty = 
            DependencyProperty.Register("Text", typeof(string), typeof(BusyIndicator), new PropertyMetadata());
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Only a change callback is supplied and the default is null, so the callback first runs
        /// when TextColor is first set.
        /// </summary>
        public static readonly DependencyProperty TextColorProperty = DependencyProperty.Register("TextColor",
            typeof(string), typeof(BusyIndicator), new PropertyMetadata(OnTextColorChanged));

        public string TextColor
        {
            get => (string)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        /// <summary>
        /// Shows the indicator (true) or collapses it (false), as the video previews turn it on and off.
        /// </summary>
        public bool IsActive
        {
            // Only Visible reads as true; Hidden and Collapsed both read as false.
            get => Visibility == Visibility.Visible;
            // Collapsed rather than Hidden, so an inactive indicator takes no layout space.
            set => Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        private readonly Storyboard _sb;
        public BusyIndicator()
        {
            InitializeComponent();
            // The storyboard is looked up once, after InitializeComponent; FindResource throws if
            // the key cannot be found.
            _sb = (Storyboard)FindResource("ProgressAnimation");
            // Starts collapsed, so the indicator appears only after IsActive is set to true.
            Visibility = Visibility.Collapsed;
        }

        private static void OnTextColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BusyIndicator element)
            {
                // Accepts named colours or hex ARGB strings, for example "#80FFFFFF" gives
                // half-transparent white; a string that cannot be parsed throws here.
                var color = (Color)ColorConverter.ConvertFromString((string)e.NewValue);
                element.Txt.Foreground = new SolidColorBrush(color);
            }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                _sb.Begin();
            }
            else
            {
                // Stop, unlike Pause, ends the storyboard's clocks, so the animated values no
                // longer apply.
                _sb.Stop();
            }
        }
    }
}
