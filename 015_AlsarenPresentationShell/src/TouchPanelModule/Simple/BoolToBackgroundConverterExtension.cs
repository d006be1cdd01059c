/*
 * Shared converter and markup extension that picks a background brush from the application
 * resources according to a Boolean value and a parameter.
 */
using System;
using System.Windows.Data;

using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;
namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class BoolToBackgroundConverterExtension : MarkupExtension, IValueConverter
    {
        public static BoolToBackgroundConverterExtension Converter { get; private set; }

        static BoolToBackgroundConverterExtension()
        {
            Converter = new BoolToBackgroundConverterExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new BoolToBackgroundConverterExtension());
        }
        #region  IValueConverter 实现

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)

        {

            // Only a boxed bool true selects the highlight resources; false, null or any other
            // type selects the normal ones. The parameter must be supplied, since its ToString is
            // called. "0" chooses the probe-selection pair of keys and any other text chooses the
            // SubApp pair, so true with "0" gives Control.RectItem.Dark.BorderBrush.Highlight.
            if (value is bool && (bool)value)
            {
                if (parameter.ToString() == "0") return Application.Current.Resources["Control.RectItem.Dark.BorderBrush.Highlight"];
                else return Application.Current.Resources["SubApp.Background.Highlight"];
            }
            else
            {
                if (parameter.ToString() == "0") return Application.Current.Resources["ProbeSelect.AppButton.Background"];
                else return Application.Current.Resources["SubApp.Background"];
            }

        }

        /// <summary>
        /// Conversion back is not supported in a useful way and always yields null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)

        {

            return null;

        }
        #endregion
    }
}
