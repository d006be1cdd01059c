/*
 * Turns an item count and a per-row capacity into the number of rows needed, rounding up. Unlike
 * the column converter it does no clamping and can return 0. ProvideValue returns one cached
 * instance per thread.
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
    public class CountToRowsConverterExtension : MarkupExtension, IValueConverter
    {
        #region Fields (1)
        [System.ThreadStatic]
        private static CountToRowsConverterExtension _converter;
        #endregion

        #region MarkupExtension
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return CountToRowsConverterExtension._converter ?? (CountToRowsConverterExtension._converter = new CountToRowsConverterExtension());
        }
        #endregion

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int count = (int)value;
            // The parameter must parse to a nonzero int, since zero makes the modulo throw
            // DivideByZeroException.
            int p =int.Parse( parameter.ToString());
            // Count 7 with p 3 leaves remainder 1, so 7 / 3 + 1 = 3. Count 6 gives exactly 2, and
            // count 0 gives 0.
            if (count % p == 0)
                return count / p;
            else
                return count / p + 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
