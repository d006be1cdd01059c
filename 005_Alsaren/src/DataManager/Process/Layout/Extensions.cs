/*
 * Helpers for the layout loader. They find the index of the value closest to a target, and read
 * typed XML attributes with a fallback default. The layout classes use GetAttributeValue to turn
 * attribute text into strings, doubles and enum values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Alsaren.Utilities;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.DataManager.Process.Layout
{
    public static class Extensions
    {
        /// <summary>
        /// Returns the first index whose distance is within 1e-06 of the smallest distance, so ties
        /// go to the earliest. For example, {1, 4, 6} with target 5 gives distances {4, 1, 1} and
        /// index 1. An empty sequence makes Min throw.
        /// </summary>
        public static int GetNearestIndex(this IEnumerable<double> values, double target)
        {
            var errorList = values.Select(value => Math.Abs(value - target)).ToList();
            var minError = errorList.Min();
            return errorList.FindIndex(error => NumericTools.AlmostEquals(error, minError, 1e-06));
        }

        private static T ToEnum<T>(this string value, bool ignoreCase = true)
        {
            return (T) Enum.Parse(typeof (T), value, ignoreCase);
        }

        public static T GetAttributeValue<T>(this XElement element, string key, T defaultValue, bool isEnum = false)
        {
            var attribute = element.Attribute(key);
            if (attribute == null)
            {
                return defaultValue;
            }
            var valueText = attribute.Value;
            if (string.IsNullOrEmpty(valueText))
            {
                return defaultValue;
            }
            var type = typeof(T);
            if (isEnum)
            {
                return valueText.ToEnum<T>();
            }
            // Non-string targets are converted with the invariant culture, so "0.5" parses the
            // same everywhere. A Nullable<T> is converted to its underlying type first.
            if (!(valueText is T))
            {
                type = Nullable.GetUnderlyingType(type) ?? type;
                return (T)Convert.ChangeType(valueText, type, CultureInfo.InvariantCulture);
            }
            return (T)(object)valueText;
        }
    }
}
