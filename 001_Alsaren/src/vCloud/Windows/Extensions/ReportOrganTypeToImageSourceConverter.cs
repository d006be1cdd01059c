/*
 * Maps a report organ type to a relative image path string for binding. Breast has its own image,
 * Chest and Cardio share one, and other organs and null give an empty string. A static constructor
 * creates the shared instance, and ProvideValue returns it. ConvertBack throws, so only one-way
 * bindings work.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.vCloud.Report.Models;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class ReportOrganTypeToImageSourceConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Shared instance, set by the static constructor and returned by ProvideValue.
        /// </summary>
        public static ReportOrganTypeToImageSourceConverter Converter { get; private set; }

        static ReportOrganTypeToImageSourceConverter()
        {
            Converter = new ReportOrganTypeToImageSourceConverter();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var tmpConverter = Converter;
            // This branch creates an instance only if Converter is null.
            if (tmpConverter == null)
            {
                tmpConverter = new ReportOrganTypeToImageSourceConverter();
                Converter = tmpConverter;
            }

            return tmpConverter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // The value is unboxed to EnumOrgansMirror, so a non-null value of an unrelated
                // type, such as a string, throws InvalidCastException.
                switch ((EnumOrgansMirror) value)
                {
                    case EnumOrgansMirror.Breast:
                        return "../Images/AIBreastReport.png";
                    case EnumOrgansMirror.Chest:
                    // Chest and Cardio fall through to the same image.
                    case EnumOrgansMirror.Cardio:
                        return "../Images/AbdomenReport.png";
                    
                }
            }

            // An empty string is returned for any organ not listed and for null.
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
