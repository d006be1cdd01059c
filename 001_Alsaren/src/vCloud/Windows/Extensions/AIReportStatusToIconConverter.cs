/*
 * Picks a report icon path from a report status value: one image for success and another for every
 * other non-empty status.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class AIReportStatusToIconConverter : MarkupExtension, IValueConverter
    {
        public static AIReportStatusToIconConverter Converter { get; private set; }

        static AIReportStatusToIconConverter()
        {
            Converter = new AIReportStatusToIconConverter();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new AIReportStatusToIconConverter());
        }
       
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                var status = value != null ? value.ToString() : null;
                if (string.IsNullOrEmpty(status))
                    return "";
                // This is an exact, case-sensitive match on the status text, so "Success" or
                // "success " would get the failed icon.
                if (status == "success")
                {
                    return "../../Resources/Images/ReportGenerated.png";
                }
                else
                {
                    // Any non-empty status other than "success" counts as failure, for example an
                    // error message string.
                    return "../../Resources/Images/ReportFailed.png";
                }
            }
            // A null status gives no icon path, the same as an empty one.
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
