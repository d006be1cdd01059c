/*
 * Builds an image from a multi-binding. The first byte array among the bound values, together with
 * the first string found, is passed to BitmapSourceHelper.BytesToBitmapSource. ProvideValue serves
 * the one static instance.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IMultiValueConverter))]
    public class BytesToImageSourceWithParamConvertExtension : MarkupExtension, IMultiValueConverter
    {
        public static BytesToImageSourceWithParamConvertExtension Converter { get; private set; }
        static BytesToImageSourceWithParamConvertExtension ()=> Converter = new BytesToImageSourceWithParamConvertExtension();

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var converter = Converter;
            if (converter == null)
            {
                converter = new BytesToImageSourceWithParamConvertExtension();
                Converter = converter;
            }
            return converter;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Values are picked by type rather than position, so binding order does not matter.
            // strParam is null when no bound value is a string.
            var bytesParam = values.FirstOrDefault(c => c is byte[]) as byte[];
            var strParam = values.FirstOrDefault(c => c is string) as string;

            if (bytesParam != null)
            {
                return Helpers.BitmapSourceHelper.BytesToBitmapSource(bytesParam, strParam);
            }

            // Without a byte array, the input array itself is returned unchanged.
            return values;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
