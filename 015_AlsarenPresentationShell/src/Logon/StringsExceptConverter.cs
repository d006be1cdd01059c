/*
 * Multi-value converter that returns the rest of a user name after what was typed, for
 * autocomplete hints. For example, "Admin" and "ad" match case-insensitively and give "min".
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Alsaren.Presentation.Shell.Logon
{
    public class StringsExceptConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Needs at least two values; a non-string in either slot yields an empty string.
            string userName = values[0] as string;
            string userInput = values[1] as string;

            if (userName != null && userInput != null
                && userName.StartsWith(userInput, StringComparison.OrdinalIgnoreCase))
            {
                return userName.Substring(userInput.Length);
            }

            return String.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Conversion is one-way only.
            throw new NotImplementedException();
        }

        #endregion
    }
}
