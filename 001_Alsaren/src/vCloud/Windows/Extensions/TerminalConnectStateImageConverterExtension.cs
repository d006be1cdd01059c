/*
 * Turns a terminal connection-state string into a bitmap for binding. Each known state key selects
 * an image name, LoadImageHelper.LoadImageBytes loads that image's bytes, and the
 * BytesToBitmapSource extension converts the bytes. A single converter instance is created on the
 * first use.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using vCloud.Windows.Helpers;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class TerminalConnectStateImageConverterExtension : MarkupExtension
    {
        /// <summary>
        /// Created on the first ProvideValue call and reused.
        /// </summary>
        private static TerminalConnectStateImageConverter _converter;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new TerminalConnectStateImageConverter());
        }

        private class TerminalConnectStateImageConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                byte[] bytes = null;
                if (value is string strValue)
                {
                    // The comparison is exact and case-sensitive, so "remotecontrolconnected"
                    // matches no case.
                    switch (strValue)
                    {
                        case "RemoteControlConnected":
                            bytes = LoadImageHelper.LoadImageBytes("Connected");
                            break;
                        case "RemoteControlDisConnected":
                            bytes = LoadImageHelper.LoadImageBytes("Disconnected");
                            break;
                        case "ConnectingMessage":
                            bytes = LoadImageHelper.LoadImageBytes("Connecting");
                            break;
                    }
                }
                // For an unknown string or a non-string value, bytes is still null, and that null
                // is passed to BytesToBitmapSource.
                return bytes.BytesToBitmapSource();
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
}
