/*
 * Supplies a converter from XAML that turns a link-quality number into a Wi-Fi icon image.
 * ProvideValue hands out one cached converter, shared by every binding that uses the extension.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using vCloud.Windows.Helpers;

namespace vCloud.Windows.Views.CartSystem.Network
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class LinkQualityToWifiImageConverterExtension : MarkupExtension
    {
        /// <summary>
        /// It is created on first use and shared by all markup uses, since the converter keeps no
        /// state of its own.
        /// </summary>
        private static LinkQualityToWifiImageConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new LinkQualityToWifiImageConverter());
        }
        /// <summary>
        /// 信号强度值转成Wifi显示图片
        /// </summary>
        private class LinkQualityToWifiImageConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                byte[] wifiIconBytes = null;

                if (value != null)
                {

                    // Integer division buckets the value: 0–24 gives 0, 25–49 gives 1, 50–74 gives
                    // 2, and 75 or more gives 3 or higher. For example, 60 / 25 = 2 selects
                    // "Wifi3", and negative values land in the first branch. int.Parse throws on
                    // text that is not a whole number.
                    var wifiStrength = int.Parse(value.ToString()) / 25;

                    if (wifiStrength <= 0)
                    {
                        wifiIconBytes = LoadImageHelper.LoadImageBytes("Wifi1", false);
                    }
                    else if (wifiStrength <= 1)
                    {
                        wifiIconBytes = LoadImageHelper.LoadImageBytes("Wifi2", false);
                    }
                    else if (wifiStrength <= 2)
                    {
                        wifiIconBytes = LoadImageHelper.LoadImageBytes("Wifi3", false);
                    }
                    else
                    {
                        wifiIconBytes = LoadImageHelper.LoadImageBytes("Wifi4", false);
                    }
                }

                // A null value leaves wifiIconBytes null, and that null is passed to
                // BytesToBitmapSource as is.
                return BitmapSourceHelper.BytesToBitmapSource(wifiIconBytes, "");
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The conversion is one-way only; binding back to the source is refused.
                throw new NotSupportedException();
            }
        }

    }
}
