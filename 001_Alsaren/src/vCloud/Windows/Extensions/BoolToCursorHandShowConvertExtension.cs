/*
 * Maps a bool to a cursor name for a cursor binding: "Hand" for true and "Arrow" otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class BoolToCursorHandShowConvertExtension : MarkupExtension, IValueConverter
    {
        public static BoolToCursorHandShowConvertExtension Converter { get; private set; }

        static BoolToCursorHandShowConvertExtension()
        {
            Converter = new BoolToCursorHandShowConvertExtension();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Using TryParse means null or non-bool text never throws; it just falls back to the
            // arrow.
            if (bool.TryParse(value?.ToString(), out var result))
            {
                return !result ? @"Arrow" : @"Hand";
            }

            return  @"Arrow";
        }

        /// <summary>
        /// Passes the cursor name back unchanged, not a bool.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// Returns the instance built in the static constructor; the ?? only matters if Converter
        /// was null.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new BoolToCursorHandShowConvertExtension());
        }
    }
}
