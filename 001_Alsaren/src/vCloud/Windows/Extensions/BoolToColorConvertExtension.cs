using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class BoolToColorConvertExtension : MarkupExtension, IValueConverter
    {
        public static BoolToColorConvertExtension Converter { get; private set; }

        static BoolToColorConvertExtension()
        {
            Converter = new BoolToColorConvertExtension();
        }

        /// <summary>
        /// Accepts a bool or its text form, because the value is parsed from ToString. Text that is
        /// not a boolean gives gray.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var color = Colors.Gray;
            if (bool.TryParse(value?.ToString(), out var coverRow))
            {
                // FromRgb sets red, green and blue at full opacity.
                color = coverRow ? Color.FromRgb(0x7A, 0xC4, 0xFE) : Colors.Gray;
            }

            // Bindings to a Color property get the colour itself; any other target, such as a
            // brush property, gets a brush of it.
            return targetType == typeof(Color) ? (object)color : new SolidColorBrush(color);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new BoolToColorConvertExtension());
        }
    }
}
