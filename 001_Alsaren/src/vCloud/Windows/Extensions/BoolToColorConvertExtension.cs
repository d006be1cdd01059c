using System;
using System.Globalization;
using System.Drawing;
using System.Windows.Data;
using System.Windows.Markup;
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
            if (bool.TryParse(value?.ToString(), out var coverRow))
            {
                // The three-argument FromArgb sets red, green and blue at full opacity.
                return coverRow ? Color.FromArgb(0x7A, 0xC4, 0xFE) : Color.Gray;
            }

            return Color.Gray;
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
