/*
 * Argument guards written as extension methods: two of them throw on null or empty input, naming
 * the argument, while CheckCollectionNotNullOrEmpty only returns whether the list holds at least
 * one item.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Alsaren.Infrastructure.Utilities
{
    public static class Validator
    {
        public static void CheckArgumentNotNull(this object parameter, string name)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        public static bool CheckCollectionNotNullOrEmpty<T>(this IList<T> parameter)
        {
            if (parameter != null && parameter.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Throws ArgumentException, not ArgumentNullException, for both null and empty strings.
        /// </summary>
        public static void CheckArgumentStringNotNullOrEmpty(this string parameter, string name)
        {
            if (string.IsNullOrEmpty(parameter))
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.CurrentCulture, "'{0}' is null or empty", name));
            }
        }
    }
}
