/*
 * Lets a converter itself be supplied through a binding. Used as a multi-value converter, it takes
 * the value to convert, the converter and an optional parameter from the MultiBinding, and
 * delegates to that converter. ProvideValue returns one cached instance per thread.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;

namespace Alsaren.Controls.Extensions
{
    public class ConverterProxyExtension : MarkupExtension, IMultiValueConverter
    {
        #region Fields (1)
        [System.ThreadStatic]
        private static ConverterProxyExtension _converter;
        #endregion

        #region Constructors (1)

        public ConverterProxyExtension()
        {
        }

        #endregion

        #region Methods (2)

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return ConverterProxyExtension._converter ?? (ConverterProxyExtension._converter = new ConverterProxyExtension());
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[1] is the converter. If it is not an IValueConverter, for example when unset,
            // values[0] passes through unchanged. At least two values are required or the indexing
            // throws.
            IValueConverter converter = values[1] as IValueConverter;
            if (null != converter)
            {
                if (values.Length >= 3)
                {
                    // A third binding overrides the static ConverterParameter.
                    parameter = values[2];
                }
                return converter.Convert(values[0], targetType, parameter, culture);
            }
            else
                return values[0];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
