/*
 * Turns a bound flag into Visibility for a terminal live view. The view shows only when the flag
 * is true and more than two displays are attached, counted through Windows Forms
 * Screen.AllScreens. ToBool accepts a Visibility or any value whose text parses as a bool, and
 * ConvertBack maps Visible back to true.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Forms;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class OpenTerminalLiveToVisibilityConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// ThreadStatic gives each thread its own lazily created instance, so the Converter getter
        /// returns the same converter on repeated calls from the UI thread.
        /// </summary>
        [ThreadStatic]
        static OpenTerminalLiveToVisibilityConverterExtension _converter;

        public static OpenTerminalLiveToVisibilityConverterExtension Converter
        {
            get { return _converter ?? (_converter = new OpenTerminalLiveToVisibilityConverterExtension()); }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //显示值
            bool dataVal = ToBool(value);
            if (dataVal == true)
            {
                Screen[] sc = Screen.AllScreens;  /* 获取显示设备列表 */
                Screen s = sc.FirstOrDefault();
                // Screens are counted on every conversion, so a change in attached displays is
                // seen only when the binding updates. Example: with two screens a true flag still
                // gives Collapsed, and with three screens it gives Visible.
                if (sc.Count() <= 2)
                {
                    dataVal = false;
                }
            }
            return dataVal ? Visibility.Visible : Visibility.Collapsed;
        }
 
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The incoming value is expected to be a Visibility. Hidden and Collapsed both come
            // back as false.
            return ((Visibility)value) ==Visibility.Visible;
        }

        bool ToBool(object value)
        {
            bool result = false;
            if (value != null)
            {
                if (value is Visibility)
                {
                    result=(Visibility)value == Visibility.Visible;
                }
                else
                {
                    string strVale = value.ToString();
                    /* 空字符串或Null返回False */
                    if ((string.IsNullOrEmpty(strVale) || !bool.TryParse(strVale, out result)))
                    {
                        result = false;
                    }
                }
            }
            return result;
        }

    }
}
