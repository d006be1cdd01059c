/*
 * Turns an item count and a per-column capacity into the number of columns needed, rounding up and
 * never returning less than one. ProvideValue returns one cached instance per thread.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Globalization;

namespace Alsaren.Controls.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class CountToColumsConverterExtension : MarkupExtension, IValueConverter
    {
        #region Fields (1)
        [System.ThreadStatic]
        private static CountToColumsConverterExtension _converter;
        #endregion

        #region MarkupExtension
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return CountToColumsConverterExtension._converter ?? (CountToColumsConverterExtension._converter = new CountToColumsConverterExtension());
        }
        #endregion

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int count = (int)value;
            // The parameter is parsed from its string form, so it may be a number or text. Values
            // below 1 are raised to 1 so the division never divides by zero.
            int p = int.Parse(parameter.ToString());
            if (p < 1)
            {
                p = 1;
            }
            // Integer ceiling division: count 7 with p 3 gives (7 + 2) / 3 = 3. Count 0 gives 0,
            // which the next line lifts to 1.
            int result = (count + p - 1) / p;
            return result < 1 ? 1 : result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
