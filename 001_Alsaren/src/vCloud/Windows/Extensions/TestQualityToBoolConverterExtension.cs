/*
 * Gives true only when the bound test quality is Quality.ReadyToTest. Its markup extension returns
 * one shared instance, which is created on the first ProvideValue call because there is no static
 * constructor. ConvertBack throws, so the binding must be one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.Interfaces;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class TestQualityToBoolConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Null until ProvideValue first runs, then reused by later XAML uses.
        /// </summary>
        public static TestQualityToBoolConverterExtension Converter { get; private set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var tmpConverter = Converter;
            if (tmpConverter == null)
            {
                tmpConverter = new TestQualityToBoolConverterExtension();
                Converter = tmpConverter;
            }

            return tmpConverter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value gives false; the enum is matched by its name or numeric text.
            if(Enum.TryParse(value?.ToString(), out Quality quality))
            {

                // Numeric text that is not a defined member still parses; for example, "99"
                // becomes (Quality)99, which is not ReadyToTest, so the result is false.
                return quality == Quality.ReadyToTest;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws if a binding tries to write back.
            throw new NotImplementedException();
        }
    }
}
