/*
 * Picks a grid width from a bool. True gives GridLength.Auto, false gives a fallback width string,
 * and a parameter of two numbers separated by ";" replaces both with plain doubles. ProvideValue
 * serves the shared instance from the static Converter property.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class BoolToWidthConverterExtension : MarkupExtension, IValueConverter
    {
        public static BoolToWidthConverterExtension Converter { get; private set; }
        static BoolToWidthConverterExtension () => Converter = new BoolToWidthConverterExtension();

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var converter = Converter;
            if (converter == null)
            {
                converter = new BoolToWidthConverterExtension();
                Converter = converter;
            }
            return converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var defaultValue = "0.3*";
            // A null value returns "0.3*" before the parameter is read, even when a parameter is
            // given.
            if (value == null)
            {
                return defaultValue;
            }

            // Any non-null value must be a boxed bool, because this unboxing cast throws for every
            // other type.
            var isBool = (bool) value;

            if (parameter is string param)
            {
                if (param.Contains(";"))
                {
                    var arr = param.Split(';');
                    // For example, parameter "100;20" gives 100.0 for true and 20.0 for false. If
                    // either half fails to parse, the whole parameter string becomes the fallback
                    // below.
                    if (arr.Length == 2)
                    {
                        //转换值
                        if (double.TryParse(arr[0], out double val) && double.TryParse(arr[1], out double val1))
                        {
                            return isBool ? val : val1;
                        }
                    }
                }

                // A parameter without two numeric halves replaces "0.3*" as the width returned for
                // false, so "2*" with false returns "2*".
                defaultValue = param;
            }


            if (!isBool)
            {
                return defaultValue;
            }

            return GridLength.Auto;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
