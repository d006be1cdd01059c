/*
 * Maps a live video status, given as anything whose text names a LiveStatus member, to a
 * translated label. Statuses without a label give an empty string. ProvideValue serves one static
 * instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Push.Configuration;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class LiveVideoStatusToTextExtension : MarkupExtension, IValueConverter
    {
        public static LiveVideoStatusToTextExtension Converter { get; private set; }
        static LiveVideoStatusToTextExtension () => Converter = new LiveVideoStatusToTextExtension();

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var converter = Converter;
            if (converter == null)
            {
                converter = new LiveVideoStatusToTextExtension();
                Converter = converter;
            }
            return converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (value != null)
            {
                // Starts at default(LiveStatus), the enum's zero value, and stays there when
                // parsing fails, so unparsable text is switched on as that value.
                var status = default(LiveStatus);
                // Enum.TryParse also accepts numeric text and, in this overload, is
                // case-sensitive. So "2" parses to the value 2, while a member name in other
                // casing fails.
                Enum.TryParse(value.ToString(), out status);
                switch (status)
                {
                    case LiveStatus.Failed:
                        return TranslateHelper.Translate("ConnectingFailed");

                    case LiveStatus.NoMediaDataRecieved:
                        return TranslateHelper.Translate("NoMediaDataRecieved");

                    case LiveStatus.Connecting:
                        return TranslateHelper.Translate("Connecting");
                    // Projection, stopping, released and connected all show the same Connecting
                    // text as an actual connection attempt.
                    case LiveStatus.SendingProjection://录屏
                    case LiveStatus.Stopping:
                    case LiveStatus.Released:
                        return TranslateHelper.Translate("Connecting");
                    case LiveStatus.Connected:
                        return TranslateHelper.Translate("Connecting");

                    // Reset, and any status not listed, shows nothing.
                    case LiveStatus.Reset:
                        return string.Empty;


                    default:
                        return string.Empty;
                }
            }

            // A null value also gives an empty string.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
