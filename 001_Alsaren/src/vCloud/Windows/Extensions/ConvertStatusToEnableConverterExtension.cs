/*
 * Converts a state value into a bool that is true only for the Completed state of
 * Carotid3DConvertStates, for enabling a control from XAML. The class is both the markup extension
 * and the converter, and converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels.Carotid3D;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    internal class ConvertStatusToEnableConverterExtension : MarkupExtension, IValueConverter
    {

        public ConvertStatusToEnableConverterExtension Converter
        {
            get;
            private set;
        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new ConvertStatusToEnableConverterExtension());
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Carotid3DConvertStates state;
            // Parsing the ToString text accepts either the enum value itself or its name as a
            // string, and Enum.TryParse also accepts numeric strings. Null, text that does not
            // parse and every other state all give false.
            if (
                value != null &&
                Enum.TryParse(value.ToString(), out state) &&
                state == Carotid3DConvertStates.Completed
               )
            {
                return true;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
