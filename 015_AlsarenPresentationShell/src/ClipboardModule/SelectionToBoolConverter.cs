/*
 * Multi-value converter that returns true only when given exactly two booleans where the first is
 * false and the second is true, meaning not selected and mouse over.
 */
using System;
using System.Windows.Data;

namespace Alsaren.Presentation.Shell.ClipboardModule
{
    class SelectionToBoolConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length == 2)
            {
                // If either value is not a bool, for example an unset value, the cast throws, the
                // exception is ignored, and false is returned.
                try
                {
                    bool selected = (bool)values[0];
                    bool mouseOver = (bool)values[1];
                    return !selected & mouseOver;
                }
                catch
                {
                }
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
