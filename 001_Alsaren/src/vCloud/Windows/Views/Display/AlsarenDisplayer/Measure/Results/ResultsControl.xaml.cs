/*
 * A results view with bindable scroll bar visibility and display target, which turns on
 * CurveAnchor's adorner once both this control and CurveAnchor are visible.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.Results
{
    /// <summary>
    /// Interaction logic for ResultsControl.xaml
    /// </summary>
    public partial class ResultsControl : UserControl
    {
        public static readonly DependencyProperty ScrollBarVisibleProperty =
            DependencyProperty.Register("ScrollBarVisible", typeof(ScrollBarVisibility), typeof(ResultsControl), new PropertyMetadata(ScrollBarVisibility.Auto));
        public ScrollBarVisibility ScrollBarVisible
        {
            get => (ScrollBarVisibility)GetValue(ScrollBarVisibleProperty);
            set => SetValue(ScrollBarVisibleProperty, value);
        }

        public static readonly DependencyProperty DisplayTargetProperty =
            DependencyProperty.Register("DisplayTarget", typeof(Alsaren.Infrastructure.Enums.DisplayTarget), typeof(ResultsControl),
                new PropertyMetadata(Alsaren.Infrastructure.Enums.DisplayTarget.Main));
        public Alsaren.Infrastructure.Enums.DisplayTarget DisplayTarget
        {
            get => (Alsaren.Infrastructure.Enums.DisplayTarget)GetValue(DisplayTargetProperty);
            set => SetValue(DisplayTargetProperty, value);
        }

        public ResultsControl()
        {
            // Stored under the "ResultsControl" key before the XAML loads, so resource lookups
            // made during loading can find this control.
            Resources["ResultsControl"] = this;
            InitializeComponent();

            IsVisibleChanged += OnIsVisibleChanged;
            // Both visibility events share one handler, so the adorner is enabled whichever of the
            // two becomes visible last.
            CurveAnchor.IsVisibleChanged += OnIsVisibleChanged;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The adorner is only ever switched on here; hiding either element does not switch it
            // off.
            if (IsVisible && CurveAnchor.IsVisible)
                CurveAnchor.IsAdornerVisible = true;
        }

        public void ScrollToEnd()
        {
            // Forwards to the named results view so callers can scroll it without reaching into
            // the XAML.
            measureResultView.ScrollToEnd();
        }
    }
}
