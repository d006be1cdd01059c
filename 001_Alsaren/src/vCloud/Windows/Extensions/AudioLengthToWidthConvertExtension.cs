/*
 * Turns a numeric length into a pixel width that starts at 50 and grows by 2 for each unit above
 * 1. ProvideValue gives every XAML use the one instance held in the static Converter property.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class AudioLengthToWidthConvertExtension : MarkupExtension, IValueConverter
    {
        public static AudioLengthToWidthConvertExtension Converter { get; private set; }
        static AudioLengthToWidthConvertExtension() => Converter = new AudioLengthToWidthConvertExtension();

        /// <summary>
        /// Returns the shared Converter rather than this markup instance, so every binding uses the
        /// same object.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var converter = Converter;
            if (converter == null)
            {
                converter = new AudioLengthToWidthConvertExtension();
                Converter = converter;
            }
            return converter;
        }
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Stays 50 when value is null or its text is not an int. For example, length 10 gives
            // 50 + 9 * 2 = 68 and length 0 gives 48. The result is a boxed int.
            var width = 50;

            if (value!=null&&int.TryParse(value.ToString(), out int length))
            {
                width = 50 + (length - 1) * 2;
            }

            return width;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
