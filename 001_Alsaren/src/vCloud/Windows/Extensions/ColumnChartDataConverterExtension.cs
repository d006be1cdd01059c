/*
 * Converts a collection of chart models into Syncfusion column series, one per chart label, for a
 * chart bound in XAML. Points are sorted by Xdata and grouped by label. Each group becomes a
 * series with centred adornment labels and a tooltip template from application resources. The
 * series labelled with the translated "Other" is then moved last, and an empty result gives null.
 */
using Syncfusion.UI.Xaml.Charts;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Statistics.Models;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class ColumnChartDataConverterExtension : MarkupExtension, IValueConverter
    {
        public ColumnChartDataConverterExtension Converter
        {
            get;
            private set;
        }
        /// <summary>
        /// Each extension instance creates its converter on the first call and returns that same
        /// object on later calls.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new ColumnChartDataConverterExtension());
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Same grouping as the line chart but without a palette, so columns take the chart's
            // default colours; a null value gives null like an empty collection.
            var observer = value as ObservableCollection<ChartModel>;

            var sereies = new ChartSeriesCollection();
            if (observer != null && observer.Count > 0)
            {
                // GroupBy keeps the order in which labels first appear in the sorted points, so
                // series follow the smallest Xdata of each label and each series' points stay
                // sorted by Xdata.
                var lineList = observer.OrderBy(s => s.Xdata).GroupBy(r => r.ChartLabel).Select(r =>
                {
                    ColumnSeries column = new ColumnSeries()
                    {
                        XBindingPath = "Xdata",
                        YBindingPath = "Ydata",
                        ItemsSource = r.ToList(),
                        ShowTooltip = true,
                        Label = TranslateHelper.Translate(r.Key),
                        AdornmentsInfo = new ChartAdornmentInfo()
                        {
                            AdornmentsPosition = AdornmentsPosition.Center,
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            ShowLabel = true,
                            LabelTemplate = Application.Current.Resources["ColumnChartLabelStyle"] as DataTemplate,
                        },
                        TooltipTemplate = Application.Current.Resources["ToolTipLabelTemplate"] as DataTemplate,
                    };

                    return column;
                }).ToList();

                foreach (var item in lineList)
                {
                    // A lone series is kept off the legend.
                    if (lineList.Count == 1)
                        item.VisibilityOnLegend = Visibility.Collapsed;
                    sereies.Add(item);
                }
                // Example: series labelled A, Other, B end up as A, B, Other. The label is
                // compared with the translated key, so it must match what TranslateHelper returned
                // when the series were built.
                var index = sereies.FirstOrDefault(r => r.Label == TranslateHelper.Translate("Other"));
                if (index != null)
                    sereies.Move(sereies.IndexOf(index), sereies.Count - 1);


            }
            if (sereies.Count > 0)
                return sereies;
            return null;
        }

        /// <summary>
        /// Hands the value back unchanged and does not rebuild models from series.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
