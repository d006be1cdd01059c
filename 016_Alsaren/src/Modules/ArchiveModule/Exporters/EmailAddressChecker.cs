using System.Text.RegularExpressions;

namespace Alsaren.Modules.ArchiveModule.Exporters
{
    /// <summary>
    /// Tells whether a text is a mail address: a name, one '@' and a dotted domain, no blanks.
    /// </summary>
    public static class EmailAddressChecker
    {
        private static readonly Regex AddressPattern = new Regex(@"^[^@\s;,]+@[^@\s;,]+\.[^@\s;,.]+$");

        public static bool IsEmailAddressValid(string address)
        {
            return !string.IsNullOrEmpty(address) && AddressPattern.IsMatch(address);
        }
    }
}
