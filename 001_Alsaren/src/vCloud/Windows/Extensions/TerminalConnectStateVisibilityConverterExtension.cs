/*
 * Decides whether a label or a button is visible for a terminal connection state. The bound value
 * is the state string, and the converter parameter names the element, "Label" or "Button". A
 * single converter instance is created on the first use and reused.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class TerminalConnectStateVisibilityConverterExtension : MarkupExtension
    {
        private static TerminalConnectStateVisibilityConverter _converter;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new TerminalConnectStateVisibilityConverter());
        }

        private class TerminalConnectStateVisibilityConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Both the value and the parameter must be strings; otherwise the element is
                // collapsed.
                if (value is string strValue && parameter is string parameterValue)
                {
                    switch (strValue)
                    {
                        case "RemoteControlConnected":
                        case "ConnectingMessage":
                            // Connected or connecting shows the label. For example,
                            // "ConnectingMessage" with parameter "Label" gives Visible, and with
                            // "Button" gives Collapsed.
                            return parameterValue == "Label" ? Visibility.Visible : Visibility.Collapsed;

                        case "RemoteControlDisConnected":
                            // A disconnected state shows only the button, so the label and the
                            // button are never visible at the same time.
                            return parameterValue == "Button" ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
                // Unknown states, and parameters other than "Label" or "Button", collapse the
                // element.
                return Visibility.Collapsed;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
}
