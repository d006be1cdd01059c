/*
 * A markup-extension converter that picks language-dependent layout values for the new-patient
 * panel from application resources. The bound value says whether English is active, and the
 * parameter selects what to return. Index 0 or 1 gives the width of that column, while 3 returns
 * the whole panel style object rather than a GridLength.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Alsaren.Presentation.Shell.ArchiveModule.Patient
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class NumToWidthConverter : MarkupExtension, IValueConverter
    {
        public static NumToWidthConverter Converter { get; private set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new NumToWidthConverter());
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returned unchanged for any other index, such as 2, so those callers get a
            // default-constructed GridLength.
            GridLength width = new GridLength();
            // System.Convert turns null into false or 0 and parses strings, so a XAML parameter
            // such as "1" selects index 1. A string that is not a boolean or an integer throws.
            bool isEnglish = System.Convert.ToBoolean(value);
            int index = System.Convert.ToInt32(parameter);
            if (index == 0)
            {
                if (isEnglish)
                {
                    // Each of these keys must exist in the application resources as a GridLength,
                    // or the unboxing cast throws.
                    width = (GridLength)Application.Current.Resources["NewPatientPanel.Column0.English.Width"];
                }
                else
                {
                    width = (GridLength)Application.Current.Resources["NewPatientPanel.Column0.Chinese.Width"];
                }
            }
            else if (index == 1)
            {
                if (isEnglish)
                {
                    width = (GridLength)Application.Current.Resources["NewPatientPanel.Column1.English.Width"];
                }
                else
                {
                    width = (GridLength)Application.Current.Resources["NewPatientPanel.Column1.Chinese.Width"];
                }
            }
            else if (index == 3)
            {
                if (isEnglish)
                {
                    return Application.Current.Resources["English.NewPatientPanelStyle"]; 
                }
                else
                {
                    return Application.Current.Resources["Chinese.NewPatientPanelStyle"]; 
                }
            }

            return width;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
