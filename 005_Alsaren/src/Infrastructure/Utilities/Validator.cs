/*
 * Extension helpers throw ArgumentNullException for a null value and ArgumentException for a null
 * or empty string, and test whether a list has at least one item.
 */
using System;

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

		/// <summary>
		/// Returns false rather than throwing, both for a null list and for an empty one.
		/// </summary>
		public static Boolean CheckCollectionNotNullOrEmpty<T>(this System.Collections.Generic.IList<T> parameter)
		{
			if (parameter != null && parameter.Count > 0)
			{
				return true;
			}
			return false;
		}

		public static void CheckArgumentStringNotNullOrEmpty(this string parameter, string name)
		{
			if (String.IsNullOrEmpty(parameter))
			{
				throw new ArgumentException(String.Format(System.Globalization.CultureInfo.CurrentCulture, "'{0}' is null or empty", name));
			}
		}

	}
}
