/*
 * Maps a statistics type value to Visibility by comparing its text with the ConverterParameter.
 * Two parameter words are special: OnlyRemoteDiagnosisQC shows the element only for
 * RemoteDiagnosisQC, and NotRemoteDiagnosisQC shows it for every other value. With any other
 * parameter, the value's text must equal the parameter exactly.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class DataStatisticsTypeToVisibilityConverterExtension : MarkupExtension, IValueConverter
    {

        public DataStatisticsTypeToVisibilityConverterExtension Converter { get; private set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Converter is an instance property, so each instance that XAML creates builds and
            // keeps its own second converter rather than sharing one.
            return Converter ?? (Converter = new DataStatisticsTypeToVisibilityConverterExtension());
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ("OnlyRemoteDiagnosisQC" == parameter.ToString())
            {
                return value.ToString() == "RemoteDiagnosisQC" ? Visibility.Visible : Visibility.Collapsed;
            }
            else if ("NotRemoteDiagnosisQC" == parameter.ToString())
            {
                return value.ToString() != "RemoteDiagnosisQC" ? Visibility.Visible : Visibility.Collapsed;
            }
            // Example: value Day with parameter Day gives Visible, and with parameter Week gives
            // Collapsed. The string comparison is ordinal and case-sensitive.
            return value.ToString() == parameter.ToString() ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
