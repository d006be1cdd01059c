/*
 * Shared converter and markup extension that returns the highlighted or the normal probe-selection
 * text brush from the application resources.
 */
using System;
using System.Windows.Data;

using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;
namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class BoolToForegroundConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Created once by the static constructor and handed out by ProvideValue, so every use in
        /// markup shares this instance.
        /// </summary>
        public static BoolToForegroundConverterExtension Converter { get; private set; }

        static BoolToForegroundConverterExtension()
        {
            Converter = new BoolToForegroundConverterExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new BoolToForegroundConverterExtension());
        }
        #region  IValueConverter 实现

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)

        {

            // Only a boxed bool true picks the highlight brush. False, null and non-bool values
            // such as the string "True" get the normal brush, and the parameter is ignored.
            if (value is bool && (bool)value)

                return Application.Current.Resources["ProbeSelect.TextBlock.Foreground.Highlight"];

            else
                return Application.Current.Resources["ProbeSelect.TextBlock.Foreground"];

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)

        {

            return null;

        }
        #endregion
    }
}
