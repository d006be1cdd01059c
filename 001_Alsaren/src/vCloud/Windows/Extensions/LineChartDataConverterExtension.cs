/*
 * Converts a collection of chart models into Syncfusion line series, one per chart label, each
 * coloured from a fixed palette. Points are sorted by Xdata and grouped by label. Each series gets
 * top-placed adornment labels and a tooltip template from application resources. The series
 * labelled with the translated "Other" is then moved last. An empty or missing collection gives
 * null instead of an empty series collection.
 */
using Syncfusion.UI.Xaml.Charts;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Statistics.Models;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class LineChartDataConverterExtension : MarkupExtension, IValueConverter
    {
        public LineChartDataConverterExtension Converter
        {
            get;
            private set;
        }

        /// <summary>
        /// Palette indexed by series position; colours repeat when there are more grouped labels
        /// than entries.
        /// </summary>
        System.Collections.Generic.List<string> brushes = new System.Collections.Generic.List<string>{
            "#0CA2FF","#4574FF","#0798FF",
            "#07E5FF","#2FBCFF",
            "#0077FF","#00E4FF",

            "#024E7F","#55809D","#BBE2FC","#416175"};


        /// <summary>
        /// Parses the palette's hex strings into brushes for each series.
        /// </summary>
        BrushConverter brushConverter = new BrushConverter();
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Each extension instance creates its converter on the first call and reuses it
            // afterwards.
            return Converter ?? (Converter = new LineChartDataConverterExtension());
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Replaces the palette's first colour on this converter instance, so the replacement
            // also holds for later conversions.
            if (AppManager.IsVelrilorService)
                brushes[0] = "#0081A4";
            var observer = value as ObservableCollection<ChartModel>;

            var sereies = new ChartSeriesCollection();
            if (observer != null && observer.Count > 0)
            {
                // Series appear in the order their labels first occur in the Xdata-sorted points.
                var lineList = observer.OrderBy(s => s.Xdata).GroupBy(r => r.ChartLabel).Select(r =>
                {
                    var lien = new LineSeries()
                    {
                        XBindingPath = "Xdata",
                        YBindingPath = "Ydata",
                        ItemsSource = r.ToList(),
                        ShowTooltip = true,

                        Label = TranslateHelper.Translate(r.Key),
                        AdornmentsInfo = new ChartAdornmentInfo()
                        {
                            AdornmentsPosition = AdornmentsPosition.Top,
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            ShowLabel = true,
                            LabelTemplate = Application.Current.Resources["LineChartLabelStyle"] as DataTemplate,
                        },
                        TooltipTemplate = Application.Current.Resources["ToolTipLabelTemplate"] as DataTemplate,
                    };

                    return lien;
                }).ToList();

                foreach (var item in lineList)
                {
                    if (lineList.Count == 1)
                        item.VisibilityOnLegend = Visibility.Collapsed;
                    // Colours wrap around the palette: with 11 entries, the twelfth series (index
                    // 11) gets 11 % 11 = 0, the first colour.
                    item.Interior = (Brush)brushConverter.ConvertFromString(brushes[lineList.IndexOf(item) % brushes.Count]);
                    sereies.Add(item);
                }
                // Example: labels A, Other, B become A, B, Other; the move happens after
                // colouring, so each series keeps the colour it was given.
                var index = sereies.FirstOrDefault(r => r.Label == TranslateHelper.Translate("Other"));
                if (index != null)
                    sereies.Move(sereies.IndexOf(index), sereies.Count - 1);


            }
            if (sereies.Count > 0)
                return sereies;
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the value as given; series are not turned back into models.
            return value;
        }
    }
}
