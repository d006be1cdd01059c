/*
 * Maps an OperationStatus to a hex color string for binding. Connected and Busy get one color, and
 * everything else gets a second color. The class is its own markup extension: it has no static
 * constructor, so the shared instance is created on the first ProvideValue call. ConvertBack
 * throws, so bindings that use it must be one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using vCloud.Windows.CartSystem.Network.ManagedNetwork;
using OperationStatus = Alsaren.Services.SystemServices.ManagedNetwork.OperationStatus;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class OperatingStatusToColorConvertExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Stays null until ProvideValue first runs, and is then reused.
        /// </summary>
        public static OperatingStatusToColorConvertExtension Converter { get; private set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var tmpConverter = Converter;
            if (tmpConverter == null)
            {
                tmpConverter = new OperatingStatusToColorConvertExtension();
                Converter = tmpConverter;
            }
            return tmpConverter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed OperationStatus; a string such as "Connected" does not
            // match and gets the fallback color.
            if (value is OperationStatus status)
            {
                if (status == OperationStatus.Connected || status == OperationStatus.Busy)
                {
                    return "#7BC3FF";
                }
            }
            // Returned for every other status and for null or values of other types.
            return "#FFA500";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws, so a binding that writes back through this converter fails.
            throw new NotImplementedException();
        }
    }
}
