/*
 * Code-behind for a results view that exposes scroll bar visibility and display target as bindable
 * properties. It turns on the curve anchor's adorner once both the control and the anchor are
 * visible, and scrolls both result lists to the end on request.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Presentation.Shell.MeasureModule.Results
{
    /// <summary>
    /// ResultsControl.xaml 的交互逻辑
    /// </summary>
    public partial class ResultsControl : UserControl
    {
        public static readonly DependencyProperty ScrollBarVisibleProperty = DependencyProperty.Register("ScrollBarVisible", typeof(ScrollBarVisibility), typeof(ResultsControl),
            new PropertyMetadata(ScrollBarVisibility.Auto));

        public static readonly DependencyProperty DisplayTargetProperty = DependencyProperty.Register("DisplayTarget", typeof(DisplayTarget), typeof(ResultsControl),
            new PropertyMetadata(DisplayTarget.AutoMeasurement));

        public DisplayTarget DisplayTarget
        {
            get { return (DisplayTarget)GetValue(DisplayTargetProperty); }
            set { SetValue(DisplayTargetProperty, value); }
        }

        public ScrollBarVisibility ScrollBarVisible
        {
            get { return (ScrollBarVisibility)GetValue(ScrollBarVisibleProperty); }
            set { SetValue(ScrollBarVisibleProperty, value); }
        }

        public ResultsControl()
        {
            // Registered before InitializeComponent so the XAML can reach this control through the
            // "ResultsControl" resource key while it loads.
            Resources["ResultsControl"] = this;
            InitializeComponent();
            IsVisibleChanged += OnIsVisibleChanged;
            // Both events feed one check, because either element becoming visible may be the last
            // condition to be met.
            CurveAnchor.IsVisibleChanged += OnIsVisibleChanged;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible && CurveAnchor.IsVisible)
            {
                // This only switches the adorner on; nothing here hides it again.
                CurveAnchor.IsAdornerVisible = true;
            }
        }

        public void ScrollToEnd()
        {
            autoResultsView.ScrollToEnd();
            measureResultView.ScrollToEnd();
        }
    }
}
