/*
 * Supplies a converter that yields false for every input.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class EnlargeImageConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// This is an instance property, not a static one, so each markup instance creates and
        /// keeps its own converter on its first ProvideValue call.
        /// </summary>
        public EnlargeImageConverterExtension Converter { get; private set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new EnlargeImageConverterExtension());
        }

        /// <summary>
        /// The value, target type, parameter and culture are all ignored.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
