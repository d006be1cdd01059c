/*
 * Integer four-sided thickness whose equality compares all four sides, with both Equals overloads
 * and != routed through ==.
 */
using System;

namespace Alsaren.Models.Base.Utilities
{
	public struct Int32Thickness : IEquatable<Int32Thickness>
	{
		public int Bottom
		{
			get;
			set;
		}

		public int Left
		{
			get;
			set;
		}

		public int Right
		{
			get;
			set;
		}

		public int Top
		{
			get;
			set;
		}

		/// <summary>
		/// Never assigned, so it holds the default value with all four sides zero.
		/// </summary>
		public static readonly Int32Thickness Empty;

		public static bool operator !=(Int32Thickness t1, Int32Thickness t2)
		{
			return !(t1 == t2);
		}

		public static bool operator ==(Int32Thickness t1, Int32Thickness t2)
		{
			return t1.Left == t2.Left && t1.Top == t2.Top && t1.Right == t2.Right && t1.Bottom == t2.Bottom;
		}

		public override bool Equals(object obj)
		{
			if (obj is Int32Thickness)
			{
				Int32Thickness int32Thickness = (Int32Thickness)obj;
				return this == int32Thickness;
			}
			return false;
		}

		public bool Equals(Int32Thickness thickness)
		{
			return this == thickness;
		}

		public override int GetHashCode()
		{
			// XOR of the four sides' hashes, so equal values hash alike but swapped sides collide,
			// e.g. Left 1, Top 2 and Left 2, Top 1 give the same hash.
			return Left.GetHashCode() ^ Top.GetHashCode() ^ Right.GetHashCode() ^ Bottom.GetHashCode();
		}

		public override string ToString()
		{
			return $"Left:{Left}, Right:{Right}, Top:{Top}, Bottom:{Bottom}.";
		}
	}
}
