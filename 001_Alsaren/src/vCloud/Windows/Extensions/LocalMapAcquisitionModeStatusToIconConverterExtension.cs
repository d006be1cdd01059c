/*
 * Picks the status icon for the local map acquisition status. The bound value's text is parsed
 * into LocalMapAcquistionModeStatus, the matching named image is loaded as bytes through
 * LoadImageHelper, and BytesToBitmapSource turns those bytes into the bound image. ProvideValue
 * creates one shared converter on first use and keeps it in a static property.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using vCloud.Windows.Helpers;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class LocalMapAcquisitionModeStatusToIconConverterExtension : MarkupExtension, IValueConverter
    {
        public static LocalMapAcquisitionModeStatusToIconConverterExtension Converter { get; private set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            byte[] bytes = null;
            // Each status gets its own check: Ready maps to LocalModeReady, Reloading to
            // LocalModeLoading, Success to LocalModeSuccess and SendFail to SendFail. Any other
            // status, or text that does not parse, leaves bytes null, and that null is what
            // BytesToBitmapSource receives.
            if (Enum.TryParse(value.ToString(), out LocalMapAcquistionModeStatus status))
            {
                if (status == LocalMapAcquistionModeStatus.Ready)
                {
                    bytes = LoadImageHelper.LoadImageBytes("LocalModeReady");
                }
                if (status == LocalMapAcquistionModeStatus.Reloading)
                {
                    bytes = LoadImageHelper.LoadImageBytes("LocalModeLoading");
                }
                if (status == LocalMapAcquistionModeStatus.Success)
                {
                    bytes = LoadImageHelper.LoadImageBytes("LocalModeSuccess");
                }
                if (status == LocalMapAcquistionModeStatus.SendFail)
                {
                    bytes = LoadImageHelper.LoadImageBytes("SendFail");
                }
            }
            return bytes.BytesToBitmapSource();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new LocalMapAcquisitionModeStatusToIconConverterExtension());
        }
    }
}
