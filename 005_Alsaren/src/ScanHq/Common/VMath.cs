/*
 * Provides Min and Max overloads for byte, sbyte, short, ushort, int, uint, long, ulong, float,
 * double and decimal, plus a least-squares peak estimator. The integer and decimal overloads
 * forward to Math.Min or Math.Max. The float and double overloads treat an infinity of the
 * matching sign as absent, and can log a short stack through DumpStack when their debug switch is
 * on. MathF3 has MathF2 build an orthonormal polynomial basis over sample positions 1..n in a
 * rented buffer. It projects H onto that basis to get a quadratic fit, then derives the fit's
 * vertex position, a curvature factor and the value at the vertex, and returns the buffer to
 * ArrayCache.
 */
using System;
using System.Diagnostics;
using System.Runtime;
using System.Text;
using System.Runtime.ConstrainedExecution;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.ScanHq.Common
{
	// do not use the C#9.0's static class, this single character
	// will make all PersistedObject fail when load from disk
	public class VMath
	{
		/// <summary>
		/// Both switches are static readonly and initialized to false, so the logging branches
		/// never run as written; this one gates the double and float Min overloads.
		/// </summary>
		static readonly bool DebugInconsistMin = false;
		/// <summary>
		/// Gates the stack logging in the double and float Max overloads.
		/// </summary>
		static readonly bool DebugInconsistMax = false;

		/// <summary>
		/// The attributes declare that the method won't corrupt state inside a constrained
		/// execution region, and they allow inlining across NGen image boundaries. Each Max
		/// overload for byte, decimal and the integer types just forwards to Math.Max.
		/// </summary>
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
		public static byte Max(byte val1, byte val2)
		{
			return Math.Max(val1, val2);
		}

		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
		public static decimal Max(decimal val1, decimal val2)
		{
			return Math.Max(val1, val2);
		}

		/// <summary>
		/// Splits StackTrace.ToString() on CRLF, drops empty lines, and appends at most
		/// min(maxFrames, st.FrameCount) of the remaining lines, one per line; for example,
		/// maxFrames 4 on a 10-frame trace yields 4 lines.
		/// </summary>
		static string DumpStack(StackTrace st, int maxFrames)
		{
			StringBuilder stringBuilder = new StringBuilder();
			string[] strArray = st.ToString().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < Math.Min(maxFrames, st.FrameCount); ++i)
			{
				stringBuilder.AppendLine(strArray[i]);
			}

			return stringBuilder.ToString();
		}

		/// <summary>
		/// Positive infinity counts as absent: if either operand is +∞, the result is the other
		/// operand, or +∞ when both are. For example, Max(3.0, +∞) returns 3.0. Every other pair
		/// goes to Math.Max.
		/// </summary>
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
		public static double Max(double val1, double val2)
		{
			if (double.IsPositiveInfinity(val1) || double.IsPositiveInfinity(val2))
			{
				if (DebugInconsistMax)
				{
					// Skipping one frame leaves this method out of the trace, and true requests
					// file and line information; DumpStack then keeps at most 4 lines.
					StackTrace st = new StackTrace(1, true);
					Logger.WriteLineError("VMath.Max({0},{1}) is inconsist. stack:\r\u0008{2}", val1, val2, DumpStack(st, 4));
				}
				// Reached only when at least one operand is +∞; val2 is returned only when val1
				// itself is +∞, whatever val2 holds.
				if (!double.IsPositiveInfinity(val1)) return val1;
				return val2;
			}
			else
				return Math.Max(val1, val2);
		}

		/// <summary>
		/// Follows the same rule as the double overload, using float.IsPositiveInfinity: Max(2f,
		/// +∞) gives 2f.
		/// </summary>
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
		public static float Max(float val1, float val2)
		{
			if (float.IsPositiveInfinity(val1) || float.IsPositiveInfinity(val2))
			{
				if (DebugInconsistMax)
				{
					StackTrace st = new StackTrace(1, true);
					Logger.WriteLineError("VMath.Max({0},{1}) is inconsist. stack:\r\u0008{2}", val1, val2, DumpStack(st, 4));
				}
				if (!float.IsPositiveInfinity(val1)) return val1;
				return val2;
			}
			else
				return Math.Max(val1, val2);
		}

		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
		public static int Max(int val1, int val2)
		{
			return Math.Max(val1, val2);
		}

		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
		public static long Max(long val1, long val2)
		{
			return Math.Max(val1, val2);
		}

		[CLSCompliant(false)]
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
		public static sbyte Max(sbyte val1, sbyte val2)
		{
			return Math.Max(val1, val2);
		}

		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
		public static short Max(short val1, short val2)
		{
			return Math.Max(val1, val2);
		}

		[CLSCompliant(false)]
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
		public static uint Max(uint val1, uint val2)
		{
			return Math.Max(val1, val2);
		}

		[CLSCompliant(false)]
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
		public static ulong Max(ulong val1, ulong val2)
		{
			return Math.Max(val1, val2);
		}

		[CLSCompliant(false)]
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
		public static ushort Max(ushort val1, ushort val2)
		{
			return Math.Max(val1, val2);
		}

		/// <summary>
		/// Each Min overload for byte, decimal and the integer types just forwards to Math.Min.
		/// </summary>
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
		public static byte Min(byte val1, byte val2)
		{
			return Math.Min(val1, val2);
		}

		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
		public static decimal Min(decimal val1, decimal val2)
		{
			return Math.Min(val1, val2);
		}

		/// <summary>
		/// Mirrors the double Max: negative infinity counts as absent, so Min(-∞, 5.0) returns 5.0,
		/// and only Min(-∞, -∞) returns -∞.
		/// </summary>
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
		public static double Min(double val1, double val2)
		{
			if (double.IsNegativeInfinity(val1) || double.IsNegativeInfinity(val2))
			{
				if (DebugInconsistMin)
				{
					StackTrace st = new StackTrace(1, true);
					Logger.WriteLineError("VMath.Min({0},{1}) is inconsist. stack:\r\u0008{2}", val1, val2, DumpStack(st, 4));
				}
				if (!double.IsNegativeInfinity(val1)) return val1;
				return val2;
			}
			else
				return Math.Min(val1, val2);
		}

		/// <summary>
		/// Float counterpart of the double Min: Min(-∞, 1f) returns 1f.
		/// </summary>
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
		public static float Min(float val1, float val2)
		{
			if (float.IsNegativeInfinity(val1) || float.IsNegativeInfinity(val2))
			{
				if (DebugInconsistMin)
				{
					StackTrace st = new StackTrace(1, true);
					Logger.WriteLineError("VMath.Min({0},{1}) is inconsist. stack:\r\u0008{2}", val1, val2, DumpStack(st, 4));
				}
				if (!float.IsNegativeInfinity(val1)) return val1;
				return val2;
			}
			else
				return Math.Min(val1, val2);
		}

		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
		public static int Min(int val1, int val2)
		{
			return Math.Min(val1, val2);
		}

		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
		public static long Min(long val1, long val2)
		{
			return Math.Min(val1, val2);
		}

		[CLSCompliant(false)]
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
		public static sbyte Min(sbyte val1, sbyte val2)
		{
			return Math.Min(val1, val2);
		}

		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
		public static short Min(short val1, short val2)
		{
			return Math.Min(val1, val2);
		}

		[CLSCompliant(false)]
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
		public static uint Min(uint val1, uint val2)
		{
			return Math.Min(val1, val2);
		}
		[CLSCompliant(false)]
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
		public static ulong Min(ulong val1, ulong val2)
		{
			return Math.Min(val1, val2);
		}

		[CLSCompliant(false)]
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
		public static ushort Min(ushort val1, ushort val2)
		{
			return Math.Min(val1, val2);
		}

		/// <summary>
		/// This subroutine performs cubical curve fitting with constraint
		/// that the fiting function passing by origin.
		/// 
		/// x - array of data points start from 0.
		/// H - fitting result
		/// $F - interpolate result
		/// $B - 1st order derivative
		/// $A - area under curve till interpolate point.
		/// </summary>
		public static void MathF3(double[] x, double[] H, out double F, out double B, out double A)
		{
			// n comes from H alone, and x is indexed up to n-1 below, so x must hold at least n
			// values.
			int n = H.Length;
			// p = 2 gives a degree-2 fit with p+1 = 3 basis rows.
			int p = 2;
			double C = 0.0, D = 0.0, G = 0.0;

			// calc cubic fitting in n-by-4 matrix
			double[] P = ArrayCache.Double.Rent(n * (p + 1));
			// Afterwards P[0..n-1], P[n..2n-1] and P[2n..3n-1] hold the orthonormal constant,
			// linear and quadratic rows, evaluated at positions 1..n.
			VMath.MathF2(n, p, P);

			// dT is the middle of positions 1..n: 3 for n = 5 and 2.5 for n = 4. t rounds it up to
			// a whole position, 3 in both cases, and the 0.01 stops an exact center from rounding
			// up a step.
			double dT = (n + 1) * 0.5;	// coincide with center value
			int t = (int)(Math.Ceiling(dT - 0.01));

			// to get 2nd order derivative.
			double DiffP2 = (P[2 * n + t] + P[2 * n + t - 2] - 2.0 * P[2 * n + t - 1]) / 2.0;
			// 1st diff.
			double DiffP1 = P[n + n - 1] - P[n + n - 2];
			// DiffP2 above is half the second difference of the quadratic row around position t,
			// which equals that row's leading coefficient. DiffP1 is the constant step of the
			// linear row. The loop makes e, c and G11 the projections of H on the linear,
			// quadratic and constant rows, that is, the least-squares coefficients.
			double e = 0.0, c = 0.0, G11 = 0.0;

			// precalc
			for (int i = 0; i < n; i++)
			{
				e += P[n + i] * H[i];
				c += P[2 * n + i] * H[i];
				G11 += P[i] * H[i];
			}

			// C is the vertex of the fitted parabola, in 1-based positions. The fit's slope is
			// e·DiffP1 + 2·c·DiffP2·(pos − dT), and C is where that slope is zero. A zero c·DiffP2
			// gives an infinity or NaN here rather than an exception.
			C = dT - e * DiffP1 / (2.0 * c * DiffP2);

			// Positive curvature c·DiffP2 sets D to 1. Otherwise D = 2·sqrt(−3/(c·DiffP2)); for
			// example, curvature −0.75 gives sqrt(4) = 2, so D = 4.
			if (c * DiffP2 > 0.0) D = 1.0;
			else
				D = 2.0 * Math.Sqrt(-3.0 / (c * DiffP2));

			// The first three terms are the fitted value at position t, and subtracting
			// c·DiffP2·(t−C)² moves it to the vertex, so G is the fitted value at C.
			G = G11 * P[t - 1] + e * P[n + t - 1] + c * P[2 * n + t - 1] - c * DiffP2 * (t - C) * (t - C);

			// Interpolates x linearly at position C, using indices (int)C−1 and (int)C clamped to
			// 0..n−1 and weighted by C's fractional part. With x = {0,10,20,30,40}, C = 2.5 gives
			// 10 + 10·0.5 = 15. Any C below 1, or at or above n, clamps both indices to one end
			// and yields x[0] or x[n−1].
			F = x[Math.Max(0, Math.Min((int)C - 1, n - 1))] + (x[Math.Max(0, Math.Min((int)C, n - 1))] - x[Math.Max(0, Math.Min((int)C - 1, n - 1))]) * (C - ((int)C));
			// Scales D by the average spacing of x; with x running from 0 to 40 over n = 5, D = 4
			// gives B = 4·40/4 = 40.
			B = D * (x[n - 1] - x[0]) / (n - 1);
			A = G;

			ArrayCache.Double.Return(P);
		}

		/// <summary>
		/// Fills y with p+1 rows of length N, with row i starting at y[N·i]. Row i is pos^i sampled
		/// at pos = 1..N, orthogonalized against the earlier rows, scaled to unit length, and
		/// sign-flipped so that its entry at index ct−1 is not negative. y must hold at least
		/// (p+1)·N values.
		/// </summary>
		static void MathF2(
		   int N
		   , int p	// p+1 is the column size of coefficient matrix
		   , double[] y
		   )
		{
			// the column size of y is 1+p
			int i, j, k;
			int M = N;

			for (i = 0; i < N; i++)
				for (j = 0; j <= p; j++)
					y[M * j + i] = 1;

			// i starts at −1 and is incremented first, so the body runs for i = 0..p.
			i = -1;
			while (i < p)
			{
				i++;

				for (j = 0; j < N; j++)
				{
					// The exponent i − 1 + 1 is just i, so row 0 is all ones, row 1 is 1..N, and
					// row 2 is 1, 4, 9, and so on.
					y[M * i + j] = Math.Pow(j + 1, i - 1 + 1);    //y[i] = x**i
				}

				// Removes the projection on each earlier row, from i−1 down to 0. Those rows
				// already have unit length, so u is the plain dot product.
				for (k = i; k > 0; k--)
				{
					double u = 0.0;

					for (j = 0; j < N; j++)
					{
						u += y[M * i + j] * y[M * (k - 1) + j];
					}

					for (j = 0; j < N; j++)
					{
						y[M * i + j] = y[M * i + j] - y[M * (k - 1) + j] * u;
					}
				}

				// N must exceed i for the row to keep a nonzero Norm; with N ≤ i the row cancels
				// to zeros, and the division below yields NaN.
				double Norm = 0.0;

				for (j = 0; j < N; j++)
				{
					Norm += y[M * i + j] * y[M * i + j];
				}

				for (j = 0; j < N; j++)
				{
					y[M * i + j] = y[M * i + j] / Math.Sqrt(Norm);
				}

				// to flip the coefficients whose center value is negative
				int ct = (int)Math.Ceiling((0.5 * N + 1.0));

				// ct = ceil(N/2 + 1), which is 4 for N = 5 and 3 for N = 4, so index 3 or 2 is
				// tested. Negating a whole row keeps it orthonormal, and the MathF3 fit is
				// unchanged because its coefficients come from the same flipped rows.
				if (y[M * i + ct - 1] < 0.0)
					for (j = 0; j < N; j++)
					{
						y[M * i + j] = -y[M * i + j];
					}
			}
		}
	}
}
