/*
 * Provides a bool converter over the local map acquisition status for XAML bindings. The value is
 * read through its text and parsed into LocalMapAcquistionModeStatus, so both enum values and
 * their names parse. The shared converter is created on the first ProvideValue call and stored in
 * a static property.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class LocalMapAcquisitionModeStatusToBoolConverterExtension : MarkupExtension, IValueConverter
    {
        public static LocalMapAcquisitionModeStatusToBoolConverterExtension Converter { get; private set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Reloading maps to true. A value that does not parse, or a null value, gives
            // false.
            if (Enum.TryParse(value?.ToString(), out LocalMapAcquistionModeStatus status))
            {
                return status == LocalMapAcquistionModeStatus.Reloading;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Converter has no static initializer here, so it stays null until the first XAML use
        /// creates it. Every later use gets that same instance.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new LocalMapAcquisitionModeStatusToBoolConverterExtension());
        }
    }
}
