/*
 * Converts strings to bool, int, double or an enum, and returns the caller's default instead of
 * throwing whenever the text is null, empty or does not parse. PrintConfiguration.FromString
 * relies on this, so a bad stored value falls back to a default rather than failing the whole
 * read.
 */
namespace Alsaren.Modules.PrintModule
{
    internal static class ConvertHelper
    {
        public static bool ToBoolean(this string value, bool defaultValue)
        {
            bool result;
            if (!string.IsNullOrEmpty(value) && bool.TryParse(value, out result))
            {
                return result;
            }
            return defaultValue;
        }
        public static int ToInt32(string value, int defaultValue)
        {
            int result;
            if (!string.IsNullOrEmpty(value) && int.TryParse(value, out result))
            {
                return result;
            }
            return defaultValue;
        }
        public static double ToDouble(this string value, double defaultValue)
        {
            double result;
            if (!string.IsNullOrEmpty(value) && double.TryParse(value, out result))
            {
                return result;
            }
            return defaultValue;
        }
        public static TEnum ToEnum<TEnum>(this string value, TEnum defaultValue) where TEnum : struct
        {
            TEnum result;
            // Enum.TryParse ignores case and also accepts any numeric text, such as "99", even
            // when no member has that value. IsDefined rejects such results and comma-joined
            // combinations, so those also return the default.
            if (!string.IsNullOrEmpty(value) && System.Enum.TryParse(value, true, out result))
            {
                if (System.Enum.IsDefined(typeof(TEnum), result))
                {
                    return result;
                }
            }
            return defaultValue;
        }
    }
}
