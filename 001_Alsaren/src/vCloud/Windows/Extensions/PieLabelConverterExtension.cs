/*
 * Builds the text shown on a pie adornment: "Xdata : value" for one chart model, or several such
 * lines when the segment's item is a list of models.
 */
using Syncfusion.UI.Xaml.Charts;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Statistics.Models;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class PieLabelConverterExtension : MarkupExtension, IValueConverter
    {
        public PieLabelConverterExtension Converter
        {
            get;
            private set;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new PieLabelConverterExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ChartAdornment segment1)
            {
                // A single model uses its translated Xdata and the adornment's YData.
                if (segment1.Item is ChartModel)
                {
                    ChartModel tempData = ((ChartSegment)segment1).Item as ChartModel;
                    return string.Format(TranslateHelper.Translate(tempData.Xdata) + " : " + segment1.YData);
                }
                else
                {
                    // Otherwise the item must be a List<object> of ChartModel, and these Xdata
                    // values are not translated.
                    var points = ((ChartSegment)segment1).Item as System.Collections.Generic.List<object>;
                    string value1 = "";
                    for(int i = 0; i < points.Count; i++)
                    {
                        var point = points[i] as ChartModel;
                        value1 += string.Format(point.Xdata + " : " + point.Ydata);
                        // Newlines go only between entries: two points A=1 and B=2 give "A : 1", a
                        // line break, then "B : 2".
                        if (i + 1 != points.Count)
                            value1 += Environment.NewLine;
                    }
                    return value1;
                }
            }
            // Any value that is not a ChartAdornment yields null.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
