/*
 * Shows content for the Normal live talking mode and hides it for File mode. The bound value is
 * read through its text, so both enum values and matching strings work. A static constructor
 * creates the shared converter that ProvideValue returns.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.vCloud.Protocol.Messages.Client.LiveTalking;

namespace vCloud.Windows.Extensions
{

    class LiveTalkingModeToVisibilityConverterExtention : MarkupExtension, IValueConverter
    {
        public static LiveTalkingModeToVisibilityConverterExtention Converter { get; private set; }
        static LiveTalkingModeToVisibilityConverterExtention()
        {
            Converter = new LiveTalkingModeToVisibilityConverterExtention();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new LiveTalkingModeToVisibilityConverterExtention());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                LiveTalkingMode liveTalkingMode = LiveTalkingMode.Normal;
                // When parsing fails, Enum.TryParse overwrites the variable with the enum's
                // default value, so the Normal assigned above is not kept. The return value of
                // TryParse is ignored.
                Enum.TryParse(value.ToString(), out liveTalkingMode);
                if (liveTalkingMode == LiveTalkingMode.File)
                {
                    return Visibility.Collapsed;
                }
                if (liveTalkingMode == LiveTalkingMode.Normal)
                {
                    return Visibility.Visible;
                }
            }
            // Null, text that does not parse, and modes other than File and Normal give an empty
            // string, not a Visibility value.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
