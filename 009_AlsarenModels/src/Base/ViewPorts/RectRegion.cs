/*
 * Rectangle of double edges with derived size and corner points and edge-wise value equality,
 * assignable only in its constructors. It is built either from an origin and size, where a
 * negative size collapses to zero, or from two corners taken as given.
 */
using System;
using Alsaren.DataTypes;
using Alsaren.Infrastructure;

namespace Alsaren.Models.Base.ViewPorts
{
	public struct RectRegion
	{
		public double Left
		{
			get;
			private set;
		}

		public double Right
		{
			get;
			private set;
		}

		public double Top
		{
			get;
			private set;
		}

		public double Bottom
		{
			get;
			private set;
		}

		public double Width
		{
			get
			{
				// Absolute difference, so a region built from corners with Right below Left still
				// reports a positive width.
				return Math.Abs(Right - Left);
			}
		}

		public double Height
		{
			get
			{
				return Math.Abs(Bottom - Top);
			}
		}

		public DPoint TopLeft
		{
			get
			{
				return new DPoint(Left, Top);
			}
		}

		public DPoint TopRight
		{
			get
			{
				return new DPoint(Right, Top);
			}
		}

		public DPoint BottomLeft
		{
			get
			{
				return new DPoint(Left, Bottom);
			}
		}

		public DPoint BottomRight
		{
			get
			{
				return new DPoint(Right, Bottom);
			}
		}

		public static bool operator ==(RectRegion rect1, RectRegion rect2)
		{
			return rect1.Left == rect2.Left && rect1.Right == rect2.Right && rect1.Bottom == rect2.Bottom && rect1.Top == rect2.Top;
		}

		public static bool operator !=(RectRegion rect1, RectRegion rect2)
		{
			return !(rect1 == rect2);
		}

		public static bool Equals(RectRegion rect1, RectRegion rect2)
		{
			return rect1.Left == rect2.Left && rect1.Right == rect2.Right && rect1.Bottom == rect2.Bottom && rect1.Top == rect2.Top;
		}

		public override bool Equals(object o)
		{
			if (o == null || !(o is RectRegion))
			{
				return false;
			}
			else
			{
				RectRegion b = (RectRegion)o;
				return Equals(this, b);
			}
		}

		public bool Equals(RectRegion value)
		{
			return Equals(this, value);
		}

		public override int GetHashCode()
		{
			// XOR of edge hashes, so regions with swapped edge values hash alike.
			return Left.GetHashCode() ^ Right.GetHashCode() ^ Top.GetHashCode() ^ Bottom.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format("left:{0},right:{1},top:{2},bottom:{3}", Left, Right, Top, Bottom);
		}

		public RectRegion(double x, double y, double width, double height)
		{
			// The struct must be fully assigned before its auto-property setters may be called.
			this = default(RectRegion);
			// A negative width or height is logged and both are zeroed, e.g. (10, 20, -5, 8) gives
			// a zero-size region at (10, 20).
			if (width < 0.0 || height < 0.0)
			{
				Logger.WriteLineError("Size_WidthAndHeightCannotBeNegative({0},{1},{2},{3})", x, y, width, height);
				width = (height = 0.0);
			}
			Left = x;
			Top = y;
			Right = Left + width;
			Bottom = Top + height;
		}

		/// <summary>
		/// No ordering check, so flipped corners keep Left greater than Right while Width and
		/// Height stay positive.
		/// </summary>
		public RectRegion(DPoint topLeft, DPoint bottomRight)
		{
			this = default(RectRegion);
			Left = topLeft.X;
			Top = topLeft.Y;
			Right = bottomRight.X;
			Bottom = bottomRight.Y;
		}
	}
}
