/*
 * Shows the CBI analysis window. It registers a one-way converter that formats a number of seconds
 * as minutes and seconds. It builds a CBIAnalysisViewModel around the supplied CBIAnalysisFunction
 * and the ChartView element, and forwards touch manipulation on the chart to that view model. The
 * view model is created on the first GenerateViewModel call that passes a CBIAnalysisFunction, and
 * any manipulation events that arrive before then are ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.Modules.CBI;
using Alsaren.Modules.CBI.View;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CBIMode
{
    /// <summary>
    /// CBIAnalysisView.xaml 的交互逻辑
    /// </summary>
    public partial class CBIAnalysisView : FunctionWindow
    {
        /// <summary>
        /// Turns a positive number of seconds into minutes and seconds, so 75.6 gives "01:15".
        /// Hours are not shown, so 3725 seconds (1 h 2 min 5 s) gives "02:05". ConvertBack throws,
        /// so only one-way bindings can use it.
        /// </summary>
        private class DoubleToTimeSpanConverter : System.Windows.Data.IValueConverter
        {
            #region IValueConverter Members

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value != null && 
                    value != DependencyProperty.UnsetValue)
                {
                    double pressure = System.Convert.ToDouble(value);
                    if (pressure > 0 && 
                        pressure < int.MaxValue)
                    {
                        TimeSpan timeSpan = TimeSpan.FromSeconds(pressure);

                        return timeSpan.ToString(@"mm\:ss");
                    }
                }

                // Null, unset, zero, negative or too-large values return UnsetValue, so the
                // binding uses its fallback or default value instead of text.
                return DependencyProperty.UnsetValue;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            #endregion
        }

        public CBIAnalysisView()
        {
            // Registered before InitializeComponent so that any lookup of this key while the
            // markup loads already finds it.
            Resources["ToTimeSpanConverter"] = new DoubleToTimeSpanConverter();
            InitializeComponent();

            // Must come after InitializeComponent, which assigns the named root element.
            SetSlideRoot(root);
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);

            CBIAnalysisFunction function = dataContext as CBIAnalysisFunction;
            if (function != null)
            {
                CBIAnalysisViewModel viewModel = DataContext as CBIAnalysisViewModel;
                if (viewModel == null)
                {
                    // Created only when no CBIAnalysisViewModel is already the data context, so
                    // repeated calls keep the first one. A dataContext that is not a
                    // CBIAnalysisFunction leaves whatever the base call set.
                    viewModel = new CBIAnalysisViewModel(function, ChartView);

                    DataContext = viewModel;
                }
            }
        }

        private void OnChartViewManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            CBIAnalysisViewModel viewModel = DataContext as CBIAnalysisViewModel;
            if (viewModel != null)
            {
                viewModel.ExecuteManipulationCommand(e);
            }
        }
    }
}
