using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Statistics.Models;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class PieWaterMarkConverterExtension : MarkupExtension, IValueConverter
    {
        public PieWaterMarkConverterExtension Converter
        {
            get;
            private set;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new PieWaterMarkConverterExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects the chart's model collection; a null or other type shows the watermark like
            // an empty one. A non-empty collection hides the watermark with an empty string.
            var temp = value as ObservableCollection<ChartModel> ;
            if (temp != null && temp.Count > 0)
                return "";
            return TranslateHelper.Translate("GetNoData");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
