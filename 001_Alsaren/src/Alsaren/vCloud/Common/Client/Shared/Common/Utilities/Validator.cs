/*
 * Regex checks of whether a whole string looks like an email address or a mobile number.
 */
using System.Text.RegularExpressions;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Utilities
{
    internal class Validator
    {
        public static bool IsEmail(string source)
        {
            var regex =
                new Regex(
                    "^\\w+([-+.']\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*$",
                    RegexOptions.IgnoreCase);

            return regex.IsMatch(source);
        }

        public static bool IsMobile(string text)
        {
            // Matches exactly 11 digits with a leading 1: the '1', then two digits, then eight.
            var regex = new Regex("^(((1[0-9]{2}))\\d{8})$");

            return regex.IsMatch(text);
        }
    }
}
