/*
 * A value converter hides an element when the bound value is Unit.None and shows it for any other
 * unit. Values that are not a Unit, including null, also show it. One static instance is served to
 * every XAML use through ProvideValue.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Presentation.Shell.MeasureModule
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class UnitToVisibilityConverterExtension : MarkupExtension, IValueConverter
    {
        private static UnitToVisibilityConverterExtension _converter;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Unit)
            {
                // Hidden keeps the element's layout space, unlike Collapsed, so neighbouring
                // elements do not move when the unit is None.
                return ((Unit)value == Unit.None || (Unit)value == Unit.None) ? Visibility.Hidden : Visibility.Visible;                
            }

            // Non-Unit input falls back to Visible rather than Hidden.
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new UnitToVisibilityConverterExtension());
        }
    }
}
