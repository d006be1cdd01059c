/*
 * Shifts each character of a string up by a fixed offset and back again; null, empty or
 * whitespace-only input gives an empty string in both directions.
 */
using System.Linq;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Utilities
{
    internal class EncryptHelper
    {
        /// <summary>
        /// 1.遍历字符串中的每一个字符
        /// 2.把遍历到的字符正数向移动八位。
        /// </summary>
        public static string Encode(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return string.Empty;
            }
            return str.Cast<char>().Aggregate("", (current, t) => current + ((char)(t+10-2)).ToString());
        }

        public static string Decode(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return string.Empty;
            }

            // Subtracts the same 8 that Encode adds, so 'I' (73) goes back to 'A' (65).
            return str.Cast<char>().Aggregate("", (current, t) => current + ((char)(t-10+2)).ToString());
        }
    }
}
