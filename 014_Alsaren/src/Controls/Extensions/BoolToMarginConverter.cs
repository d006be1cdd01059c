/*
 * Picks a Thickness from application resources using two flags. The bound value chooses between
 * the English and Chinese key sets, and the parameter chooses the indent margin or the plain input
 * margin. The lookup runs on each conversion, so resources replaced later affect new conversions.
 * ProvideValue supplies one shared instance per thread.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Alsaren.Controls.Extensions
{
    /// <summary>
    /// bool to margin value convert;
    /// the value selects the English or the Chinese margin from the Application Current Resources, the parameter selects the Indent Input or the Input margin;
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class BoolToMarginConverter : MarkupExtension, IValueConverter
    {
        [System.ThreadStatic]
        private static BoolToMarginConverter _converter;

        #region MarkupExtension
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new BoolToMarginConverter());
        }
        #endregion

        #region IValueConverter
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Thickness margin;
            // System.Convert.ToBoolean treats null as false and parses strings such as "True", so
            // a parameter written as text in XAML works; other text throws FormatException.
            bool currLang = System.Convert.ToBoolean(value);
            bool isIndent = System.Convert.ToBoolean(parameter);
            if (currLang)
            {
                if (isIndent)
                    margin = (Thickness)Application.Current.Resources["English.NewPatient.IndentInput.Margin"];
                else
                    margin = (Thickness)Application.Current.Resources["English.NewPatient.Input.Margin"];
            }
            else
            {
                if (isIndent)
                    margin = (Thickness)Application.Current.Resources["Chinese.NewPatient.IndentInput.Margin"];
                else
                    margin = (Thickness)Application.Current.Resources["Chinese.NewPatient.Input.Margin"];
            }
            return margin;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
