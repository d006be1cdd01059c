/*
 * Turns a report status into display text. It shows a localized generating or generated message,
 * or the status text itself when that is neither empty nor "success".
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.IUS.Common.Utilities;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class AIReportStringToCustomTextConverter : MarkupExtension, IValueConverter
    {
        public static AIReportStringToCustomTextConverter Converter { get; private set; }

        static AIReportStringToCustomTextConverter()
        {
            Converter = new AIReportStringToCustomTextConverter();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new AIReportStringToCustomTextConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                var status = value != null ? value.ToString() : null;
                // An empty status is read as still in progress, the same as null at the end.
                if (string.IsNullOrEmpty(status))
                    return TranslateHelper.Translate("AIReportGenerating");
                // Case-sensitive, so only the exact lowercase text gets the generated message.
                if (status == "success")
                {
                    return TranslateHelper.Translate("AIReportGenerated");
                }
                else
                {
                    // Other text is shown untranslated, so a status such as an error message
                    // reaches the UI as is.
                    return status;
                }
            }
            // Null means there is no status yet, so the generating message is shown.
            return TranslateHelper.Translate("AIReportGenerating");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
