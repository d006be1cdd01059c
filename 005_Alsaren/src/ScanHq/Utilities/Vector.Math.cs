/*
 * Supplies the per-element arithmetic that Vector<T> looks up by element type for its operators
 * and element-wise functions. The static constructor of Vector<T> registers one instance of each
 * struct under float, double and Ipp32fc. The float and double versions map directly onto the
 * language operators and System.Math, with Max and Min handed to Common.VMath. The complex version
 * supports only addition, subtraction and multiplication and throws NotSupportedException for
 * everything else.
 */
#define EXTENSION_SMALL

using System;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.ScanHq.IopFramework;
using Alsaren.MathLib;

namespace Alsaren.ScanHq.Utilities
{
#region IMath\Type Mapping
    internal struct SingleMath : IMath<float>
    {
        public float Add(float left, float right) { return left + right; }
        public float Subtract(float left, float right) { return left - right; }
        public float Multiply(float left, float right) { return left * right; }
        public float Divide(float left, float right) { return left / right; }
        public float Sqr(float left) { return left * left; }
        public float Max(float left, float right) { return Common.VMath.Max(left, right); }
        public float Min(float left, float right) { return Common.VMath.Min(left, right); }
        /// <summary>
        /// Computed in double precision by System.Math, then narrowed back to float.
        /// </summary>
        public float Exp(float left) { return (float)System.Math.Exp(left); }
        public float Sqrt(float left) { return (float)System.Math.Sqrt(left); }
        public float Abs(float left) { return System.Math.Abs(left); }
    }

    internal struct DoubleMath : IMath<double>
    {
        public double Add(double left, double right) { return left + right; }
        public double Subtract(double left, double right) { return left - right; }
        public double Multiply(double left, double right) { return left * right; }
        public double Divide(double left, double right) { return left / right; }
        public double Sqr(double left) { return left * left; }
        public double Max(double left, double right) { return Common.VMath.Max(left, right); }
        public double Min(double left, double right) { return Common.VMath.Min(left, right); }
        public double Exp(double left) { return System.Math.Exp(left); }
        public double Sqrt(double left) { return System.Math.Sqrt(left); }
        public double Abs(double left) { return System.Math.Abs(left); }
    }

    /// <summary>
    /// Any Vector&lt;Ipp32fc&gt; operation that reaches Divide, Sqr, Max, Min, Exp, Sqrt or Abs
    /// throws, including the division operators and the static element-wise Max and Min.
    /// </summary>
    [Obsolete("TODO Sam, later we shall optimize this instead of using Vector")]
    internal struct Ipp32fcMath : IMath<Ipp32fc>
    {
        public Ipp32fc Add(Ipp32fc left, Ipp32fc right)
        {
            return new Ipp32fc(left.re + right.re, left.im + right.im);
        }

        public Ipp32fc Subtract(Ipp32fc left, Ipp32fc right)
        {
            return new Ipp32fc(left.re - right.re, left.im - right.im);
        }

        public Ipp32fc Multiply(Ipp32fc left, Ipp32fc right)
        {
            // Complex product (a+bi)(c+di) = (ac-bd) + (ad+bc)i. The real part is held in tre
            // because writing left.re first would corrupt the imaginary part, which still reads
            // the original left.re. For example, (1+2i)(3+4i) gives -5+10i.
            var tre = left.re * right.re - left.im * right.im;
            left.im = left.re * right.im + left.im * right.re;
            left.re = tre;
            return left;
        }

        public Ipp32fc Divide(Ipp32fc left, Ipp32fc right)
        {
            throw new NotSupportedException();
        }

        public Ipp32fc Sqr(Ipp32fc left)
        {
            throw new NotSupportedException();
        }

        public Ipp32fc Max(Ipp32fc left, Ipp32fc right)
        {
            throw new NotSupportedException();
        }

        public Ipp32fc Min(Ipp32fc left, Ipp32fc right)
        {
            throw new NotSupportedException();
        }

        public Ipp32fc Exp(Ipp32fc left)
        {
            throw new NotSupportedException();
        }

        public Ipp32fc Sqrt(Ipp32fc left)
        {
            throw new NotSupportedException();
        }

        public Ipp32fc Abs(Ipp32fc left)
        {
            throw new NotSupportedException();
        }
    }
#endregion
}
