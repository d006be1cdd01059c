/*
 * Binds a RecordFilterType to a bool in both directions, with true meaning MyReport. The parameter
 * "Revert" inverts the mapping both ways.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class RecordFilterTypeToBoolConvertExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Static and set by the static constructor before any use, so ProvideValue returns this
        /// one shared instance.
        /// </summary>
        public static RecordFilterTypeToBoolConvertExtension Converter { get; private set; }

        /// <summary>
        /// ctor
        /// </summary>
        static RecordFilterTypeToBoolConvertExtension()
        {
            Converter = new RecordFilterTypeToBoolConvertExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new RecordFilterTypeToBoolConvertExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null gives false even when Revert is asked for.
            if (value == null)
            {
                return false;
            }
            var revert = parameter != null && parameter.ToString() == "Revert";//反转
            RecordFilterType status;
            // For example, MyReport with no parameter gives true, MyReport with "Revert" gives
            // false, and AllReport with "Revert" gives true.
            if (Enum.TryParse(value.ToString(), out status) && status == RecordFilterType.MyReport)
            {
                return revert ? false : true;
            }
            return revert ? true : false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null maps to AllReport whether or not Revert is set.
            if (value == null)
            {
                return RecordFilterType.AllReport;
            }
            var revert = parameter != null && parameter.ToString() == "Revert";//反转
            bool isMyReport;
            // True, or the text "True", maps to MyReport, or to AllReport with Revert. False, or
            // text that is not a bool, maps the other way.
            if (bool.TryParse(value.ToString(), out isMyReport) && isMyReport)
            {
                return revert ? RecordFilterType.AllReport : RecordFilterType.MyReport;
            }
            return revert ? RecordFilterType.MyReport : RecordFilterType.AllReport;
        }
    }
}
