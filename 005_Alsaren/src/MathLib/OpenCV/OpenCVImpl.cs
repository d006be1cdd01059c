/*
 * Implements the IVip interface of vector, complex, image-region and small-matrix primitives,
 * mostly in managed C#, working either on managed arrays pinned with fixed or on raw buffers
 * reached through IntPtr and the FloatPtr, BytePtr, DoublePtr, ShortPtr and VIntPtr wrappers.
 * Image routines take row steps in bytes, divide them by the element size and walk each row of the
 * region with pointers, so callers can pass padded buffers such as those from Malloc_32f_C1 and
 * Malloc_8u_C1, whose rows are rounded up to 64 bytes. Complex FFTs, the real-to-packed
 * transforms, complex magnitude and FIRSR filtering are handed to a native library through
 * P/Invoke. The real-input FFT packers, the conjugate-expansion helpers and the in-place FIR, IIR
 * and down-sampling routines arrange data around those calls in managed code. FFT, FIR and IIR
 * state objects come from the InitAlloc methods and are passed into the transform and filter
 * calls, and the complex FFT calls forward only the state's Order to native code.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using Alsaren.DataManager.Memory;
using System.Reflection;

namespace Alsaren.MathLib.OpenCV
{
    public class OpenCVImpl : IVip
    {
        private IAlsarenHeap _openCVHeap;
        private const int N = 2048;
        private const float PI = 3.1416f;

        public void ippiFree(IntPtr ptr)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Every DllImport below binds to this one shared-object name, so the native transform,
        /// magnitude and FIR entry points all resolve from the same library, which the runtime
        /// loads on the first call to any of them.
        /// </summary>
        const string strVipDllName = "libAlsaren_VCL_Native.so";
        #region Native method calling

        /// <summary>
        /// The native entry points take raw pointers plus an order or a length and no array sizes.
        /// The managed wrappers further down pin their arrays with fixed only for the duration of
        /// the call and rely on the caller to size them. Magnitude_64fc passes its source as an
        /// unpinned IntPtr that the caller must keep in place.
        /// </summary>
        [DllImport(strVipDllName, CharSet = CharSet.Ansi, EntryPoint = "VCL_FFTFwd_CToC_32fc")]
        private static extern unsafe void VCL_FFTFwd_CToC_32fc(Ipp32fc* src, Ipp32fc* dst, int order);

        [DllImport(strVipDllName, CharSet = CharSet.Ansi, EntryPoint = "VCL_FFTInv_CToC_32fc")]
        private static extern unsafe void VCL_FFTInv_CToC_32fc(Ipp32fc* src, Ipp32fc* dst, int order);

        [DllImport(strVipDllName, CharSet = CharSet.Ansi, EntryPoint = "VCL_FFTFwd_RToPerm_32f")]
        private static extern unsafe void VCL_FFTFwd_RToPerm_32f(float* pSrc, float* pDst, int length);

        [DllImport(strVipDllName, CharSet = CharSet.Ansi, EntryPoint = "VCL_FFTFwd_CToC_64fc")]
        private static extern unsafe void VCL_FFTFwd_CToC_64fc(Ipp64fc* src, Ipp64fc* dst, int order);

        [DllImport(strVipDllName, CharSet = CharSet.Ansi, EntryPoint = "VCL_FFTInv_CToC_64fc")]
        private static extern unsafe void VCL_FFTInv_CToC_64fc(Ipp64fc* src, Ipp64fc* dst, int order);

        [DllImport(strVipDllName, CharSet = CharSet.Ansi, EntryPoint = "VCL_FFTFwd_RToPack_64f")]
        private static extern unsafe void VCL_FFTFwd_RToPack_64f(double* pSrc, double* pDst, int length);

        [DllImport(strVipDllName, CharSet = CharSet.Ansi, EntryPoint = "VCL_Magnitude_64fc")]
        private static extern unsafe void VCL_Magnitude_64fc(Ipp64fc* pSrc, double* pDst, int len);

        [DllImport(strVipDllName, CharSet = CharSet.Ansi, EntryPoint = "VCL_FIRSR_64fc")]
        private static extern unsafe void VCL_FIRSR_64fc(Ipp64fc* pSrc, Ipp64fc* pDst, Ipp64fc* pTaps, int tapsLen, int srcLen);

        #endregion

        #region IVip methods
        /// <summary>
        /// Throws ArgumentException before touching any element when either array's Length differs
        /// from len, so a mismatch never leaves a half-written destination. Each element is read
        /// before it is written, so pSrc and pMyDst may be the same array for an in-place absolute
        /// value.
        /// </summary>
        unsafe IppStatus IVip.Abs_64f(Double[] pSrc, Double[] pMyDst, int len)
        {
            if (pSrc.Length != len || pMyDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }
            fixed (Double* pSrc1 = pSrc, pDst = pMyDst)
            {
                for (int i = 0; i < len; i++)
                {
                    pDst[i] = Math.Abs(pSrc1[i]);
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// The real and imaginary sums are formed independently from the same index of both
        /// sources, so any of the three arrays may alias another. For example, (1,2) plus (3,-5)
        /// gives (4,-3).
        /// </summary>
        unsafe IppStatus IVip.Add_64fc(Ipp64fc[] pSrc1, Ipp64fc[] pSrc2, Ipp64fc[] pMyDst, int len)
        {
            if (pSrc1.Length != len || pSrc2.Length != len || pMyDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }
            fixed (Ipp64fc* pSrc1t = pSrc1,
                pSrc2t = pSrc2, pDst = pMyDst)
            {
                for (int i = 0; i < len; i++)
                {
                    pDst[i].im = pSrc1t[i].im + pSrc2t[i].im;
                    pDst[i].re = pSrc1t[i].re + pSrc2t[i].re;
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Writes the complex conjugate: the real part is copied and the imaginary part negated, so
        /// (3,4) becomes (3,-4). Passing one array as both arguments conjugates in place, which
        /// Conj_64fc_I does directly on a raw buffer.
        /// </summary>
        unsafe IppStatus IVip.Conj_64fc(Ipp64fc[] pSrc, Ipp64fc[] pMyDst, int len)
        {
            if (pSrc.Length != len || pMyDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }
            fixed (Ipp64fc* pSrct = pSrc, pDst = pMyDst)
            {
                for (int i = 0; i < len; i++)
                {
                    pDst[i].re = pSrct[i].re;
                    pDst[i].im = -pSrct[i].im;
                }
            }
            return IppStatus.ippStsNoErr;
        }
        /// <summary>
        /// Expands, in place, a half spectrum whose values are stored as consecutive reals inside
        /// the complex slots into the full conjugate-symmetric spectrum of lenDst bins. Output bin
        /// n-i becomes the conjugate of bin i, and bin 0 gets a zero imaginary part. For even
        /// lengths, bin n/2 receives the value that was parked in slot 0's imaginary part.
        /// </summary>
        unsafe IppStatus IVip.ConjPerm_64fc_I(Ipp64fc[] pSrcDst, int lenDst)
        {
            if (pSrcDst.Length != lenDst)
            {
                throw new ArgumentException("Array length");
            }

            // Parity selects the input layout. An even length keeps the value for bin n/2 in
            // element 0's imaginary part, while an odd length has every value after the first
            // shifted by one half-slot, which the odd branch undoes with the PrevIm carry.
            bool bIsEven = (0 == lenDst % 2);
            // PrevIm carries an imaginary part forward from the previous element. It is captured
            // from element 0 before that imaginary part is cleared, because both branches still
            // need the original value.
            double PrevIm = 0;

            fixed (Ipp64fc* pSrc = pSrcDst)
            {
                for (int i = 0; i < lenDst; i++)
                {
                    if (0 == i)
                    {
                        PrevIm = pSrc[i].im;
                        pSrc[i].im = 0;
                    }
                    else if (bIsEven)  // even
                    {
                        // Even example with lenDst 4 and input {(a,N),(r1,i1),x,x}: i=1 is left
                        // alone, i=2 becomes (N,0), and i=3 copies bin 1 as (r1,-i1), giving
                        // {(a,0),(r1,i1),(N,0),(r1,-i1)}. The index expression i-(i-n/2)*2
                        // simplifies to n-i.
                        if (i == lenDst / 2)
                        {
                            pSrc[i].re = PrevIm;
                            pSrc[i].im = 0;
                        }
                        else if (i > (lenDst / 2))
                        {
                            // Upper-half bins read only from indices below n/2, which the even
                            // branch never rewrites after bin 0, so these mirror reads see the
                            // final lower-half values in ascending order.
                            pSrc[i].re = pSrc[i - (i - lenDst / 2) * 2].re;
                            pSrc[i].im = -(pSrc[i - (i - lenDst / 2) * 2].im);
                        }
                    }
                    else             // odd
                    {
                        // Odd example with lenDst 5 and stored slots {(a,r1),(i1,r2),(i2,x),..}:
                        // i=1 becomes (r1,i1) and i=2 becomes (r2,i2). Each slot takes its real
                        // part from the carried PrevIm and its imaginary part from its own old
                        // real part. The ascending order matters because PrevIm must hold the
                        // previous slot's original imaginary part.
                        if (i < ((lenDst + 1) / 2))
                        {
                            double temp = pSrc[i].im;
                            pSrc[i].im = pSrc[i].re;
                            pSrc[i].re = PrevIm;
                            PrevIm = temp;
                        }
                        else
                        {
                            // For odd lengths the index i+1-(i-(n-1)/2)*2 also equals n-i. With n
                            // 5, i=3 reads bin 2 and i=4 reads bin 1, both already rebuilt by the
                            // earlier iterations of this loop.
                            pSrc[i].re = pSrc[i + 1 - (i - (lenDst - 1) / 2) * 2].re;
                            pSrc[i].im = -(pSrc[i + 1 - (i - (lenDst - 1) / 2) * 2].im);
                        }
                    }
                }
            }
            return IppStatus.ippStsNoErr;
        }

        IppStatus IVip.Conv_64f(Double[] pSrc1, int lenSrc1,
            Double[] pSrc2, int lenSrc2, Double[] pDst)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Divides every element by a real scalar. A zero val is not rejected here, so IEEE double
        /// division turns each element into positive or negative infinity, or NaN for elements that
        /// are themselves zero. DivC_64f_I further down throws on zero instead.
        /// </summary>
        unsafe IppStatus IVip.DivC_64f(Double[] pSrc, Double val,
            Double[] pMyDst, int len)
        {
            if (pSrc.Length != len || pMyDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }
            fixed (Double* pSrc1 = pSrc, pDst = pMyDst)
            {
                for (int i = 0; i < len; i++)
                {
                    pDst[i] = pSrc1[i] / val;
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Divides each element by the complex value val.
        /// </summary>
        unsafe IppStatus IVip.DivC_64fc(Ipp64fc[] pSrc, Ipp64fc val,
            Ipp64fc[] pMyDst, int len)
        {
            if (pSrc.Length != len || pMyDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }
            fixed (Ipp64fc* pSrc1 = pSrc, pDst = pMyDst)
            {
                for (int i = 0; i < len; i++)
                {
                    // Uses (a+bi)/(c+di) = ((ac+bd) + (bc-ad)i)/(c²+d²). For (1,2)/(3,4) that
                    // gives d=25, re=(3+8)/25=0.44 and im=(6-4)/25=0.08. A zero val makes d zero,
                    // so every component becomes an IEEE infinity or NaN rather than raising an
                    // exception.
                    double d = val.re * val.re + val.im * val.im;
                    // The real part is held in a local and stored only after the imaginary part
                    // has been computed from the untouched source, so the result stays correct
                    // when pSrc and pMyDst are the same array.
                    double re = (pSrc1[i].re * val.re + pSrc1[i].im * val.im) / d;
                    pDst[i].im = (pSrc1[i].im * val.re - pSrc1[i].re * val.im) / d;
                    pDst[i].re = re;
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Math.Exp overflows to positive infinity for inputs above roughly 709.78 and underflows
        /// toward zero for large negative inputs, so exp(710) is already infinite in double
        /// precision.
        /// </summary>
        unsafe IppStatus IVip.Exp_64f(Double[] pSrc, Double[] pMyDst, int len)
        {
            if (pSrc.Length != len || pMyDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }
            fixed (Double* pSrc1 = pSrc, pDst = pMyDst)
            {
                for (int i = 0; i < len; i++)
                {
                    pDst[i] = Math.Exp(pSrc1[i]);
                }
            }
            return IppStatus.ippStsNoErr;
        }

        IppStatus IVip.FFTFwd_RToPerm_64f(Double[] pSrc, Double[] pDst,
            FFTState pFFTSpec)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Only the source is pinned. The destination is written through ordinary bounds-checked
        /// array indexing, which the length check above guarantees will stay in range.
        /// </summary>
        unsafe IppStatus IVip.Imag_64fc(Ipp64fc[] pSrc, Double[] pDstIm, int len)
        {
            if (pSrc.Length != len || pDstIm.Length != len)
            {
                throw new ArgumentException("Array length");
            }
            fixed (Ipp64fc* pSrc1 = pSrc)
            {
                for (int i = 0; i < len; i++)
                {
                    pDstIm[i] = pSrc1[i].im;
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Length is validated before the empty case, so len 0 with an empty array returns a
        /// maximum of 0 and success, while any len that disagrees with the array throws. Ties keep
        /// the first maximum because the comparison is strict. A NaN never wins a comparison, but a
        /// NaN at index 0 stays as the result.
        /// </summary>
        unsafe IppStatus IVip.Max_64f(Double[] pSrc,
            int len, out Double pMax)
        {

            if (pSrc.Length != len)
            {
                throw new ArgumentException("Array length not correct");
            }
            if (len <= 0)
            {
                pMax = 0;
                return IppStatus.ippStsNoErr;
            }
            fixed (Double* pSrc1 = pSrc)
            {
                pMax = pSrc[0];
                for (int i = 1; i < len; i++)
                {
                    if (pSrc1[i] > pMax)
                    {
                        pMax = pSrc1[i];
                    }
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Element-wise product of two equal-length arrays; for example, {2,3} times {4,5} gives
        /// {8,15}. All three lengths must equal len, or nothing is written.
        /// </summary>
        unsafe IppStatus IVip.Mul_64f(Double[] pSrc1, Double[] pSrc2, Double[] pMyDst, int len)
        {
            if (pSrc1.Length != len || pSrc2.Length != len || pMyDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }
            fixed (Double* pSrc1t = pSrc1,
                pSrc2t = pSrc2, pDst = pMyDst)
            {
                for (int i = 0; i < len; i++)
                {
                    pDst[i] = pSrc1t[i] * pSrc2t[i];
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// This pointer overload has no length or null checks and pins nothing. The caller must
        /// guarantee that all three buffers hold at least len doubles and stay in place for the
        /// call. A len of zero or below performs no work.
        /// </summary>
        unsafe IppStatus IVip.Mul_64f(IntPtr pSrc1, IntPtr pSrc2, IntPtr pDst, int len)
        {
            double* pSrc1t = (double*)(pSrc1.ToPointer()),
                pSrc2t = (double*)(pSrc2.ToPointer()),
                pDstt = (double*)(pDst.ToPointer());
            for (int i = 0; i < len; i++)
            {
                pDstt[i] = pSrc1t[i] * pSrc2t[i];
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// The product comes from the Ipp64fc multiplication operator and is assigned as a whole
        /// struct. The old pSrcDst value is therefore fully read before it is replaced, and each
        /// element is updated independently of the others.
        /// </summary>
        unsafe IppStatus IVip.Mul_64fc_I(Ipp64fc[] pSrc, Ipp64fc[] pSrcDst, int len)
        {
            if (pSrc.Length != len || pSrcDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }
            fixed (Ipp64fc* pSrct = pSrc, pSrcDstt = pSrcDst)
            {
                for (int i = 0; i < len; i++)
                {
                    pSrcDstt[i] = pSrct[i] * pSrcDstt[i];
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Scales each element by val. Under IEEE rules a zero val gives zeros for finite inputs,
        /// while infinite or NaN inputs become NaN.
        /// </summary>
        unsafe IppStatus IVip.MulC_64f(Double[] pSrc, Double val,
            Double[] pMyDst, int len)
        {
            if (pSrc.Length != len || pMyDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }
            fixed (Double* pSrc1 = pSrc, pDst = pMyDst)
            {
                for (int i = 0; i < len; i++)
                {
                    pDst[i] = pSrc1[i] * val;
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// This pointer overload is declared on the class rather than through IVip, so it is
        /// callable without an interface cast. It checks nothing about the buffers: both must hold
        /// len doubles, and a len of zero or below writes nothing.
        /// </summary>
        public unsafe IppStatus MulC_64f(IntPtr pSrc,
            Double val, IntPtr pDst, int len)
        {
            double* pSrc1 = (double*)(void*)pSrc;
            double* pDst1 = (double*)(void*)pDst;
            for (int i = 0; i < len; i++)
            {
                pDst1[i] = pSrc1[i] * val;
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Multiplies each complex element by the complex constant val using the Ipp64fc operator.
        /// Each destination slot is assigned as a whole after its product is formed, so one array
        /// may serve as both source and destination.
        /// </summary>
        unsafe IppStatus IVip.MulC_64fc(Ipp64fc[] pSrc, Ipp64fc val,
            Ipp64fc[] pMyDst, int len)
        {
            if (pSrc.Length != len || pMyDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }
            fixed (Ipp64fc* pSrct = pSrc, pDst = pMyDst)
            {
                for (int i = 0; i < len; i++)
                {
                    pDst[i] = pSrct[i] * val;
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Only pSrc is compared with len. pDstRe is pinned and written through a raw pointer, so
        /// the caller must supply at least len doubles there.
        /// </summary>
        unsafe IppStatus IVip.Real_64fc(Ipp64fc[] pSrc, Double[] pDstRe, int len)
        {
            if (pSrc.Length != len)
            {
                throw new ArgumentException("Array length");
            }
            fixed (Ipp64fc* pSrc1 = pSrc)
            {
                fixed (Double* pDst = pDstRe)
                {
                    for (int i = 0; i < len; i++)
                    {
                        pDst[i] = pSrc1[i].re;
                    }
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// The operand order is reversed relative to the parameter order: each result is pSrc2[i]
        /// minus pSrc1[i], so pSrc1 {1} and pSrc2 {5} give {4}. Sub_64fc, Sub_32f_C1R and the
        /// in-place variants follow the same order, while Sub_mm_64f and Sub_mm_32f subtract pSrc2
        /// from pSrc1.
        /// </summary>
        unsafe IppStatus IVip.Sub_64f(Double[] pSrc1, Double[] pSrc2, Double[] pMyDst, int len)
        {
            if (pSrc1.Length != len || pSrc2.Length != len || pMyDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }
            fixed (Double* pSrc1t = pSrc1,
                pSrc2t = pSrc2, pDst = pMyDst)
            {
                for (int i = 0; i < len; i++)
                {
                    pDst[i] = pSrc2t[i] - pSrc1t[i];
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Applies the same reversed order as Sub_64f to both parts: (5,1) in pSrc2 minus (2,3) in
        /// pSrc1 gives (3,-2).
        /// </summary>
        unsafe IppStatus IVip.Sub_64fc(Ipp64fc[] pSrc1, Ipp64fc[] pSrc2, Ipp64fc[] pMyDst, int len)
        {
            if (pSrc1.Length != len || pSrc2.Length != len || pMyDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }
            fixed (Ipp64fc* pSrc1t = pSrc1,
                pSrc2t = pSrc2, pDst = pMyDst)
            {
                for (int i = 0; i < len; i++)
                {
                    pDst[i].im = pSrc2t[i].im - pSrc1t[i].im;
                    pDst[i].re = pSrc2t[i].re - pSrc1t[i].re;
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Compares the modulus of each complex value, not its parts. With level 5, (3,4) has
        /// magnitude exactly 5 and is kept, while (6,0) is replaced by value. Elements whose
        /// magnitude equals level are never replaced.
        /// </summary>
        unsafe IppStatus IVip.Threshold_GTVal_64fc(Ipp64fc[] pSrc, Ipp64fc[] pMyDst, int len,
            Double level, Ipp64fc value)
        {
            if (pSrc.Length != len || pMyDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }
            fixed (Ipp64fc* pSrc1 = pSrc, pDst = pMyDst)
            {
                double mag;
                for (int i = 0; i < len; i++)
                {
                    mag = Math.Sqrt(pSrc1[i].re * pSrc1[i].re + pSrc1[i].im * pSrc1[i].im);
                    if (mag > level)
                    {
                        pDst[i] = value;
                    }
                    else
                    {
                        pDst[i] = pSrc1[i];
                    }
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Mirror of the GT variant. With level 5, (3,4) is kept because 5 is not below 5, while
        /// (1,1), whose magnitude is about 1.41, is replaced by value.
        /// </summary>
        unsafe IppStatus IVip.Threshold_LTVal_64fc(Ipp64fc[] pSrc, Ipp64fc[] pMyDst, int len,
            Double level, Ipp64fc value)
        {
            if (pSrc.Length != len || pMyDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }
            fixed (Ipp64fc* pSrc1 = pSrc, pDst = pMyDst)
            {
                double mag;
                for (int i = 0; i < len; i++)
                {
                    mag = Math.Sqrt(pSrc1[i].re * pSrc1[i].re + pSrc1[i].im * pSrc1[i].im);
                    if (mag < level)
                    {
                        pDst[i] = value;
                    }
                    else
                    {
                        pDst[i] = pSrc1[i];
                    }
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Compute sine and cosine of vector elements.
        /// </summary>
        /// <param name="a">Pointer to the input vector a.</param>
        /// <param name="r1">Pointer to the output vector r1 which stores sines.</param>
        /// <param name="r2">Pointer to the output vector r2 which stores cosines.</param>
        /// <param name="n">Length of the vectors.</param>
        IppStatus IVip.SinCos_64f_A53(double[] a, double[] r1, double[] r2, int n)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Calculates the eigen values and eigen vectors of a symmetric matrix.
        /// </summary>
        /// <param name="pSrc">Pointer to the source matrix. </param>
        /// <param name="srcStride1">Step in bytes through the source matrix.</param>
        /// <param name="srcStride2">Step in bytes through the source matrix.</param>
        /// <param name="pBuffer">Pointer to the working buffer.</param>
        /// <param name="pDstVectors">Pointer to the destination matrix.</param>
        /// <param name="dstStride1">Step in bytes through the destination matrix.</param>
        /// <param name="dstStride2">Step in bytes through the source matrix.</param>
        /// <param name="pDstValues">Pointer to an array with size widthHeight. 
        /// Elements of the array will be the eigenvalues of the matrix.</param>
        /// <param name="widthHeight">Width and height of the matrix.</param>
        void IVip.EigenValuesVectorsSym_m_32f(float[] pSrc, int srcStride1, int srcStride2, float[] pBuffer, float[] pDstVectors, int dstStride1, int dstStride2, float[] pDstValues, int widthHeight)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Steps arrive in bytes and are divided by the element size to give per-row element
        /// offsets. A float row step of 64 bytes becomes 16 elements, and a step that is not a
        /// multiple of four is truncated, so 66 also gives 16. Each byte converts exactly to a
        /// float between 0 and 255.
        /// </summary>
        unsafe void IVip.Convert_8u32f_C1R(System.IntPtr pSrc, int srcStep, System.IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            BytePtr pSourceTemp = new BytePtr(pSrc);
            FloatPtr pTargetTemp = new FloatPtr(pDst);

            // Dividing by 1 leaves the byte step unchanged. Only the float destination step needs
            // converting from bytes to elements.
            srcStep /= 1;
            dstStep /= 4;

            int x, y;
            for (y = 0; y < roiSize.height; y++)
            {
                unsafe
                {
                    byte* srctemp = pSourceTemp.Ptr + y * srcStep;
                    float* dsttemp = pTargetTemp.Ptr + y * dstStep;

                    for (x = 0; x < roiSize.width; x++)
                    {
                        *dsttemp = *srctemp;
                        dsttemp++;
                        srctemp++;
                     }
                }
            }
        }

        /// <summary>
        /// Copies row by row so the two images may have different strides. Each call moves width*4
        /// bytes, and the padding between rows in the destination is left untouched.
        /// </summary>
        unsafe void IVip.Copy_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            FloatPtr pSourceTemp = new FloatPtr(pSrc);
            FloatPtr pTargetTemp = new FloatPtr(pDst);

            srcStep /= 4;
            dstStep /= 4;

            for (int y = 0; y < roiSize.height; y++)
            {
                unsafe
                {
                    NativeMemory.Copy(new IntPtr(pTargetTemp.Ptr + y * dstStep), new IntPtr(pSourceTemp.Ptr + y * srcStep), roiSize.width * 4);
                }
            }
        }

        /// <summary>
        /// roundMode is ignored. Values are clamped to [0, 255] and the (byte) cast then truncates
        /// toward zero.
        /// </summary>
        unsafe IppStatus IVip.Convert_32f8u_C1R(System.IntPtr pSrc, int srcStep, System.IntPtr pDst, int dstStep, IppiSize roiSize, IppRoundMode roundMode)
        {
            FloatPtr pSourceTemp = new FloatPtr(pSrc);
            BytePtr pTargetTemp = new BytePtr(pDst);

            srcStep /= 4;
            dstStep /= 1;

            int x, y;
            for (y = 0; y < roiSize.height; y++)
            {
                int sourceIndex = y * srcStep;
                int targetIndex = y * dstStep;
                for (x = 0; x < roiSize.width; x++)
                {
                    // Examples: -3.2 clamps to 0, 254.9 becomes 254, and 300 clamps to 255.
                    // Offsets go through the FloatPtr and BytePtr indexers as y*step+x, using the
                    // steps already converted to elements.
                    pTargetTemp[targetIndex + x] = (byte)Math.Min(Math.Max(pSourceTemp[sourceIndex + x], 0f), 255f);
                }
            }

            return IppStatus.ippStsNoErr;
        }

        void IVip.FilterGaussGetBufferSize_32f_C1R(IppiSize roiSize, int kernalSize, out int pBufferSize)
        {
            throw new NotImplementedException();
        }

        void IVip.CopyWrapBorder_32s_C1R(IntPtr pSrc, int srcStep, IppiSize srcRoiSize, IntPtr pDst, int dstStep, IppiSize dstRoiSize, int topBorderHeight, int leftBorderWidth)
        {
            throw new NotImplementedException();
        }

        void IVip.WTInvInitAlloc_32f_C1R(out IntPtr pSpec, float[] pTapsLow, int lenLow, int anchorLow, float[] pTapsHigh, int lenHigh, int anchorHigh)
        {
            throw new NotImplementedException();
        }

        void IVip.WTInvInitAlloc_32f_C1R(out IntPtr pSpec, IntPtr pTapsLow, int lenLow, int anchorLow, IntPtr pTapsHigh, int lenHigh, int anchorHigh)
        {
            throw new NotImplementedException();
        }

        void IVip.WTInvGetBufSize_C1R(IntPtr pSpec, out int pSize)
        {
            throw new NotImplementedException();
        }

        void IVip.WTInv_32f_C1R(IntPtr pApproxSrc, int approxStep, IntPtr pDetailXSrc, int detailXStep, IntPtr pDetailYSrc, int detailYStep, IntPtr pDetailXYSrc, int detailXYStep, IppiSize srcRoiSize, IntPtr pDst, int dstStep, IntPtr pSpec, IntPtr pBuffer)
        {
            throw new NotImplementedException();
        }

        void IVip.WTInvFree_32f_C1R(IntPtr pSpecInv)
        {
            throw new NotImplementedException();
        }

        void IVip.WTFwdInitAlloc_32f_C1R(out IntPtr pSpec, float[] pTapsLow, int lenLow, int anchorLow, float[] pTapsHigh, int lenHigh, int anchorHigh)
        {
            throw new NotImplementedException();
        }

        void IVip.WTFwdInitAlloc_32f_C1R(out IntPtr pSpec, IntPtr pTapsLow, int lenLow, int anchorLow, IntPtr pTapsHigh, int lenHigh, int anchorHigh)
        {
            throw new NotImplementedException();
        }

        void IVip.WTFwdGetBufSize_C1R(IntPtr pSpec, out int pSize)
        {
            throw new NotImplementedException();
        }

        void IVip.WTFwd_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pApproxDst, int approxStep, IntPtr pDetailXDst, int detailXStep,
            IntPtr pDetailYDst, int detailYStep, IntPtr pDetailXYDst, int detailXyStep, IppiSize dstRoiSize, IntPtr pSpec, IntPtr pBuffer)
        {
            throw new NotImplementedException();
        }

        void IVip.CopyConstBorder_32f_C1R(IntPtr pSrc, int srcStep, IppiSize srcRoiSize, IntPtr pDst, int dstStep, IppiSize dstRoiSize, int topBorderHeight, int leftBorderWidth, int value)
        {
            throw new NotImplementedException();
        }

        void IVip.FilterGaussBorder_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, int KernelSize, float sigma, IppiBorderType borderType, float borderValue, IntPtr pBuffer)
        {
            throw new NotImplementedException();
        }

        void IVip.CopyReplicateBorder_32f_C1R(IntPtr pSrc, int srcStep, IppiSize srcRoiSize, IntPtr pDst, int dstStep, IppiSize dstRoiSize, int topBorderHeight, int leftBorderWidth)
        {
            throw new NotImplementedException();
        }

        void IVip.WTFwdFree_32f_C1R(IntPtr pSpec)
        {
            throw new NotImplementedException();
        }

        void IVip.FilterGauss_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, IppiMaskSize mask)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The LT test runs first, so when thresholdLT exceeds thresholdGT a pixel below both is
        /// set to valueLT. For example, with thresholdLT 10 and thresholdGT 5, a pixel of 7 becomes
        /// valueLT. Pixels inside the band are left unchanged in place.
        /// </summary>
        unsafe IppStatus IVip.Threshold_LTValGTVal_32f_C1IR(IntPtr pSrcDst, int srcDstStep, IppiSize roiSize, float thresholdLT, float valueLT, float thresholdGT, float valueGT)
        {
            FloatPtr pbytsSrcDst = new FloatPtr(pSrcDst);

            srcDstStep /= 4;

            for (int ksi = 0; ksi < roiSize.height; ksi++)
            {
                unsafe
                {
                    float* pSrcDstTemp = pbytsSrcDst.Ptr + ksi * srcDstStep;

                    for (int ksj = 0; ksj < roiSize.width; ksj++)
                    {
                        float currentPixelValue = *pSrcDstTemp;

                        // compare current pixel value with threshold
                        if (currentPixelValue < thresholdLT)
                        {
                            // store replace value in memory instead of the input pixel value
                            *pSrcDstTemp = valueLT;
                        }
                        else if (currentPixelValue > thresholdGT)
                        {
                            // store replace value in memory instead of the input pixel value
                            *pSrcDstTemp = valueGT;
                        }

                        pSrcDstTemp++;
                    }
                }
            }

            return IppStatus.ippStsNoErr;
        }

        void IVip.FilterBilateralGetBufSize_8u_C1R(IppiFilterBilateralType filter, IppiSize maxDstRoiSize, IppiSize maxKernelSize, out int pBufferSize)
        {
            throw new NotImplementedException();
        }

        void IVip.FilterBilateralInit_8u_C1R(IppiFilterBilateralType filter, IppiSize maxKernelSize, float valSquareSigma, float posSquareSigma, int stepInKernel, IntPtr pSpec)
        {
            throw new NotImplementedException();
        }

        void IVip.FilterBilateral_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize dstRoiSize, IppiSize kernelSize, IntPtr pSpec)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Requests len bytes from the project allocator and wraps the returned raw pointer in a
        /// BytePtr. The block pairs with Free below, which returns it through
        /// VCL_AlsarenMemoryDeallocate.
        /// </summary>
        BytePtr IVip.Malloc_8u(int len)
        {
            IntPtr ptr = NativeMemory.VCL_AlsarenMemoryAllocate(@"OpenCV.NotImpl.cs", 630, len);
            return new BytePtr(ptr);
        }

        FloatPtr IVip.Malloc_32f(int len)
        {
            // The byte count is four per float, so len 256 requests 1024 bytes. The multiplication
            // is done in int, so len must stay below int.MaxValue/4 for the size to be
            // representable.
            int num_bytes = 4 * len;
            IntPtr ptr = NativeMemory.VCL_AlsarenMemoryAllocate(@"OpenCV.NotImpl.cs", 637, num_bytes);
            return new FloatPtr(ptr);
        }

        VIntPtr IVip.Malloc_32s(int len)
        {
            // Integers also take four bytes each, so the sizing rule matches Malloc_32f.
            int num_bytes = 4 * len;
            IntPtr ptr = NativeMemory.VCL_AlsarenMemoryAllocate(@"OpenCV.NotImpl.cs", 644, num_bytes);
            return new VIntPtr(ptr);
        }

        /// <summary>
        /// Releases a block obtained from any of the Malloc methods in this class through the
        /// matching project deallocator.
        /// </summary>
        void IVip.Free(IntPtr ptr)
        {
            NativeMemory.VCL_AlsarenMemoryDeallocate(ptr);
            ptr = IntPtr.Zero;
        }

        /// <summary>
        /// Adds pSrc into pDst element by element. Nothing here checks the buffers against len, so
        /// both must hold at least len floats.
        /// </summary>
        void IVip.Add_32f_I(IntPtr pSrc, IntPtr pDst, int len)
        {
            FloatPtr sour = new FloatPtr(pSrc), dest = new FloatPtr(pDst);
            for (int i = 0; i < len; i++)
                dest[i] = dest[i] + sour[i];
        }

        /// <summary>
        /// The result is pDst minus pSrc, following the same operand convention as Sub_64f.
        /// </summary>
        void IVip.Sub_32f_I(IntPtr pSrc, IntPtr pDst, int len)
        {
            FloatPtr sour = new FloatPtr(pSrc), dest = new FloatPtr(pDst);
            for (int i = 0; i < len; i++)
                dest[i] = dest[i] - sour[i];
        }

        /// <summary>
        /// Float division by a zero val yields infinities, or NaN for zero elements, rather than an
        /// exception.
        /// </summary>
        void IVip.DivC_32f(IntPtr pSrc, float val, IntPtr pDst, int len)
        {
            FloatPtr sour = new FloatPtr(pSrc), dest = new FloatPtr(pDst);
            for (int i = 0; i < len; i++)
                dest[i] = sour[i] / val;
        }

        void IVip.Add_32f(IntPtr pSrc1, IntPtr pSrc2, IntPtr pDst, int len)
        {
            FloatPtr sour1 = new FloatPtr(pSrc1), sour2 = new FloatPtr(pSrc2), dest = new FloatPtr(pDst);
            for (int i = 0; i < len; i++)
                dest[i] = sour1[i] + sour2[i];
        }

        /// <summary>
        /// In-place division by a scalar. As with DivC_32f, a zero val produces infinities or NaN
        /// instead of throwing.
        /// </summary>
        void IVip.DivC_32f_I(float val, IntPtr pSrcDst, int len)
        {
            FloatPtr dest = new FloatPtr(pSrcDst);

            for (int i = 0; i < len; i++)
                dest[i] = dest[i] / val;
        }

        /// <summary>
        /// Element-wise float product written to a third buffer. All three buffers must hold len
        /// floats.
        /// </summary>
        void IVip.Mul_32f(IntPtr pSrc1, IntPtr pSrc2, IntPtr pDst, int len)
        {
            FloatPtr sour1 = new FloatPtr(pSrc1), sour2 = new FloatPtr(pSrc2), dest = new FloatPtr(pDst);

            for (int i = 0; i < len; i++)
                dest[i] = sour1[i] * sour2[i];
        }

        /// <summary>
        /// Squares each element in place.
        /// </summary>
        void IVip.Sqr_32f_I(IntPtr pSrcDst, int len)
        {
            // Float squares overflow to infinity once the magnitude exceeds about 1.84e19.
            FloatPtr dest = new FloatPtr(pSrcDst);

            for (int i = 0; i < len; i++)
                dest[i] = dest[i] * dest[i];
        }

        /// <summary>
        /// Adds the constant to every element in place.
        /// </summary>
        void IVip.AddC_32f_I(float val, IntPtr pSrcDst, int len)
        {
            FloatPtr dest = new FloatPtr(pSrcDst);

            for (int i = 0; i < len; i++)
                dest[i] = dest[i] + val;
        }

        /// <summary>
        /// Multiplies the destination by the source element by element in place.
        /// </summary>
        void IVip.Mul_32f_I(IntPtr pSrc, IntPtr pSrcDst, int len)
        {
            FloatPtr sour = new FloatPtr(pSrc), dest = new FloatPtr(pSrcDst);

            for (int i = 0; i < len; i++)
                dest[i] = dest[i] * sour[i];
        }

        /// <summary>
        /// Subtracts the constant from every element in place.
        /// </summary>
        void IVip.SubC_32f_I(float val, IntPtr pSrcDst, int len)
        {
            FloatPtr dest = new FloatPtr(pSrcDst);

            for (int i = 0; i < len; i++)
                dest[i] = dest[i] - val;
        }

        /// <summary>
        /// The square root is taken in double and narrowed back to float. Negative inputs produce
        /// NaN.
        /// </summary>
        void IVip.Sqrt_32f(IntPtr pSrc, IntPtr pDst, int len)
        {
            FloatPtr sour = new FloatPtr(pSrc), dest = new FloatPtr(pDst);

            for (int i = 0; i < len; i++)
                dest[i] = (float)Math.Sqrt((float)sour[i]);
        }

        /// <summary>
        /// The destination is the dividend and the source the divisor: dest[i] becomes dest[i] /
        /// src[i], so src 2 and dest 6 give 3.
        /// </summary>
        void IVip.Div_32f_I(IntPtr pSrc, IntPtr pSrcDst, int len)
        {
            FloatPtr sour = new FloatPtr(pSrc), dest = new FloatPtr(pSrcDst);
            for (int i = 0; i < len; i++)
                dest[i] = dest[i] / (float)sour[i];
        }

        /// <summary>
        /// Scales each element in place by val.
        /// </summary>
        void IVip.MulC_32f_I(float val, IntPtr pSrcDst, int len)
        {
            FloatPtr dest = new FloatPtr(pSrcDst);

            for (int i = 0; i < len; i++)
                dest[i] = (float)dest[i] * val;
        }

        /// <summary>
        /// A negative len is rejected and zero copies nothing. The copy runs forward one element at
        /// a time, so overlapping buffers must not have pDst start inside pSrc after its beginning.
        /// </summary>
        void IVip.Copy_32f(IntPtr pSrc, IntPtr pDst, int len)
        {
            if (len < 0)
            {
                throw new ArgumentException("Array length");
            }

            FloatPtr pSourceTemp = new FloatPtr(pSrc);
            FloatPtr pTargetTemp = new FloatPtr(pDst);

            for (int y = 0; y < len; y++)
            {
                pTargetTemp[y] = pSourceTemp[y];
            }
        }

        /// <summary>
        /// Relative L1 difference between two byte images: the sum of |a-b| divided by the sum of
        /// |b| over the region. For example, a row a {10,20} and b {12,16} gives (2+4)/(12+16) =
        /// 6/28, about 0.214.
        /// </summary>
        unsafe void IVip.NormRel_L1_8u_C1R(IntPtr pSrcDst, int src1Step, IntPtr pSrc2, int src2Step, IppiSize roiSize,
            out double pValue)
        {
            BytePtr pbytsSrcDst = new BytePtr(pSrcDst);
            BytePtr pbytsSrc2 = new BytePtr(pSrc2);

            src1Step /= 1;
            src2Step /= 1;

            int ksj;
            int ksi;
            // Both sums are int. Each pixel adds at most 255, so the region must stay below about
            // 8.4 million pixels for the totals to fit.
            int sum = 0;
            int sum1 = 0;
            for (ksi = 0; ksi < roiSize.height; ksi++)
            {
                unsafe
                {
                    byte* pbytByteSrcDstTemp = pbytsSrcDst.Ptr + ksi * src1Step;
                    byte* pbytByteSrc2Temp = pbytsSrc2.Ptr + ksi * src2Step;

                    for (ksj = 0; ksj < roiSize.width; ksj++)
                    {
                        sum += Math.Abs(*pbytByteSrcDstTemp - *pbytByteSrc2Temp);
                        sum1 += Math.Abs((short)(*pbytByteSrc2Temp));
                        pbytByteSrcDstTemp++;
                        pbytByteSrc2Temp++;
                    }
                }
            }
            // When the second image is all zeros over the region, the denominator is zero and the
            // result is reported as 0.0 instead of dividing.
            if (sum1 > 0)
            {
                pValue = (double)sum / (double)sum1;
            }
            else
            {
                pValue = 0.0;
            }
        }

        /// <summary>
        /// Fills len floats with val. A negative len throws, and zero writes nothing.
        /// </summary>
        void IVip.Set_32f(float val, IntPtr pDst, int len)
        {
            if (len < 0)
            {
                throw new ArgumentException("Array length");
            }

            FloatPtr pDestTemp = new FloatPtr(pDst);

            for (int i = 0; i < len; i++)
                pDestTemp[i] = val;
        }

        /// <summary>
        /// Allocates a padded single-channel float image and reports its row step in bytes through
        /// pStepBytes. Callers must use that step, not width*4, to reach the next row.
        /// </summary>
        FloatPtr IVip.Malloc_32f_C1(int widthPixels, int heightPixels, out int pStepBytes)
        {
            // The row size rounds up to a multiple of 64 bytes. Width 10 needs 40 bytes and gets a
            // step of 64, while width 17 needs 68 and gets 128.
            pStepBytes = (widthPixels * 4 + 63) / 64 * 64;
            int num_bytes = pStepBytes * heightPixels;
            IntPtr ptr = NativeMemory.VCL_AlsarenMemoryAllocate(@"OpenCV.NotImpl.cs", 846, num_bytes);
            return new FloatPtr(ptr);
        }

        /// <summary>
        /// Writes len zero floats.
        /// </summary>
        void IVip.Zero_32f(IntPtr pDst, int len)
        {
            FloatPtr pDestTemp = new FloatPtr(pDst);
            for (int i = 0; i < len; i++)
                pDestTemp[i] = 0;
        }

        /// <summary>
        /// Two-pass mean and standard deviation over the region. The first pass forms the mean, and
        /// the second sums squared deviations from it, which loses less precision than a single
        /// pass of sums and sums of squares.
        /// </summary>
        unsafe void IVip.Mean_StdDev_32f_C1R(IntPtr pSrc, int srcStep, IppiSize roiSize, out double pMean, out double pStdDev)
        {
            FloatPtr pSourceTemp = new FloatPtr(pSrc);
            srcStep /= 4;

            // compute the average value
            double sum = 0.0;
            for (int ksi = 0; ksi < roiSize.height; ksi++)
            {
                unsafe
                {
                    float* pfltFloatSrcTemp = pSourceTemp.Ptr + ksi * srcStep;

                    for (int ksj = 0; ksj < roiSize.width; ksj++)
                    {
                        sum += *pfltFloatSrcTemp;
                        pfltFloatSrcTemp++;
                    }
                }
            }

            // The pixel count is height*width in int. An empty region divides 0.0 by zero and
            // yields NaN for both outputs.
            pMean = sum / (roiSize.height * roiSize.width);

            // compute variance
            double variance = 0.0;
            for (int ksi = 0; ksi < roiSize.height; ksi++)
            {
                unsafe
                {
                    float* pfltFloatSrcTemp = pSourceTemp.Ptr + ksi * srcStep;

                    for (int ksj = 0; ksj < roiSize.width; ksj++)
                    {
                        double diff = *pfltFloatSrcTemp - pMean;
                        variance += diff * diff;
                        pfltFloatSrcTemp++;
                    }
                }
            }

            // The divisor is the pixel count, not count minus one, so this is the population
            // deviation. Values 1, 2, 3, 4 give a mean of 2.5, a variance of 1.25 and a result of
            // about 1.118.
            pStdDev = Math.Sqrt(variance / (roiSize.height * roiSize.width));
        }

        /// <summary>
        /// Writes offset + slope*i in float. Offset 1 and slope 0.5 give 1, 1.5, 2, 2.5 and so on.
        /// </summary>
        void IVip.VectorRamp_32f(IntPtr pDst, int len, float offset, float slope)
        {
            FloatPtr pDestTemp = new FloatPtr(pDst);
            for (int i = 0; i < len; i++)
                pDestTemp[i] = offset + slope * i;
        }

        /// <summary>
        /// The hint is not consulted. Accumulation is a plain float running sum, so a very long
        /// series loses small terms: once the sum reaches 16777216, adding 1 no longer changes it.
        /// </summary>
        void IVip.Sum_32f(IntPtr pSrc, int len, out float pSum, IppHintAlgorithm hint)
        {
            pSum = 0.0f;

            FloatPtr pSourceTemp = new FloatPtr(pSrc);

            for (int i = 0; i < len; i++)
                pSum += pSourceTemp[i];
        }

        /// <summary>
        /// Fills len 32-bit integers through the VIntPtr indexer.
        /// </summary>
        void IVip.Set_32s(int val, IntPtr pDst, int len)
        {
            VIntPtr pDestTemp = new VIntPtr(pDst);

            for (int i = 0; i < len; i++)
                pDestTemp[i] = val;
        }

        /// <summary>
        /// Adds the source region into the destination region row by row. Each row pointer is
        /// recomputed from the converted step, so row padding beyond width is never read or
        /// written.
        /// </summary>
        unsafe void IVip.Add_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            FloatPtr pSrcTemp = new FloatPtr(pSrc);
            FloatPtr pSdTemp = new FloatPtr(pSrcDst);

            srcStep /= 4;
            srcDstStep /= 4;

            int ksj;
            int ksi;
            for (ksi = 0; ksi < roiSize.height; ksi++)
            {
                unsafe
                {
                    float* pfltFloatSrcDstTemp = pSdTemp.Ptr + ksi * srcDstStep;
                    float* pfltFloatSrcTemp = pSrcTemp.Ptr + ksi * srcStep;

                    for (ksj = 0; ksj < roiSize.width; ksj++)
                    {
                        *pfltFloatSrcDstTemp = *pfltFloatSrcDstTemp + *pfltFloatSrcTemp;
                        pfltFloatSrcDstTemp++;
                        pfltFloatSrcTemp++;
                    }
                }
            }
        }

        /// <summary>
        /// Divides every pixel of the region in place by value. A zero value gives infinities, or
        /// NaN for zero pixels.
        /// </summary>
        unsafe void IVip.DivC_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            FloatPtr pSrcDstTemp = new FloatPtr(pSrcDst);

            srcDstStep /= 4;

            int ksi;
            int ksj;
            for (ksi = 0; ksi < roiSize.height; ksi++)
            {
                unsafe
                {
                    float* pfltFloatSrcDstTemp = pSrcDstTemp.Ptr + ksi * srcDstStep;

                    for (ksj = 0; ksj < roiSize.width; ksj++)
                    {
                        *pfltFloatSrcDstTemp = *pfltFloatSrcDstTemp / value;
                        pfltFloatSrcDstTemp++;
                    }
                }
            }
        }

        /// <summary>
        /// Raises values below threshold up to it: threshold 0 turns -2.5 into 0 and leaves 3
        /// unchanged. NaN pixels compare false and stay NaN.
        /// </summary>
        unsafe void IVip.Threshold_LT_32f_C1IR(IntPtr pSrcDst, int srcDstStep, IppiSize roiSize, float threshold)
        {
            FloatPtr pSrcDstTemp = new FloatPtr(pSrcDst);

            srcDstStep /= 4;

            int ksi;
            int ksj;
            for (ksi = 0; ksi < roiSize.height; ksi++)
            {
                unsafe
                {
                    float* pfltFloatSrcDstTemp = pSrcDstTemp.Ptr + ksi * srcDstStep;

                    for (ksj = 0; ksj < roiSize.width; ksj++)
                    {
                        if (*pfltFloatSrcDstTemp < threshold)
                        {
                            *pfltFloatSrcDstTemp = threshold;
                        }

                        pfltFloatSrcDstTemp++;
                    }
                }
            }
        }

        /// <summary>
        /// Each output is pSrc2 divided by pSrc1, so src1 2 and src2 6 give 3. A zero in pSrc1
        /// yields infinity, or NaN if the matching pSrc2 pixel is also zero.
        /// </summary>
        unsafe void IVip.Div_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            FloatPtr pSourceTemp1 = new FloatPtr(pSrc1);
            FloatPtr pSourceTemp2 = new FloatPtr(pSrc2);
            FloatPtr pTargetTemp = new FloatPtr(pDst);

            src1Step /= 4;
            src2Step /= 4;
            dstStep /= 4;

            int ksj;
            int ksi;
            for (ksi = 0; ksi < roiSize.height; ksi++)
            {
                unsafe
                {
                    float* pfltFloatSrc1Temp = pSourceTemp1.Ptr + ksi * src1Step;
                    float* pfltFloatSrc2Temp = pSourceTemp2.Ptr + ksi * src2Step;
                    float* pfltFloatDstTemp = pTargetTemp.Ptr + ksi * dstStep;

                    for (ksj = 0; ksj < roiSize.width; ksj++)
                    {
                        *pfltFloatDstTemp = *pfltFloatSrc2Temp / *pfltFloatSrc1Temp;
                        pfltFloatSrc1Temp++;
                        pfltFloatSrc2Temp++;
                        pfltFloatDstTemp++;
                    }
                }
            }
        }

        /// <summary>
        /// Fills only width pixels per row, so the padding between the ROI and the next row step
        /// keeps its previous contents.
        /// </summary>
        unsafe IppStatus IVip.Set_32f_C1R(Single value, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            FloatPtr pTargetTemp = new FloatPtr(pDst);

            dstStep /= 4;

            int ksi;
            int ksj;
            for (ksi = 0; ksi < roiSize.height; ksi++)
            {
                unsafe
                {
                    float* pfltFloatDstCopyTo = pTargetTemp.Ptr + ksi * dstStep;

                    for (ksj = 0; ksj < roiSize.width; ksj++)
                    {
                        *pfltFloatDstCopyTo = value;
                        pfltFloatDstCopyTo++;
                    }
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Each output is pSrc2 minus pSrc1, matching the order of Sub_64f.
        /// </summary>
        unsafe IppStatus IVip.Sub_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            FloatPtr pSourceTemp1 = new FloatPtr(pSrc1);
            FloatPtr pSourceTemp2 = new FloatPtr(pSrc2);
            FloatPtr pTargetTemp = new FloatPtr(pDst);

            src1Step /= 4;
            src2Step /= 4;
            dstStep /= 4;

            int ksj;
            int ksi;
            for (ksi = 0; ksi < roiSize.height; ksi++)
            {
                unsafe
                {
                    float* pfltFloatSrc1Temp = pSourceTemp1.Ptr + ksi * src1Step;
                    float* pfltFloatSrc2Temp = pSourceTemp2.Ptr + ksi * src2Step;
                    float* pfltFloatDstTemp = pTargetTemp.Ptr + ksi * dstStep;

                    for (ksj = 0; ksj < roiSize.width; ksj++)
                    {
                        *pfltFloatDstTemp = *pfltFloatSrc2Temp - *pfltFloatSrc1Temp;
                        pfltFloatSrc1Temp++;
                        pfltFloatSrc2Temp++;
                        pfltFloatDstTemp++;
                    }
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Subtracts a constant from each source pixel into a separate destination with its own
        /// step.
        /// </summary>
        unsafe void IVip.SubC_32f_C1R(IntPtr pSrc, int srcStep, float value, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            FloatPtr pSourceTemp = new FloatPtr(pSrc);
            FloatPtr pTragetTemp = new FloatPtr(pDst);

            srcStep /= 4;
            dstStep /= 4;

            int ksj;
            int ksi;
            for (ksi = 0; ksi < roiSize.height; ksi++)
            {
                unsafe
                {
                    float* pfltFloatSrcTemp = pSourceTemp.Ptr + ksi * srcStep;
                    float* pfltFloatDstTemp = pTragetTemp.Ptr + ksi * dstStep;

                    for (ksj = 0; ksj < roiSize.width; ksj++)
                    {
                        *pfltFloatDstTemp = *pfltFloatSrcTemp - value;
                        pfltFloatSrcTemp++;
                        pfltFloatDstTemp++;
                    }
                }
            }
        }

        /// <summary>
        /// Accumulates squares: srcDst += src*src in float, so accumulator 1 and source 3 give 10.
        /// Repeated calls over a series of images sum their squares pixel by pixel.
        /// </summary>
        unsafe void IVip.AddSquare_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            FloatPtr pSourceTemp = new FloatPtr(pSrc);
            FloatPtr pTragetTemp = new FloatPtr(pSrcDst);

            srcStep /= 4;
            srcDstStep /= 4;

            int ksj;
            int ksi;
            for (ksi = 0; ksi < roiSize.height; ksi++)
            {
                unsafe
                {
                    float* pfltFloatSrcTemp = pSourceTemp.Ptr + ksi * srcStep;
                    float* pfltFloatSrcDstTemp = pTragetTemp.Ptr + ksi * srcDstStep;

                    for (ksj = 0; ksj < roiSize.width; ksj++)
                    {
                        float temp = *pfltFloatSrcTemp;
                        *pfltFloatSrcDstTemp = *pfltFloatSrcDstTemp + temp * temp;
                        pfltFloatSrcTemp++;
                        pfltFloatSrcDstTemp++;
                    }
                }
            }
        }

        /// <summary>
        /// Raises a[i] to b[i] in double and narrows to float. Math.Pow gives NaN for a negative
        /// base with a non-integer exponent, such as -8 to the power 1/3, and a zero base with a
        /// negative exponent gives infinity.
        /// </summary>
        IppStatus IVip.Pow_32f_A21(IntPtr a, IntPtr b, IntPtr r, int n)
        {
            FloatPtr pfltSource = new FloatPtr(a);
            FloatPtr pfltSource1 = new FloatPtr(b);
            FloatPtr pfltTarget = new FloatPtr(r);

            for (int i = 0; i < n; i++)
                pfltTarget[i] = (float)Math.Pow(pfltSource[i], pfltSource1[i]);

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Scales each element by val into a separate buffer of len floats.
        /// </summary>
        void IVip.MulC_32f(IntPtr pSrc, float val, IntPtr pDst, int len)
        {
            FloatPtr pSourceTemp = new FloatPtr(pSrc);
            FloatPtr pTargetTemp = new FloatPtr(pDst);

            for (int i = 0; i < len; i++)
            {
                pTargetTemp[i] = pSourceTemp[i] * val;
            }
        }

        /// <summary>
        /// Natural log in double, narrowed to float: zero gives negative infinity and negative
        /// inputs give NaN.
        /// </summary>
        IppStatus IVip.Ln_32f_A21(IntPtr a, IntPtr r, int n)
        {
            FloatPtr pfltSource = new FloatPtr(a);
            FloatPtr pfltTarget = new FloatPtr(r);

            for (int i = 0; i < n; i++)
                pfltTarget[i] = (float)Math.Log(pfltSource[i]);

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Base-10 log with the same edge cases as Ln_32f_A21. For example, 1000 gives 3.
        /// </summary>
        IppStatus IVip.Log10_32f_A21(IntPtr a, IntPtr r, int n)
        {
            FloatPtr pfltSource = new FloatPtr(a);
            FloatPtr pfltTarget = new FloatPtr(r);

            for (int i = 0; i < n; i++)
                pfltTarget[i] = (float)Math.Log10(pfltSource[i]);

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Scales each region pixel by value into a separate destination. The two steps are
        /// independent, so a padded source can be written into a tightly packed destination.
        /// </summary>
        unsafe IppStatus IVip.MulC_32f_C1R(float value, IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            unsafe
            {
                FloatPtr pSourceTemp = new FloatPtr(pSrc);
                FloatPtr pTargetTemp = new FloatPtr(pDst);

                srcStep /= 4;
                dstStep /= 4;

                int ksj;
                int ksi;
                for (ksi = 0; ksi < roiSize.height; ksi++)
                {
                    float* pfltFloatSrcTemp = pSourceTemp.Ptr + ksi * srcStep;
                    float* pfltFloatDstTemp = pTargetTemp.Ptr + ksi * dstStep;

                    for (ksj = 0; ksj < roiSize.width; ksj++)
                    {
                        *pfltFloatDstTemp = *pfltFloatSrcTemp * value;

                        pfltFloatDstTemp++;
                        pfltFloatSrcTemp++;
                    }
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// In-place scaling of each region pixel; the row padding is untouched.
        /// </summary>
        unsafe IppStatus IVip.MulC_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            unsafe
            {
                FloatPtr pSrcDstTemp = new FloatPtr(pSrcDst);

                srcDstStep /= 4;

                int ksj;
                int ksi;
                for (ksi = 0; ksi < roiSize.height; ksi++)
                {
                    float* pfltFloatSrcTemp = pSrcDstTemp.Ptr + ksi * srcDstStep;

                    for (ksj = 0; ksj < roiSize.width; ksj++)
                    {
                        *pfltFloatSrcTemp = *pfltFloatSrcTemp * value;
                        pfltFloatSrcTemp++;
                    }
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// In-place addition of a constant to each region pixel.
        /// </summary>
        unsafe IppStatus IVip.AddC_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            unsafe
            {
                FloatPtr pSrcDstTemp = new FloatPtr(pSrcDst);

                srcDstStep /= 4;

                int ksj;
                int ksi;
                for (ksi = 0; ksi < roiSize.height; ksi++)
                {
                    float* pfltFloatSrcDstTemp = pSrcDstTemp.Ptr + ksi * srcDstStep;

                    for (ksj = 0; ksj < roiSize.width; ksj++)
                    {
                        *pfltFloatSrcDstTemp = *pfltFloatSrcDstTemp + value;
                        pfltFloatSrcDstTemp++;
                    }
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// In-place subtraction of a constant from each region pixel.
        /// </summary>
        unsafe IppStatus IVip.SubC_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            unsafe
            {
                FloatPtr pbytsSrcDst = new FloatPtr(pSrcDst);

                srcDstStep /= 4;

                int ksi;
                int ksj;
                for (ksi = 0; ksi < roiSize.height; ksi++)
                {
                    float* pSrcDstTemp = pbytsSrcDst.Ptr + ksi * srcDstStep;

                    for (ksj = 0; ksj < roiSize.width; ksj++)
                    {
                        *pSrcDstTemp = *pSrcDstTemp - value;
                        pSrcDstTemp++;
                    }
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Out-of-place form of the two-sided threshold. In-band pixels are copied explicitly, so
        /// every destination pixel in the ROI is written, unlike the in-place variant, which leaves
        /// in-band pixels alone.
        /// </summary>
        unsafe IppStatus IVip.Threshold_LTValGTVal_32f_C1R(IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep, IppiSize roiSize, float thresholdLT, float valueLT,
            float thresholdGT, float valueGT)
        {
            unsafe
            {
                FloatPtr pbytsSrc = new FloatPtr(pSrc);
                FloatPtr pbytsDst = new FloatPtr(pDst);

                srcStep /= 4;
                dstStep /= 4;

                int ksi;
                int ksj;

                for (ksi = 0; ksi < roiSize.height; ksi++)
                {
                    float* pbytByteSrcTemp = pbytsSrc.Ptr + ksi * srcStep;
                    float* pbytByteDstTemp = pbytsDst.Ptr + ksi * dstStep;

                    for (ksj = 0; ksj < roiSize.width; ksj++)
                    {
                        float currentPixelValue = *pbytByteSrcTemp;

                        // compare current pixel value with threshold
                        if (currentPixelValue < thresholdLT)
                        {
                            // store replace value in memory instead of the input pixel value
                            *pbytByteDstTemp = valueLT;
                        }
                        else if (currentPixelValue > thresholdGT)
                        {
                            // store replace value in memory instead of the input pixel value
                            *pbytByteDstTemp = valueGT;
                        }
                        else
                        {
                            *pbytByteDstTemp = currentPixelValue;
                        }

                        pbytByteSrcTemp++;
                        pbytByteDstTemp++;
                    }
                }
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Element-wise product of two regions into a third, with each image using its own row
        /// step.
        /// </summary>
        unsafe IppStatus IVip.Mul_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step,
            IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            unsafe
            {
                FloatPtr pSourceTemp1 = new FloatPtr(pSrc1);
                FloatPtr pSourceTemp2 = new FloatPtr(pSrc2);
                FloatPtr pTargetTemp = new FloatPtr(pDst);

                src1Step /= 4;
                src2Step /= 4;
                dstStep /= 4;

                int ksj;
                int ksi;
                for (ksi = 0; ksi < roiSize.height; ksi++)
                {
                    float* pfltFloatSrc1Temp = pSourceTemp1.Ptr + ksi * src1Step;
                    float* pfltFloatSrc2Temp = pSourceTemp2.Ptr + ksi * src2Step;
                    float* pfltFloatDstTemp = pTargetTemp.Ptr + ksi * dstStep;

                    for (ksj = 0; ksj < roiSize.width; ksj++)
                    {
                        *pfltFloatDstTemp = *pfltFloatSrc1Temp * *pfltFloatSrc2Temp;
                        pfltFloatDstTemp++;
                        pfltFloatSrc1Temp++;
                        pfltFloatSrc2Temp++;
                    }
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// In-place region product, declared on the class rather than through IVip.
        /// </summary>
        public unsafe IppStatus Mul_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDest, int srcDestStep, IppiSize roiSize)
        {
            FloatPtr pSrcTemp = new FloatPtr(pSrc);
            FloatPtr pTartTemp = new FloatPtr(pSrcDest);
            srcStep /= 4;
            srcDestStep /= 4;

            int ksj, ksi;
            for (ksi = 0; ksi < roiSize.height; ksi++)
            {
                float* pfltFloatSrcTemp = pSrcTemp.Ptr + ksi * srcStep;
                float* pfltFloatSrcDestTemp = pTartTemp.Ptr + ksi * srcDestStep;

                for (ksj = 0; ksj < roiSize.width; ksj++)
                {
                    *pfltFloatSrcDestTemp = (*pfltFloatSrcTemp) * (*pfltFloatSrcDestTemp);
                    pfltFloatSrcTemp++;
                    pfltFloatSrcDestTemp++;
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Element-wise sum of two regions into a third.
        /// </summary>
        unsafe IppStatus IVip.Add_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            unsafe
            {
                FloatPtr pSourceTemp1 = new FloatPtr(pSrc1);
                FloatPtr pSourceTemp2 = new FloatPtr(pSrc2);
                FloatPtr pTargetTemp = new FloatPtr(pDst);

                src1Step /= 4;
                src2Step /= 4;
                dstStep /= 4;

                int ksj;
                int ksi;
                for (ksi = 0; ksi < roiSize.height; ksi++)
                {
                    float* pfltFloatSrc1Temp = pSourceTemp1.Ptr + ksi * src1Step;
                    float* pfltFloatSrc2Temp = pSourceTemp2.Ptr + ksi * src2Step;
                    float* pfltFloatDstTemp = pTargetTemp.Ptr + ksi * dstStep;

                    for (ksj = 0; ksj < roiSize.width; ksj++)
                    {
                        *pfltFloatDstTemp = *pfltFloatSrc1Temp + *pfltFloatSrc2Temp;
                        pfltFloatDstTemp++;
                        pfltFloatSrc1Temp++;
                        pfltFloatSrc2Temp++;
                    }
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// The destination becomes destination minus source, consistent with the pSrc2 - pSrc1
        /// convention, since pSrcDst plays the second operand.
        /// </summary>
        unsafe IppStatus IVip.Sub_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            unsafe
            {
                FloatPtr pSrcTemp = new FloatPtr(pSrc);
                FloatPtr pSadTemp = new FloatPtr(pSrcDst);

                srcStep /= 4;
                srcDstStep /= 4;

                int ksj;
                int ksi;
                for (ksi = 0; ksi < roiSize.height; ksi++)
                {
                    float* pfltFloatSrcDstTemp = pSadTemp.Ptr + ksi * srcDstStep;
                    float* pfltFloatSrcTemp = pSrcTemp.Ptr + ksi * srcStep;

                    for (ksj = 0; ksj < roiSize.width; ksj++)
                    {
                        *pfltFloatSrcDstTemp = *pfltFloatSrcDstTemp - *pfltFloatSrcTemp;
                        pfltFloatSrcDstTemp++;
                        pfltFloatSrcTemp++;
                    }
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// The destination becomes destination divided by source, so the source pixels are the
        /// divisors.
        /// </summary>
        unsafe IppStatus IVip.Div_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            unsafe
            {
                FloatPtr pSrcTemp = new FloatPtr(pSrc);
                FloatPtr pSadTemp = new FloatPtr(pSrcDst);

                srcStep /= 4;
                srcDstStep /= 4;

                int ksj;
                int ksi;
                for (ksi = 0; ksi < roiSize.height; ksi++)
                {
                    float* pfltFloatSrcDstTemp = pSadTemp.Ptr + ksi * srcDstStep;
                    float* pfltFloatSrcTemp = pSrcTemp.Ptr + ksi * srcStep;

                    for (ksj = 0; ksj < roiSize.width; ksj++)
                    {
                        *pfltFloatSrcDstTemp = *pfltFloatSrcDstTemp / *pfltFloatSrcTemp;
                        pfltFloatSrcDstTemp++;
                        pfltFloatSrcTemp++;
                    }
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Single-channel bytes, so each row copies exactly width bytes. The division by 1 leaves
        /// the steps as byte offsets.
        /// </summary>
        unsafe IppStatus IVip.Copy_8u_C1R(System.IntPtr pSrc, int srcStep, System.IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            {
                BytePtr pSourceTemp = new BytePtr(pSrc);
                BytePtr pTragetTemp = new BytePtr(pSrcDst);

                srcStep /= 1;
                srcDstStep /= 1;
                for (int y = 0; y < roiSize.height; y++)
                {
                    NativeMemory.Copy(new IntPtr(pTragetTemp.Ptr + y * srcDstStep), new IntPtr(pSourceTemp.Ptr + y * srcStep), roiSize.width);
                }
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Four interleaved byte channels per pixel, so each row copies width*4 bytes. The steps
        /// are already byte offsets and are used without conversion.
        /// </summary>
        unsafe IppStatus IVip.Copy_8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            {
                BytePtr pSourceTemp = new BytePtr(pSrc);
                BytePtr pTragetTemp = new BytePtr(pDst);

                for (int y = 0; y < roiSize.height; y++)
                {
                    NativeMemory.Copy(new IntPtr(pTragetTemp.Ptr + y * dstStep), new IntPtr(pSourceTemp.Ptr + y * srcStep), roiSize.width * 4);
                }
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Writes len zero bytes.
        /// </summary>
        void IVip.Zero_8u(IntPtr pDst, int len)
        {
            BytePtr dest = new BytePtr(pDst);
            for (int i = 0; i < len; i++)
                dest[i] = 0;
        }

        // Computes accumulative product in the form of accumulator += product, where
        // product is the result of a sourceImage_1 * sourceImage_2 operation

        // pSrc1: Pointer to the first source image buffer, sourceImage_1.
        // src1Step: Step in bytes through the first source image buffer, sourceImage_1.
        // pSrc2: Pointer to the second source image buffer, and is of the same ROI size, sourceImage_2.
        // src2Step: Step in bytes through the second source image buffer, sourceImage_2.
        // pSrcDst: Pointer to the destination image accumulator, sourceImageDestination.
        // srcDstStep: Step in bytes through the destination image buffer, sourceImageDestination.
        // roiSize: Size of the destination ROI in pixels.
        unsafe IppStatus IVip.AddProduct_32f_C1IR(IntPtr pSrc1, int src1Step,
            IntPtr pSrc2, int src2Step, IntPtr pSrcDst, int srcDstStep,
            IppiSize roiSize)
        {
            unsafe
            {
                FloatPtr pSourceTemp1 = new FloatPtr(pSrc1);
                FloatPtr pSourceTemp2 = new FloatPtr(pSrc2);
                FloatPtr pTargetTemp = new FloatPtr(pSrcDst);

                // Byte steps become float offsets as elsewhere. The product is added to the
                // existing accumulator, so accumulator 1 with sources 2 and 3 becomes 7.
                src1Step /= 4;
                src2Step /= 4;
                srcDstStep /= 4;

                int ksj;
                int ksi;
                for (ksi = 0; ksi < roiSize.height; ksi++)
                {
                    float* pfltFloatSrc1Temp = pSourceTemp1.Ptr + ksi * src1Step;
                    float* pfltFloatSrc2Temp = pSourceTemp2.Ptr + ksi * src2Step;
                    float* pfltFloatDstTemp = pTargetTemp.Ptr + ksi * srcDstStep;

                    for (ksj = 0; ksj < roiSize.width; ksj++)
                    {
                        *pfltFloatDstTemp = *pfltFloatDstTemp + *pfltFloatSrc1Temp * *pfltFloatSrc2Temp;
                        pfltFloatDstTemp++;
                        pfltFloatSrc1Temp++;
                        pfltFloatSrc2Temp++;
                    }
                }
            }
            return IppStatus.ippStsNoErr;

        }

        /// <summary>
        /// Pads each row up to a multiple of 64 bytes and returns that step. Width 100 gets 128,
        /// width 64 stays 64, and width 0 allocates nothing per row.
        /// </summary>
        BytePtr IVip.Malloc_8u_C1(int widthPixels, int heightPixels, out int pStepBytes)
        {
            pStepBytes = (widthPixels + 63) / 64 * 64;
            int num_bytes = pStepBytes * heightPixels;
            IntPtr ptr = NativeMemory.VCL_AlsarenMemoryAllocate(@"OpenCV.NotImpl.cs", 1421, num_bytes);
            return new BytePtr(ptr);
        }

        DoublePtr IVip.Malloc_64f(int len)
        {
            // Eight bytes per double, so len 100 requests 800 bytes.
            int num_bytes = 8 * len;
            IntPtr ptr = NativeMemory.VCL_AlsarenMemoryAllocate(@"OpenCV.NotImpl.cs", 1428, num_bytes);
            return new DoublePtr(ptr);
        }

        /// <summary>
        /// offset and slope are floats, so offset + slope*i is evaluated in float precision and
        /// only widened to double when stored.
        /// </summary>
        IppStatus IVip.VectorRamp_64f(IntPtr pDst, int len, float offset, float slope)
        {
            DoublePtr pDestTemp = new DoublePtr(pDst);
            for (int i = 0; i < len; i++)
                pDestTemp[i] = offset + slope * i;
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// A negative len is rejected. Doubles are copied forward one at a time.
        /// </summary>
        IppStatus IVip.Copy_64f(IntPtr pSrc, IntPtr pDst, int len)
        {
            if (len < 0)
            {
                throw new ArgumentException("Array length");
            }

            DoublePtr pSourceTemp = new DoublePtr(pSrc);
            DoublePtr pTargetTemp = new DoublePtr(pDst);

            for (int y = 0; y < len; y++)
            {
                pTargetTemp[y] = pSourceTemp[y];
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Copies count vectors of len floats. The element strides must be exactly 4 bytes, meaning
        /// each vector is contiguous, while srcStride0 and dstStride0 are the byte distances
        /// between vector starts and are converted to float counts.
        /// </summary>
        IppStatus IVip.Copy_va_32f_SS(IntPtr pSrc, int srcStride0, int srcStride2, IntPtr pDst, int dstStride0, int dstStride2, int len, int count)
        {
            if (len < 0 || count < 0 || srcStride2 != 4 || dstStride2 != 4)
            {
                throw new ArgumentException("Argument Error");
            }

            FloatPtr pSourceTemp = new FloatPtr(pSrc);
            FloatPtr pTargetTemp = new FloatPtr(pDst);

            srcStride0 /= 4;
            dstStride0 /= 4;

            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < len; j++)
                {
                    pTargetTemp[i * dstStride0 + j] = pSourceTemp[i * srcStride0 + j];
                }
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Subtracts sumI from len strided elements. Both strides must be positive byte multiples
        /// of 4, so a srcStride of 8 reads every second float: element i comes from float index
        /// 2*i.
        /// </summary>
        IppStatus IVip.Sub_vc_32f(IntPtr pSrc, int srcStride, float sumI, IntPtr pDst, int dstStride, int len)
        {
            if (len < 0 || srcStride <= 0 || dstStride < 4 || dstStride % 4 != 0 || srcStride % 4 != 0)
            {
                throw new ArgumentException("Argument Error");
            }

            FloatPtr pSourceTemp = new FloatPtr(pSrc);
            FloatPtr pTargetTemp = new FloatPtr(pDst);

            srcStride /= 4;
            dstStride /= 4;

            for (int i = 0; i < len; i++)
            {
                pTargetTemp[i * dstStride] = pSourceTemp[i * srcStride] - sumI;
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Matrix-vector product: result i is the sum over j below row of matrix element
        /// i*src1Stride1+j times vector element j. Row starts use the converted src1Stride1, while
        /// the vector and the results are addressed contiguously. For example, [[1,2,3],[4,5,6]]
        /// times [1,0,1] gives [4,10].
        /// </summary>
        IppStatus IVip.Mul_mv_32f(IntPtr pSrc1, int src1Stride1, int src1Stride2, int row, int count, IntPtr pSrc2, int src2Stride1, int src2Stride2, IntPtr pDst, int dstStride)
        {
            FloatPtr pSourceTemp1 = new FloatPtr(pSrc1);
            FloatPtr pSourceTemp2 = new FloatPtr(pSrc2);
            FloatPtr pTargetTemp = new FloatPtr(pDst);

            src1Stride1 /= 4;
            src2Stride1 /= 4;
            dstStride /= 4;

            for (int i = 0; i < count; i++)
            {
                pTargetTemp[i] = 0;
                for (int j = 0; j < row; j++)
                {
                    pTargetTemp[i] = pTargetTemp[i] + pSourceTemp1[i * src1Stride1 + j] * pSourceTemp2[j];
                }
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// sfd1 and sfd2 are byte strides between successive elements: 8 reads contiguous doubles
        /// and 24 reads every third. The running sum is kept in double.
        /// </summary>
        IppStatus IVip.DotProduct_vv_64f(IntPtr pSrc1, int sfd1, IntPtr pSrc2, int sfd2, out double Amplitude, int len)
        {
            Amplitude = 0;
            DoublePtr pbytoSrc1 = new DoublePtr(pSrc1);
            DoublePtr pbytoSrc2 = new DoublePtr(pSrc2);

            sfd1 /= 8;
            sfd2 /= 8;
            for (int i = 0; i < len; i++)
            {
                Amplitude = Amplitude + (pbytoSrc1[i * sfd1] * pbytoSrc2[i * sfd2]);
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Multiplies count rows of len doubles by dpValue. Row starts come from the converted
        /// Stride1 values, and elements within a row are taken as contiguous.
        /// </summary>
        IppStatus IVip.Mul_mc_64f(IntPtr pSrc, int srcStride1, int srcStride2, double dpValue, IntPtr pSrcDst, int srcDstStride1, int srcDstStride2, int len, int count)
        {
            DoublePtr pbytoSrc1 = new DoublePtr(pSrc);
            DoublePtr pbytoDst = new DoublePtr(pSrcDst);

            srcStride1 /= 8;
            srcDstStride1 /= 8;

            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < len; j++)
                {
                    pbytoDst[i * srcDstStride1 + j] = pbytoSrc1[i * srcStride1 + j] * dpValue;
                }
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Float version of Mul_mc_64f with the same addressing.
        /// </summary>
        IppStatus IVip.Mul_mc_32f(IntPtr pSrc, int srcStride1, int srcStride2, float dpValue, IntPtr pSrcDst, int srcDstStride1, int srcDstStride2, int len, int count)
        {
            FloatPtr pbytsSrc = new FloatPtr(pSrc);
            FloatPtr pbytsSrcDst = new FloatPtr(pSrcDst);

            srcStride1 /= 4;
            srcDstStride1 /= 4;

            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < len; j++)
                {
                    pbytsSrcDst[i * srcDstStride1 + j] = pbytsSrc[i * srcStride1 + j] * dpValue;
                }
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Computes the transpose of src1 times src2: dest[i][j] is the sum over k below height1 of
        /// src1[k][i]*src2[k][j], giving a len1 by len2 result. For example, src1 rows [1,2],[3,4]
        /// with src2 rows [5],[6] give dest 23 and 34.
        /// </summary>
        IppStatus IVip.Mul_tm_32f(IntPtr pSrc1, int src1Stride1, int src1Stride2, int len1, int height1, IntPtr pSrc2, int src2Stride1, int src2Stride2, int len2, int height2, IntPtr pDst, int dstStride1, int dstStride2)
        {
            FloatPtr pbytsSrc = new FloatPtr(pSrc1);
            FloatPtr pbytsSrcDst = new FloatPtr(pSrc2);
            FloatPtr pDest = new FloatPtr(pDst);

            src1Stride1 /= 4;
            src2Stride1 /= 4;
            dstStride1 /= 4;

            for (int i = 0; i < len1; i++)
            {
                for (int j = 0; j < len2; j++)
                {
                    pDest[i * dstStride1 + j] = 0;

                    for (int k = 0; k < height1; k++)
                    {
                        // Source indices i+k*stride step down column i of src1 and column j of
                        // src2. Each element within a row is read at unit offset, and each row at
                        // the converted Stride1.
                        pDest[i * dstStride1 + j] = pDest[i * dstStride1 + j] + (pbytsSrc[i + k * src1Stride1] * pbytsSrcDst[j + k * src2Stride1]);
                    }
                }
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Double version of Mul_tm_32f with identical indexing and result shape.
        /// </summary>
        IppStatus IVip.Mul_tm_64f(IntPtr pSrc1, int src1Stride1, int src1Stride2, int len1, int height1, IntPtr pSrc2, int src2Stride1, int src2Stride2, int len2, int height2, IntPtr pDst, int dstStride1, int dstStride2)
        {
            DoublePtr pbytsSrc = new DoublePtr(pSrc1);
            DoublePtr pbytsSrcDst = new DoublePtr(pSrc2);
            DoublePtr pDest = new DoublePtr(pDst);

            src1Stride1 /= 8;
            src2Stride1 /= 8;
            dstStride1 /= 8;

            for (int i = 0; i < len1; i++)
            {
                for (int j = 0; j < len2; j++)
                {
                    pDest[i * dstStride1 + j] = 0;

                    for (int k = 0; k < height1; k++)
                    {
                        pDest[i * dstStride1 + j] = pDest[i * dstStride1 + j] + (pbytsSrc[i + k * src1Stride1] * pbytsSrcDst[j + k * src2Stride1]);
                    }
                }
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Rows of pDest are addressed with src2Width as the row length, and both sources are read
        /// as dense using their widths; the converted strides are not used for addressing.
        /// </summary>
        IppStatus IVip.Mul_mm_64f(IntPtr pSrc1, int src1Stride1, int src1Stride2, int src1Width, int src1Height, IntPtr pSrc2, int src2Stride1, int src2Stride2, int src2Width, int src2Height, IntPtr pDst, int dstStride1, int dstStride2)
        {
            DoublePtr pbytsSrc = new DoublePtr(pSrc1);
            DoublePtr pbytsSrcDst = new DoublePtr(pSrc2);
            DoublePtr pDest = new DoublePtr(pDst);

            src1Stride1 /= 8;
            src2Stride1 /= 8;
            dstStride1 /= 8;

            // Standard product dest[i][j] = sum over k of src1[i][k]*src2[k][j], giving src1Height
            // rows of src2Width columns. For example, [[1,2]] times [[3],[4]] gives 11.
            for (int i = 0; i < src1Height; i++)
            {
                for (int j = 0; j < src2Width; j++)
                {
                    pDest[i * src2Width + j] = 0;

                    for (int k = 0; k < src1Width; k++)
                    {
                        pDest[i * src2Width + j] = pDest[i * src2Width + j] + (pbytsSrc[i * src1Width + k] * pbytsSrcDst[j + k * src2Width]);
                    }
                }
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Multiplies src1 by the transpose of src2: dest[i][j] = sum over k of
        /// src1[i][k]*src2[j][k], giving src1Height by src2Height, with dense indexing by the
        /// widths. [[1,2]] against rows [3,4] and [5,6] gives [11,17].
        /// </summary>
        IppStatus IVip.Mul_mt_64f(IntPtr pSrc1, int src1Stride1, int src1Stride2, int src1Width, int src1Height, IntPtr pSrc2, int src2Stride1, int src2Stride2, int src2Width, int src2Height, IntPtr pDst, int dstStride1, int dstStride2)
        {
            DoublePtr pbytsSrc = new DoublePtr(pSrc1);
            DoublePtr pbytsSrcDst = new DoublePtr(pSrc2);
            DoublePtr pDest = new DoublePtr(pDst);

            src1Stride1 /= 8;
            src2Stride1 /= 8;
            dstStride1 /= 8;

            for (int i = 0; i < src1Height; i++)
            {
                for (int j = 0; j < src2Height; j++)
                {
                    pDest[i * src2Height + j] = 0;

                    for (int k = 0; k < src1Width; k++)
                    {
                        pDest[i * src2Height + j] = pDest[i * src2Height + j] + (pbytsSrc[i * src1Width + k] * pbytsSrcDst[j * src2Width + k]);
                    }
                }
            }

            return IppStatus.ippStsNoErr;
        }


        IppStatus IVip.Invert_m_64f(IntPtr pSrc1, int src1Stride1, int src1Stride2, IntPtr pBuffer, IntPtr pDst, int dstStride1, int dstStride2, int widthHeight)
        {
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Element-wise sum of count rows by len columns, each matrix with its own converted row
        /// stride, and elements within a row contiguous.
        /// </summary>
        IppStatus IVip.Add_mm_64f(IntPtr pSrc1, int src1Stride1, int src1Stride2, IntPtr pSrc2, int src2Stride1, int src2Stride2, IntPtr pDst, int dstStride1, int dstStride2, int len, int count)
        {
            DoublePtr pDoublePtrSource = new DoublePtr(pSrc1);
            DoublePtr pDoublePtrBase = new DoublePtr(pSrc2);
            DoublePtr pDoublePtrDest = new DoublePtr(pDst);

            src1Stride1 /= 8;
            src2Stride1 /= 8;
            dstStride1 /= 8;

            for (int rowIdx = 0; rowIdx < count; rowIdx++)
            {
                for (int colIdx = 0; colIdx < len; colIdx++)
                {
                    pDoublePtrDest[rowIdx * dstStride1 + colIdx] = pDoublePtrSource[rowIdx * src1Stride1 + colIdx] + pDoublePtrBase[rowIdx * src2Stride1 + colIdx];
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Float version of Add_mm_64f.
        /// </summary>
        IppStatus IVip.Add_mm_32f(IntPtr pSrc1, int src1Stride1, int src1Stride2, IntPtr pSrc2, int src2Stride1, int src2Stride2, IntPtr pDst, int dstStride1, int dstStride2, int len, int count)
        {
            FloatPtr pfltPtrSource = new FloatPtr(pSrc1);
            FloatPtr pfltPtrBase = new FloatPtr(pSrc2);
            FloatPtr pfltPtrDest = new FloatPtr(pDst);

            src1Stride1 /= 4;
            src2Stride1 /= 4;
            dstStride1 /= 4;

            for (int rowIdx = 0; rowIdx < count; rowIdx++)
            {
                for (int colIdx = 0; colIdx < len; colIdx++)
                {
                    pfltPtrDest[rowIdx * dstStride1 + colIdx] = pfltPtrSource[rowIdx * src1Stride1 + colIdx] + pfltPtrBase[rowIdx * src2Stride1 + colIdx];
                }
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Each result is pSrc1 minus pSrc2, the reverse of the Sub_64f convention.
        /// </summary>
        IppStatus IVip.Sub_mm_64f(IntPtr pSrc1, int src1Stride1, int src1Stride2, IntPtr pSrc2, int src2Stride1, int src2Stride2, IntPtr pDst, int dstStride1, int dstStride2, int len, int count)
        {
            DoublePtr pDoublePtrSource = new DoublePtr(pSrc1);
            DoublePtr pDoublePtrBase = new DoublePtr(pSrc2);
            DoublePtr pDoublePtrDest = new DoublePtr(pDst);

            src1Stride1 /= 8;
            src2Stride1 /= 8;
            dstStride1 /= 8;

            for (int rowIdx = 0; rowIdx < count; rowIdx++)
            {
                for (int colIdx = 0; colIdx < len; colIdx++)
                {
                    pDoublePtrDest[rowIdx * dstStride1 + colIdx] = pDoublePtrSource[rowIdx * src1Stride1 + colIdx] - pDoublePtrBase[rowIdx * src2Stride1 + colIdx];
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Float version of Sub_mm_64f with the same pSrc1 minus pSrc2 order.
        /// </summary>
        IppStatus IVip.Sub_mm_32f(IntPtr pSrc1, int src1Stride1, int src1Stride2, IntPtr pSrc2, int src2Stride1, int src2Stride2, IntPtr pDst, int dstStride1, int dstStride2, int len, int count)
        {
            FloatPtr pfltPtrSource = new FloatPtr(pSrc1);
            FloatPtr pfltPtrBase = new FloatPtr(pSrc2);
            FloatPtr pfltPtrDest = new FloatPtr(pDst);

            src1Stride1 /= 4;
            src2Stride1 /= 4;
            dstStride1 /= 4;

            for (int rowIdx = 0; rowIdx < count; rowIdx++)
            {
                for (int colIdx = 0; colIdx < len; colIdx++)
                {
                    pfltPtrDest[rowIdx * dstStride1 + colIdx] = pfltPtrSource[rowIdx * src1Stride1 + colIdx] - pfltPtrBase[rowIdx * src2Stride1 + colIdx];
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Writes a dense identity pattern. The first count entries are set to 1, then groups of
        /// len zeros each followed by a 1 fill the rest. With count 1, len 3 and matrixSize 9, ones
        /// land at indices 0, 4 and 8. A larger count sets its first count entries all to 1 before
        /// the pattern starts.
        /// </summary>
        IppStatus IVip.LoadIdentity_ma_32f(IntPtr pSrcDst, int matrixSize, int src1Stride1, int src1Stride2, int len, int diff, int count)
        {
            int idx = 0;

            FloatPtr pDest = new FloatPtr(pSrcDst);

            for (idx = 0; idx < count; idx++)
            {
                pDest[idx] = 1;
            }

            bool over = false;

            for (int i = 0; i < len - 1; i++)
            {
                for (int j = 0; j < len; j++)
                {
                    // Zero writes stop once idx reaches matrixSize-1. The outer loop then ends
                    // without writing a further 1, so the pattern never runs past the matrix.
                    if (idx >= matrixSize - 1)
                    {
                        over = true;
                        break;
                    }

                    pDest[idx] = 0;
                    idx++;
                }

                if (over)
                {
                    break;
                }
                pDest[idx] = 1;
                idx++;
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Double version of LoadIdentity_ma_32f with the same fill order and matrixSize cutoff.
        /// </summary>
        IppStatus IVip.LoadIdentity_ma_64f(IntPtr pSrcDst, int matrixSize, int src1Stride1, int src1Stride2, int len, int diff, int count)
        {
            int i;
            int j;
            int idx = 0;

            DoublePtr pDest = new DoublePtr(pSrcDst);

            for (idx = 0; idx < count; idx++)
            {
                pDest[idx] = 1;
            }

            bool over = false;

            for (i = 0; i < len - 1; i++)
            {
                for (j = 0; j < len; j++)
                {
                    if (idx >= matrixSize - 1)
                    {
                        over = true;
                        break;
                    }

                    pDest[idx] = 0;
                    idx++;
                }

                if (over)
                {
                    break;
                }
                pDest[idx] = 1;
                idx++;
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Complex product (a+bi)(c+di) = (ac-bd) + (ad+bc)i, so (1,2)(3,4) gives (-5,10). The real
        /// part is stored before the imaginary part reads the inputs, so pDst must be separate from
        /// both sources; Mul_32fc_I buffers both parts for in-place use.
        /// </summary>
        unsafe IppStatus IVip.Mul_32fc(IntPtr pSrc1, IntPtr pSrc2, IntPtr pDst, int len)
        {
            if (len < 0)
            {
                throw new ArgumentException("Array length");
            }

            Ipp32fc* pSrc1Temp = (Ipp32fc*)(void*)pSrc1;
            Ipp32fc* pSrc2Temp = (Ipp32fc*)(void*)pSrc2;
            Ipp32fc* pDstTemp = (Ipp32fc*)(void*)pDst;

            for (int i = 0; i < len; i++)
            {
                pDstTemp[i].re = pSrc1Temp[i].re * pSrc2Temp[i].re - pSrc1Temp[i].im * pSrc2Temp[i].im;
                pDstTemp[i].im = pSrc1Temp[i].re * pSrc2Temp[i].im + pSrc1Temp[i].im * pSrc2Temp[i].re;
            }
            return IppStatus.ippStsNoErr;
        }
        /// <summary>
        /// Both parts are computed into locals before either is stored, so the destination can
        /// double as an operand without corrupting the imaginary part.
        /// </summary>
        unsafe IppStatus IVip.Mul_32fc_I(IntPtr pSrc, IntPtr pSrcDst, int len)
        {
            if (len < 0)
            {
                throw new ArgumentException("Array length");
            }

            Ipp32fc* pSrcTemp = (Ipp32fc*)(void*)pSrc;
            Ipp32fc* pSrcDstTemp = (Ipp32fc*)(void*)pSrcDst;

            for (int i = 0; i < len; i++)
            {
                float mulRe = pSrcTemp[i].re * pSrcDstTemp[i].re - pSrcTemp[i].im * pSrcDstTemp[i].im;
                float mulIm = pSrcTemp[i].re * pSrcDstTemp[i].im + pSrcTemp[i].im * pSrcDstTemp[i].re;
                pSrcDstTemp[i].re = mulRe;
                pSrcDstTemp[i].im = mulIm;
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Applies the Hann window w[i] = 0.5(1 - cos(2πi/(len-1))) in place. For len 5 the weights
        /// are 0, 0.5, 1, 0.5 and 0.
        /// </summary>
        unsafe IppStatus IVip.WinHann_32f_I(IntPtr pSrcDst, int len)
        {
            if (len < 0)
            {
                throw new ArgumentException("Array length");
            }

            double pi = Math.PI;
            float* pSrcDstTemp = (float*)(void*)pSrcDst;

            for (int i = 0; i < len; i++)
            {
                pSrcDstTemp[i] = (float)(0.5 * (1 - Math.Cos(2 * pi * i / (len - 1))) * pSrcDstTemp[i]);

                // The last weight is forced to exactly 0 instead of relying on cos(2π) rounding to
                // 1. This also covers len 1, where the 0/0 angle would otherwise give NaN.
                if (i == len - 1)
                {
                    pSrcDstTemp[i] = 0;
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Scales each complex element by the real value at the same index; both parts are
        /// multiplied by one float.
        /// </summary>
        unsafe IppStatus IVip.Mul_32f32fc_I(IntPtr pSrc, IntPtr pSrcDst, int len)
        {
            float* pSrcTemp = (float*)(void*)pSrc;
            Ipp32fc* pSrcDstTemp = (Ipp32fc*)(void*)pSrcDst;

            for (int i = 0; i < len; i++)
            {
                pSrcDstTemp[i].re = (float)(pSrcDstTemp[i].re * pSrcTemp[i]);
                pSrcDstTemp[i].im = (float)(pSrcDstTemp[i].im * pSrcTemp[i]);
            }
            return IppStatus.ippStsNoErr;
        }
        /// <summary>
        /// Applies the Hamming window 0.54 - 0.46cos(2πi/(len-1)) in place. For len 5 the weights
        /// are 0.08, 0.54, 1, 0.54 and 0.08. With len 1 the angle is 0/0, and the single element
        /// becomes NaN.
        /// </summary>
        unsafe IppStatus IVip.WinHamming_32f_I(IntPtr pSrcDst, int len)
        {

            if (len < 0)
            {
                throw new ArgumentException("Array length");
            }

            double pi = Math.PI;
            float* pSrcDstTemp = (float*)(void*)pSrcDst;
            for (int i = 0; i < len; i++)
            {
                pSrcDstTemp[i] = (float)((0.54 - 0.46 * Math.Cos(2 * pi * i / (len - 1))) * pSrcDstTemp[i]);
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Negates every imaginary part in place; the real parts are untouched.
        /// </summary>
        unsafe IppStatus IVip.Conj_64fc_I(IntPtr pSrcDst, int len)
        {
            if (len < 0)
            {
                throw new ArgumentException("Array length");
            }

            Ipp64fc* pSrcDstTemp = (Ipp64fc*)(void*)pSrcDst;
            for (int i = 0; i < len; i++)
            {
                pSrcDstTemp[i].im = -1 * pSrcDstTemp[i].im;
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Generates magn·(cos θ + i sin θ) with θ = 2π·rFreq·i + pPhase, computed in double. With
        /// magn 2, rFreq 0.25 and phase 0 the samples are about (2,0), (0,2), (-2,0), (0,-2). The
        /// hint is not consulted.
        /// </summary>
        unsafe IppStatus IVip.Tone_Direct_32fc(IntPtr pDst, int len, float magn, float rFreq, float pPhase, IppHintAlgorithm hint)
        {
            if (len < 0)
            {
                throw new ArgumentException("Array length");
            }

            double pi = Math.PI;
            Ipp32fc* pDstTemp = (Ipp32fc*)(void*)pDst;
            for (int i = 0; i < len; i++)
            {
                pDstTemp[i].re = (float)(magn * Math.Cos(2 * pi * rFreq * i + pPhase));
                pDstTemp[i].im = (float)(magn * Math.Sin(2 * pi * rFreq * i + pPhase));
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Dot product in float, unrolled by four. Each group of four products is summed before
        /// being added to the total, so rounding can differ slightly from a plain loop. With len 6,
        /// one group covers indices 0-3 and the tail loop handles 4 and 5; a len below 4 uses only
        /// the tail.
        /// </summary>
        unsafe IppStatus IVip.DotProd_32f(IntPtr pSrc1, IntPtr pSrc2, int len, out float pDp)
        {
            pDp = 0.0f;
            float* pSrc1Temp = (float*)(void*)pSrc1;
            float* pSrc2Temp = (float*)(void*)pSrc2;

            int i;
            // i <= len-4 keeps i+3 inside the buffer, and i is left pointing at the first element
            // the tail loop must still process.
            for (i = 0; i <= len - 4; i += 4)
            {
                pDp
                    = pDp
                    + (pSrc1Temp[i] * pSrc2Temp[i]
                    + pSrc1Temp[i + 1] * pSrc2Temp[i + 1]
                    + pSrc1Temp[i + 2] * pSrc2Temp[i + 2]
                    + pSrc1Temp[i + 3] * pSrc2Temp[i + 3]);
            }
            for (; i < len; ++i)
            {
                pDp += pSrc1Temp[i] * pSrc2Temp[i];
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Complex dot product with the same four-way grouping, built on the Ipp32fc multiplication
        /// and addition operators. Neither operand is conjugated here beyond what those operators
        /// do.
        /// </summary>
        unsafe IppStatus IVip.DotProd_32fc(IntPtr pSrc1, IntPtr pSrc2, int len, out Ipp32fc pDp)
        {
            pDp.re = 0.0f;
            pDp.im = 0.0f;
            Ipp32fc* pSrc1Temp = (Ipp32fc*)(void*)pSrc1;
            Ipp32fc* pSrc2Temp = (Ipp32fc*)(void*)pSrc2;

            int i;
            for (i = 0; i <= len - 4; i += 4)
            {
                pDp
                    = pDp
                    + (pSrc1Temp[i] * pSrc2Temp[i]
                    + pSrc1Temp[i + 1] * pSrc2Temp[i + 1]
                    + pSrc1Temp[i + 2] * pSrc2Temp[i + 2]
                    + pSrc1Temp[i + 3] * pSrc2Temp[i + 3]);
            }
            for (; i < len; ++i)
            {
                pDp += pSrc1Temp[i] * pSrc2Temp[i];
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// 点积 
        /// </summary>
        IppStatus IVip.DotProduct_vava_32f(IntPtr pSrc1, int src1Stride0, int src1Stride2, IntPtr pSrc2, int src2Stride0, int src2Stride2, IntPtr pDst, int len, int count)
        {
            FloatPtr pbytoSrc1 = new FloatPtr(pSrc1);
            FloatPtr pbytoSrc2 = new FloatPtr(pSrc2);
            FloatPtr fltDest = new FloatPtr(pDst);

            src1Stride0 /= 4;
            src2Stride0 /= 4;

            // For each of count vector pairs, sums len products of contiguous floats. Vector i
            // starts at i*Stride0 elements, after the byte strides are converted, and its result
            // is stored contiguously at fltDest[i].
            for (int i = 0; i < count; i++)
            {
                fltDest[i] = 0;
                for (int j = 0; j < len; j++)
                {
                    fltDest[i] = fltDest[i] + (pbytoSrc1[i * src1Stride0 + j] * pbytoSrc2[i * src2Stride0 + j]);
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Sliding median of width maskSize centred on each sample, using an upper median for even
        /// sizes. For example, [5,1,9,2] with mask 3 gives [5,5,2,2]. Outputs feed no later window
        /// only if pDst is a different buffer from pSrc.
        /// </summary>
        IppStatus IVip.FilterMedian_32f(IntPtr pSrc, IntPtr pDst, int len, int maskSize)
        {
            FloatPtr pSourceTemp = new FloatPtr(pSrc);
            FloatPtr pTargetTemp = new FloatPtr(pDst);

            float[] pTempSource = new float[maskSize];
            int nOffset = maskSize / 2;
            for (int i = 0; i < len; i++)
            {
                for (int j = 0; j < maskSize; j++)
                {
                    // Window positions before the start repeat the first sample and those past the
                    // end repeat the last. Indices 0 and len-1 themselves also take these
                    // branches, which reads the same values.
                    int nPosOffset = i - nOffset + j;
                    if (nPosOffset <= 0)
                    {
                        pTempSource[j] = pSourceTemp[0];
                    }
                    else if (nPosOffset >= len - 1)
                    {
                        pTempSource[j] = pSourceTemp[len - 1];
                    }
                    else
                    {
                        pTempSource[j] = pSourceTemp[nPosOffset];
                    }
                }

                // The window buffer is refilled and fully sorted for every output sample, so each
                // step costs a maskSize log maskSize sort; index nOffset of the sorted window is
                // the median.
                Array.Sort(pTempSource);

                pTargetTemp[i] = pTempSource[nOffset];
            }

            return IppStatus.ippStsNoErr;
        }

        #endregion

        /// <summary>
        /// Double-precision ramp offset + slope*i. Unlike VectorRamp_64f, the offset and slope stay
        /// in double throughout.
        /// </summary>
        public unsafe IppStatus ippsVectorSlope_64f(IntPtr pDst, int len, double offset, double slope)
        {
            double* pDestTemp = (double*)(void*)pDst;
            for (int i = 0; i < len; i++)
                pDestTemp[i] = offset + slope * i;

            return IppStatus.ippStsNoErr;
        }

        #region CXNNative method calling

        /// <summary>
        /// Square root of each region pixel, computed in double and narrowed to float. Negative
        /// pixels become NaN.
        /// </summary>
        public unsafe IppStatus Sqrt_32f_C1R(IntPtr pSrc,
          int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            FloatPtr pSourceTemp = new FloatPtr(pSrc);
            FloatPtr pTargetTemp = new FloatPtr(pDst);

            srcStep /= 4;
            dstStep /= 4;
            int ksj;
            int ksi;
            for (ksi = 0; ksi < roiSize.height; ksi++)
            {
                float* pfltFloatSrcTemp = pSourceTemp.Ptr + ksi * srcStep;
                float* pfltFloatDstTemp = pTargetTemp.Ptr + ksi * dstStep;

                for (ksj = 0; ksj < roiSize.width; ksj++)
                {
                    *pfltFloatDstTemp = (float)Math.Sqrt(*pfltFloatSrcTemp);
                    pfltFloatSrcTemp++;
                    pfltFloatDstTemp++;
                }
            }
            return IppStatus.ippStsNoErr;
        }

        public IppStatus BGRToHLS_8u_C3P3R( // bgr to hls
            IntPtr pSrc,
            int srcStep,
            IntPtr[] pDst,
            int dstStep,
            IppiSize roiSize)
        {
            throw new NotImplementedException();
        }
        public IppStatus BGRToHLS_8u_AC4P4R( // argb to hlsa
            IntPtr pSrc,
            int srcStep,
            IntPtr[] pDst,
            int dstStep,
            IppiSize roiSize)
        {
            throw new NotImplementedException();
        }
        public IppStatus HLSToBGR_8u_P3C3R( // hls to bgr
            IntPtr[] pSrc,
            int srcStep,
            IntPtr pDst,
            int dstStep,
            IppiSize roiSize)
        {
            throw new NotImplementedException();
        }
        public IppStatus HLSToBGR_8u_AP4C4R( // hlsa to argb
            IntPtr[] pSrc,
            int srcStep,
            IntPtr pDst,
            int dstStep,
            IppiSize roiSize)
        {
            throw new NotImplementedException();
        }
        public IppStatus RGBToGray_8u_AC4C1R( // bgra to grey
            IntPtr pSrc,
            int srcStep,
            IntPtr pDst,
            int dstStep,
            IppiSize roiSize)
        {
            throw new NotImplementedException();
        }


        public IppStatus ConvolveGetBufferSize(
            int src1Len,
            int src2Len,
            IppDataType dataType,
            IppEnum algType,
            out int pBufferSize)
        {
            throw new NotImplementedException();
        }
        public IppStatus Convolve_32f(IntPtr pSrc1,
            int src1Len,
            IntPtr pSrc2,
            int src2Len,
            IntPtr pDst,
            IppEnum algType,
            IntPtr pBuffer)
        {
            throw new NotImplementedException();
        }

        public IppStatus ConvGetBufferSize(
            IppiSize src1Size,
            IppiSize src2Size,
            IppDataType dataType,
            int numChannels,
            IppEnum algType,
            out int pBufferSize)
        {
            throw new NotImplementedException();
        }
        public IppStatus Conv_32f_C1R(IntPtr pSrc1,
            int src1Step,
            IppiSize src1Size,
            IntPtr pSrc2,
            int src2Step,
            IppiSize src2Size,
            IntPtr pDst,
            int dstStep,
            IppEnum algType,
            IntPtr pBuffer)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Writes source pixel (row ksi, column ksj) to destination row ksj, column ksi. A 2x3
        /// source becomes a 3x2 destination, so dstStep must cover at least height floats.
        /// </summary>
        public IppStatus Transpose_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            FloatPtr pSourceTemp = new FloatPtr(pSrc);
            FloatPtr pTargetTemp = new FloatPtr(pDst);

            srcStep /= 4;
            dstStep /= 4;

            int ksj;
            int ksi;
            for (ksi = 0; ksi < roiSize.height; ksi++)
            {
                for (ksj = 0; ksj < roiSize.width; ksj++)
                {
                    pTargetTemp[ksj * dstStep + ksi] = pSourceTemp[ksi * srcStep + ksj];
                }
            }

            return IppStatus.ippStsNoErr;
        }
        /// <summary>
        /// Byte version of the transpose, with steps already in bytes.
        /// </summary>
        public IppStatus Transpose_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            BytePtr pSourceTemp = new BytePtr(pSrc);
            BytePtr pTargetTemp = new BytePtr(pDst);

            srcStep /= 1;
            dstStep /= 1;
            int ksj;
            int ksi;
            for (ksi = 0; ksi < roiSize.height; ksi++)
            {
                for (ksj = 0; ksj < roiSize.width; ksj++)
                {
                    pTargetTemp[ksj * dstStep + ksi] = pSourceTemp[ksi * srcStep + ksj];
                }
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// In-place box mean over a padded copy of the depth image. The padding replicates edge
        /// pixels, and each output is the kernel average rounded to nearest by adding 0.5 before
        /// truncation: a sum of 95 over 9 pixels gives 11, and 94 gives 10.
        /// </summary>
        public IppStatus MeanFilter_16u_3D(IntPtr pDepth, IppiSize imgSize, IppiSize kerSize)
        {
            int KerXHalf = kerSize.width / 2;
            int KerYHalf = kerSize.height / 2;

            // The padded copy grows each side by half the kernel, so a 3x3 kernel on a 4x3 image
            // builds a 6x5 buffer. Reading from this copy lets results be written straight back
            // into pDepth.
            IppiSize imgSzExtend = new IppiSize(imgSize.width + KerXHalf * 2, imgSize.height + KerYHalf * 2);
            short[] imgExtend = new short[imgSzExtend.width * imgSzExtend.height];

            ShortPtr ptrDepth = new ShortPtr(pDepth);

            int x, y;
            for (y = 0; y < imgSzExtend.height; ++y)
            {
                for (x = 0; x < imgSzExtend.width; ++x)
                {
                    // Border cases are tested in a fixed order: corners first, then top and bottom
                    // rows, then left and right columns, then the interior. Padded columns up to
                    // KerXHalf and from KerXHalf+width-1 onward clamp to the first and last image
                    // column.
                    if (x <= KerXHalf && y <= KerYHalf)
                        imgExtend[y * imgSzExtend.width + x] = (short)ptrDepth[0];
                    else if (x >= KerXHalf + imgSize.width - 1 && y <= KerYHalf)
                        imgExtend[y * imgSzExtend.width + x] = (short)ptrDepth[imgSize.width - 1];
                    else if (x <= KerXHalf && y >= KerYHalf + imgSize.height - 1)
                        imgExtend[y * imgSzExtend.width + x] = (short)ptrDepth[imgSize.width * (imgSize.height - 1)];
                    else if (x >= KerXHalf + imgSize.width - 1 && y >= KerYHalf + imgSize.height - 1)
                        imgExtend[y * imgSzExtend.width + x] = (short)ptrDepth[imgSize.width * imgSize.height - 1];
                    else if (y <= KerYHalf)
                        imgExtend[y * imgSzExtend.width + x] = (short)ptrDepth[x - KerXHalf];
                    else if (y >= KerYHalf + imgSize.height - 1)
                        imgExtend[y * imgSzExtend.width + x] = (short)ptrDepth[imgSize.width * (imgSize.height - 1) + x - KerXHalf];
                    else if (x <= KerXHalf)
                        imgExtend[y * imgSzExtend.width + x] = (short)ptrDepth[imgSize.width * (y - KerYHalf)];
                    else if (x >= KerXHalf + imgSize.width - 1)
                        imgExtend[y * imgSzExtend.width + x] = (short)ptrDepth[imgSize.width * (y - KerYHalf + 1) - 1];
                    else
                        imgExtend[y * imgSzExtend.width + x] = (short)ptrDepth[imgSize.width * (y - KerYHalf) + x - KerXHalf];
                }
            }

            // sumNum is the kernel area. Sums are accumulated in float, which holds 16-bit values
            // exactly for kernels far larger than any practical size.
            int sumNum = kerSize.height * kerSize.width;
            for (int i = 0; i < imgSize.height; ++i)
            {
                for (int j = 0; j < imgSize.width; ++j)
                {
                    float sumValue = 0;
                    for (int k = 0; k < kerSize.height; ++k)
                        for (int k1 = 0; k1 < kerSize.width; ++k1)
                            sumValue += imgExtend[(i + k) * imgSzExtend.width + k1 + j];

                    // Window (i,j) in the padded buffer starts at row i and column j, which
                    // centres it on image pixel (i,j) because of the half-kernel offset.
                    ptrDepth[i * imgSize.width + j] = (short)(sumValue / sumNum + 0.5);
                }
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// In-place median filter that builds the same replicated-border padded copy as
        /// MeanFilter_16u_3D, then writes each window's median back into pDepth.
        /// </summary>
        public IppStatus MeidanFilter_16u_3D(IntPtr pDepth, IppiSize imgSize, IppiSize kerSize)
        {
            int KerXHalf = kerSize.width / 2;
            int KerYHalf = kerSize.height / 2;

            IppiSize imgSzExtend = new IppiSize(imgSize.width + KerXHalf * 2, imgSize.height + KerYHalf * 2);
            short[] imgExtend = new short[imgSzExtend.width * imgSzExtend.height];

            ShortPtr ptrDepth = new ShortPtr(pDepth);

            int x, y;
            for (y = 0; y < imgSzExtend.height; ++y)
            {
                for (x = 0; x < imgSzExtend.width; ++x)
                {
                    if (x <= KerXHalf && y <= KerYHalf)
                        imgExtend[y * imgSzExtend.width + x] = (short)ptrDepth[0];
                    else if (x >= KerXHalf + imgSize.width - 1 && y <= KerYHalf)
                        imgExtend[y * imgSzExtend.width + x] = (short)ptrDepth[imgSize.width - 1];
                    else if (x <= KerXHalf && y >= KerYHalf + imgSize.height - 1)
                        imgExtend[y * imgSzExtend.width + x] = (short)ptrDepth[imgSize.width * (imgSize.height - 1)];
                    else if (x >= KerXHalf + imgSize.width - 1 && y >= KerYHalf + imgSize.height - 1)
                        imgExtend[y * imgSzExtend.width + x] = (short)ptrDepth[imgSize.width * imgSize.height - 1];
                    else if (y <= KerYHalf)
                        imgExtend[y * imgSzExtend.width + x] = (short)ptrDepth[x - KerXHalf];
                    else if (y >= KerYHalf + imgSize.height - 1)
                        imgExtend[y * imgSzExtend.width + x] = (short)ptrDepth[imgSize.width * (imgSize.height - 1) + x - KerXHalf];
                    else if (x <= KerXHalf)
                        imgExtend[y * imgSzExtend.width + x] = (short)ptrDepth[imgSize.width * (y - KerYHalf)];
                    else if (x >= KerXHalf + imgSize.width - 1)
                        imgExtend[y * imgSzExtend.width + x] = (short)ptrDepth[imgSize.width * (y - KerYHalf + 1) - 1];
                    else
                        imgExtend[y * imgSzExtend.width + x] = (short)ptrDepth[imgSize.width * (y - KerYHalf) + x - KerXHalf];
                }
            }

            int sumNum = kerSize.height * kerSize.width;
            // One scratch buffer of kernel area is reused for every pixel, so the window loop
            // allocates nothing per pixel.
            short[] sortBuffer = new short[sumNum];

            for (int i = 0; i < imgSize.height; ++i)
            {
                for (int j = 0; j < imgSize.width; ++j)
                {
                    int index = 0;

                    for (int k = 0; k < kerSize.height; ++k)
                        for (int k1 = 0; k1 < kerSize.width; ++k1)
                            sortBuffer[index++] = imgExtend[(i + k) * imgSzExtend.width + k1 + j];

                    int nNumberBuf;
                    // A partial selection sort runs only sumNum/2+1 passes. After pass k, position
                    // k holds the k-th smallest value, which is enough to place the median. For a
                    // 3x3 window holding {7,1,9,3,5,2,8,4,6}, five passes put 5 at index 4.
                    nNumberBuf = sumNum / 2 + 1;
                    for (int k = 0; k < nNumberBuf; ++k)
                    {
                        int min = k;
                        short temp;
                        for (int k1 = k + 1; k1 < sumNum; k1++)
                        {
                            if (sortBuffer[k1] < sortBuffer[min])
                                min = k1;
                        }
                        temp = sortBuffer[k];
                        sortBuffer[k] = sortBuffer[min];
                        sortBuffer[min] = temp;
                    }

                    // Index sumNum/2 is the middle of an odd window. For an even window, such as
                    // 2x2, it selects the third smallest of four values.
                    ptrDepth[i * imgSize.width + j] = sortBuffer[sumNum / 2];
                }
            }

            return IppStatus.ippStsNoErr;
        }

        public IppStatus FilterBoxBorderGetBufferSize(
            IppiSize roiSize,
            IppiSize maskSize,
            IppDataType dataType,
            int numChannels,
            out int pBufferSize)
        {
            throw new NotImplementedException();
        }
        public IppStatus FilterBoxBorder_32f_C1R(
            IntPtr pSrc,
            int srcStep,
            IntPtr pDst,
            int dstStep,
            IppiSize roiSize,
            IppiSize maskSize,
            IppiBorderType border,
            IntPtr borderValue,
            IntPtr pBuffer)
        {
            throw new NotImplementedException();
        }
        public IppStatus FilterBoxBorder_8u_C1R(
            IntPtr pSrc,
            int srcStep,
            IntPtr pDst,
            int dstStep,
            IppiSize roiSize,
            IppiSize maskSize,
            IppiBorderType border,
            IntPtr borderValue,
            IntPtr pBuffer)
        {
            throw new NotImplementedException();
        }
        public IppStatus FilterBoxBorder_32f_C1R_3D(IntPtr pSrc,
            int srcStep,
            IntPtr pDst,
            int dstStep,
            IppiSize roiSize,
            IppiSize maskSize,
            IppiBorderType border)
        {
            return IppStatus.ippStsNoErr;
        }

        public IppStatus FilterGaussianBorder_32f_C1R_3D(
            IntPtr pSrc,
            int srcStep,
            IntPtr pDst,
            int dstStep,
            IppiSize imgSize,
            float fSigma,
            int kerSize,
            float borderValue)
        {
            return IppStatus.ippStsNoErr;

        }

        public IppStatus FilterSobelHorizBorder_32f_C1R_3D(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize imgSize, float borderValue)
        {
            return IppStatus.ippStsNoErr;
        }

        public IppStatus FilterSobelVertBorder_32f_C1R_3D(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize imgSize, float borderValue)
        {
            return IppStatus.ippStsNoErr;
        }

        public IppStatus ResizeLanczos_32f_C1R_3D(IntPtr pSrc, IppiSize srcSize, IntPtr pDst, IppiSize dstSize)
        {
            return IppStatus.ippStsNoErr;
        }

        public IppStatus filter_gaussian_coronal_3x3_3D(IntPtr dst, IntPtr src, int width, int height, int depth)
        {
            throw new NotImplementedException();
        }
        public IppStatus filter_gaussian_coronal_5x5_3D(IntPtr dst, IntPtr src, int width, int height, int depth)
        {
            throw new NotImplementedException();
        }
        public IppStatus filter_gaussian_coronal_7x7_3D(IntPtr dst, IntPtr src, int width, int height, int depth)
        {
            throw new NotImplementedException();
        }
        public IppStatus filter_gaussian_transection_3x3_3D(IntPtr src_dst, IntPtr buf, int width, int height, int depth, int row)
        {
            throw new NotImplementedException();
        }
        public IppStatus filter_gaussian_transection_5x5_3D(IntPtr src_dst, IntPtr buf, int width, int height, int depth, int row)
        {
            throw new NotImplementedException();
        }
        public IppStatus filter_gaussian_transection_7x7_3D(IntPtr src_dst, IntPtr buf, int width, int height, int depth, int row)
        {
            throw new NotImplementedException();
        }
        public IppStatus FilterBorder_32f_C1R(
            IntPtr pSrc,
            int srcStep,
            IntPtr pKernel,
            int kernelStep,
            IppiSize kernelSize,
            IntPtr pDst,
            int dstStep,
            IppiSize imgSize,
            int borderType)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Composites the first image over the second with its alpha: colour = a1·c1 +
        /// (1-a1)·a2·c2, and alpha = (a1 + (1-a1)·a2)·255. Each of the three buffers is read as
        /// packed 4-byte pixels, one row every srcROI.width*4 bytes, looping over srcROI's height
        /// and width.
        /// </summary>
        public unsafe IppStatus AlphaComp_8u_AC4R_3D(IntPtr pSrc1, IntPtr pSrc2, IppiRect srcROI, IntPtr pDst, IppiRect dstROI)
        {
            IppStatus ret = IppStatus.ippStsNoErr;

            IppiSize roiSize = new IppiSize(dstROI.width, dstROI.height);

            BytePtr pSource1 = new BytePtr(pSrc1);
            BytePtr pSource2 = new BytePtr(pSrc2);
            BytePtr pTarget = new BytePtr(pDst);

            int jndex, iindex;

            for (iindex = 0; iindex < srcROI.height; iindex++)
            {
                // All three row pointers use the same srcROI.width*4 row size, so the buffers must
                // share one packed layout.
                byte* curSource1 = pSource1.Ptr + iindex * srcROI.width * 4;
                byte* curSource2 = pSource2.Ptr + iindex * srcROI.width * 4;
                byte* curTarget = pTarget.Ptr + iindex * srcROI.width * 4;

                for (jndex = 0; jndex < srcROI.width; jndex++)
                {
                    // normalize the color factor:
                    float k1 = curSource1[3] / 255.0f;
                    // Example: a1 255 gives k1 1 and k 0, so the output is the first pixel with
                    // alpha 255. a1 0 with a2 255 gives k 1 and copies the second pixel.
                    float k2 = curSource2[3] / 255.0f;

                    // calculate source2's compositing factor:
                    float k = (1.0f - k1) * k2;

                    // compose color:
                    curTarget[0] = (byte)(k1 * curSource1[0] + k * curSource2[0]);
                    // Byte casts truncate. With a1 128, a2 255, c1 200 and c2 100, the colour is
                    // about 0.502·200 + 0.498·100 = 150.2, stored as 150, and the alpha is 255.
                    curTarget[1] = (byte)(k1 * curSource1[1] + k * curSource2[1]);
                    curTarget[2] = (byte)(k1 * curSource1[2] + k * curSource2[2]);

                    // compose alpha color
                    curTarget[3] = (byte)((k1 + k) * 255.0f);

                    curSource1 += 4;
                    curSource2 += 4;
                    curTarget += 4;
                }
            }

            return ret;
        }

        public IppStatus FFTFwd_CToC_32fc_C1R_2D_Image(IntPtr pSrc,
            IppiSize srcSize, IntPtr pDst, IppiSize dstSize)
        {
            return IppStatus.ippStsNoErr;
        }

        public IppStatus FFTInv_CToC_32fc_C1R_2D_Image(IntPtr pSrc,
            IppiSize srcSize, IntPtr pDst, IppiSize dstSize)
        {
            return IppStatus.ippStsNoErr;
        }

        public IppStatus DFTFwd_RToPack_32f_C1R_2D_Image(IntPtr pSrc,
            IppiSize srcSize, IntPtr pDst, IppiSize dstSize)
        {
            return IppStatus.ippStsNoErr;
        }
        public IppStatus DFTInv_PackToR_32f_C1R_2D_Image(IntPtr pSrc,
            IppiSize srcSize, IntPtr pDst, IppiSize dstSize)
        {
            return IppStatus.ippStsNoErr;
        }
        #endregion

        public OpenCVImpl()
        {
            _openCVHeap = SharedMemoryFactory.CreateHeap("OpenCVHeap", 0, 0);
        }

        #region IVIP methods

        public IppStatus FFTFree_C_32fc(FFTState pFFTSpec)
        {
            return IppStatus.ippStsNoErr;
        }

        public IppStatus FFTFree_C_64fc(FFTState pFFTSpec)
        {
            return IppStatus.ippStsNoErr;
        }

        public IppStatus FFTFree_R_32f(FFTState pFFTSpec)
        {
            return IppStatus.ippStsNoErr;
        }

        public IppStatus FFTFree_R_64f(FFTState pFFTSpec)
        {
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Builds an FFTState holding order, flag and hint. The complex transform wrappers later
        /// read back only its Order.
        /// </summary>
        public IppStatus FFTInitAlloc_C_32fc(out FFTState ppFFTSpec,
            Int32 order, Int32 flag, IppHintAlgorithm hint)
        {
            ppFFTSpec = new FFTState(order, flag, hint);

            return IppStatus.ippStsNoErr;
        }

        public IppStatus FFTInitAlloc_C_64fc(out FFTState ppFFTSpec,
            Int32 order, Int32 flag, IppHintAlgorithm hint)
        {
            ppFFTSpec = new FFTState(order, flag, hint);

            return IppStatus.ippStsNoErr;
        }

        public IppStatus FFTInitAlloc_R_32f(out FFTState ppFFTSpec,
            Int32 order, Int32 flag, IppHintAlgorithm hint)
        {
            ppFFTSpec = new FFTState(order, flag, hint);

            return IppStatus.ippStsNoErr;
        }

        public IppStatus FFTInitAlloc_R_64f(out FFTState ppFFTSpec,
            Int32 order, Int32 flag, IppHintAlgorithm hint)
        {
            ppFFTSpec = new FFTState(order, flag, hint);

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Builds the filter state from the taps, their count and the delay line, with IntPtr.Zero
        /// as the last constructor argument. FIRSR_64fc and FIR_64fc_I read Taps and TapsLen back
        /// from it.
        /// </summary>
        public IppStatus FIRInitAlloc_64fc(out FIRState pState,
            Ipp64fc[] pTaps, Int32 tapsLen, Ipp64fc[] pDlyLine)
        {
            IntPtr tempDlyLine = IntPtr.Zero;

            pState = new FIRState(pTaps, tapsLen, pDlyLine, tempDlyLine);

            return IppStatus.ippStsNoErr;
        }

        public IppStatus FIRSRInitAlloc_64fc(out FIRState pState,
            Ipp64fc[] pTaps, Int32 tapsLen, Ipp64fc[] pDlyLine)
        {
            IntPtr tempDlyLine = IntPtr.Zero;

            pState = new FIRState(pTaps, tapsLen, pDlyLine, tempDlyLine);

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Requires equal, non-empty source and destination arrays. The sample count passed to
        /// native code is pSrc.Length, and the taps come from the state, so the caller needs no
        /// separate length argument.
        /// </summary>
        public unsafe IppStatus FIRSR_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst,
            Int32 numIters, FIRState pState,
            Ipp64fc[] pDlySrc, Ipp64fc[] pDlyDst)
        {

            if (pSrc.Length != pDst.Length || pSrc.Length == 0)
            {
                throw new ArgumentException("Array length");
            }

            fixed (Ipp64fc* pSrcTemp = pSrc, pTapsTemp = pState.Taps, pDstTemp = pDst)
            {
                VCL_FIRSR_64fc(pSrcTemp, pDstTemp, pTapsTemp, pState.TapsLen, pSrc.Length);
            }

            return IppStatus.ippStsNoErr;
        }

        public IppStatus FIRSRFree_64fc(FIRState pState)
        {
            return IppStatus.ippStsNoErr;
        }

        public IppStatus FIRFree_64fc(FIRState pState)
        {
            return IppStatus.ippStsNoErr;
        }

        public IppStatus IIRFree_64f(IIRState pState)
        {
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Builds IIR state. IIR_64f_I reads Order, Taps, DlyLine and the m_pX and m_pY history
        /// arrays back from it.
        /// </summary>
        public IppStatus IIRInitAlloc_64f(out IIRState ppState,
            Double[] pTaps, Int32 order, Double[] pDlyLine)
        {
            IntPtr tempDlyLine = IntPtr.Zero;

            ppState = new IIRState(pTaps, order, pDlyLine, tempDlyLine);

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Element-wise sum of two equal-length double arrays, with each length checked against
        /// len.
        /// </summary>
        public unsafe IppStatus Add_64f(Double[] pSrc1,
            Double[] pSrc2, Double[] pDst, Int32 len)
        {
            if (pSrc1.Length != len || pSrc2.Length != len || pDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }
            fixed (Double* ptr1 = pSrc1, ptr2 = pSrc2, ptr3 = pDst)
            {
                for (int i = 0; i < len; i++)
                {
                    ptr3[i] = ptr1[i] + ptr2[i];
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// The length check comes first, then a zero val throws. Unlike DivC_64f, this path never
        /// produces infinities from a zero divisor.
        /// </summary>
        public unsafe IppStatus DivC_64f_I(Double val,
            Double[] pSrcDst, Int32 len)
        {
            if (pSrcDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }

            if (val == 0)
            {
                throw new ArgumentException("val is 0");
            }

            fixed (Double* pSrcDstTemp = pSrcDst)
            {
                for (int i = 0; i < len; i++)
                {
                    *(pSrcDstTemp + i) /= val;
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Returns the first index of the largest value, because the comparison is strict. An empty
        /// input with len 0 gives a maximum of 0.0 and index -1; a len that disagrees with the
        /// array throws.
        /// </summary>
        public unsafe IppStatus MaxIndx_64f(Double[] pSrc,
            Int32 len, out Double pMax, out Int32 pIndx)
        {

            if (pSrc.Length != len)
            {
                throw new ArgumentException("Array length not correct");
            }
            if (len <= 0)
            {
                pMax = 0.0;
                pIndx = -1;
                return IppStatus.ippStsNoErr;
            }

            fixed (Double* pSrcTemp = pSrc)
            {
                pMax = pSrc[0];
                pIndx = 0;
                for (int i = 1; i < len; i++)
                {
                    if (pSrcTemp[i] > pMax)
                    {
                        pMax = pSrcTemp[i];
                        pIndx = i;
                    }
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Pointer version with the same empty-case result. The buffer is not checked and must hold
        /// len floats.
        /// </summary>
        public unsafe IppStatus MaxIndx_32f(IntPtr pSrc, Int32 len,
            out Single pMax, out Int32 pIndx)
        {
            if (len <= 0)
            {
                pMax = 0;
                pIndx = -1;
                return IppStatus.ippStsNoErr;
            }

            float* pSrcTemp = (float*)(pSrc.ToPointer());

            pMax = *(pSrcTemp);
            pIndx = 0;
            for (int i = 1; i < len; i++)
            {
                if (pSrcTemp[i] > pMax)
                {
                    pMax = pSrcTemp[i];
                    pIndx = i;
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Element-wise complex product through the Ipp64fc operator. Each destination slot is
        /// assigned after its product is formed, so in-place use with one array works.
        /// </summary>
        public unsafe IppStatus Mul_64fc(Ipp64fc[] pSrc1, Ipp64fc[] pSrc2,
            Ipp64fc[] pDst, Int32 len)
        {

            if (pSrc1.Length != len || pSrc2.Length != len || pDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }

            fixed (Ipp64fc* ptrSrc1 = pSrc1, ptrSrc2 = pSrc2, ptrDst = pDst)
            {
                for (int i = 0; i < len; i++)
                {
                    *(ptrDst + i) = *(ptrSrc1 + i) * (*(ptrSrc2 + i));
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Subtracts the constant from every element in place.
        /// </summary>
        public unsafe IppStatus SubC_64f_I(Double val,
            Double[] pSrcDst, Int32 len)
        {
            if (pSrcDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }

            fixed (Double* pSrcDstTemp = pSrcDst)
            {
                for (int i = 0; i < len; i++)
                {
                    *(pSrcDstTemp + i) -= val;
                }
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Plain double running sum of the first len elements.
        /// </summary>
        public unsafe IppStatus Sum_64f(Double[] pSrc,
            Int32 len, out Double pSum)
        {

            if (pSrc.Length != len)
            {
                throw new ArgumentException("Array length");
            }

            pSum = 0.0;
            fixed (Double* pSrcTemp = pSrc)
            {
                for (int i = 0; i < len; i++)
                {
                    pSum += pSrcTemp[i];
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Multiplies two real spectra stored in packed form, [DC, Re1, Im1, …, Re(n/2)] for even
        /// lengths, bin by bin as complex numbers, and writes the product in the same layout. The
        /// products go into a temporary array first, so pDst may alias either source.
        /// </summary>
        public unsafe IppStatus MulPack_64f(Double[] pSrc1, Double[] pSrc2,
            Double[] pDst, Int32 len)
        {
            if (pSrc1.Length != len || pSrc2.Length != len || pDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }
            // An even length has a real-only bin n/2 at the last slot, so it needs n/2+1 complex
            // bins: len 6 gives 4. An odd length has (len+1)/2 bins: len 5 gives 3.
            bool even = len % 2 == 0;

            int length;
            if (even)
            {
                length = len / 2 + 1;
            }
            else
            {
                length = (len + 1) / 2;
            }

            Ipp64fc[] source1 = new Ipp64fc[length];
            Ipp64fc[] source2 = new Ipp64fc[length];
            Ipp64fc[] convSource = new Ipp64fc[length];

            // Unpacking for len 6 gives bins (p0,0), (p1,p2), (p3,p4) and (p5,0). For len 5 it
            // gives (p0,0), (p1,p2) and (p3,p4).
            for (int i = 0; i < length; i++)
            {
                if (i == 0)
                {
                    source1[i].re = pSrc1[0];
                    source1[i].im = 0;
                    source2[i].re = pSrc2[0];
                    source2[i].im = 0;
                }
                else if (((i == len / 2) && even))
                {
                    source1[i].re = pSrc1[i * 2 - 1];
                    source1[i].im = 0;
                    source2[i].re = pSrc2[i * 2 - 1];
                    source2[i].im = 0;
                }
                else if ((i == len / 2 + 1) && !even)
                {
                    source1[i].re = pSrc1[i * 2 - 1];
                    source1[i].im = 0;
                    source2[i].re = pSrc2[i * 2 - 1];
                    source2[i].im = 0;
                }
                else
                {
                    source1[i].re = pSrc1[i * 2 - 1];
                    source1[i].im = pSrc1[i * 2];
                    source2[i].re = pSrc2[i * 2 - 1];
                    source2[i].im = pSrc2[i * 2];
                }
                convSource[i] = source1[i] * source2[i];
            }

            fixed (Double* pSrcTemp1 = pSrc1, pSrcTemp2 = pSrc2, pDstTemp = pDst)
            {
                // Repacking reverses the layout: odd i takes the real part of bin i/2+1 and even i
                // the imaginary part of bin i/2. For len 6 that gives slot 1 from bin 1 re, slot 2
                // from bin 1 im, and slot 5 from bin 3 re.
                for (int i = 0; i < len; i++)
                {
                    if (i == 0)
                    {
                        pDstTemp[i] = convSource[0].re;
                    }
                    else
                    {
                        if (i % 2 == 1)
                        {
                            pDstTemp[i] = convSource[i / 2 + 1].re;
                        }
                        else
                        {
                            pDstTemp[i] = convSource[i / 2].im;
                        }
                    }
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Copies real and imaginary arrays into complex pairs. pSrcIm may be null, in which case
        /// only the real parts are written and the destination's imaginary parts keep whatever they
        /// held.
        /// </summary>
        public unsafe IppStatus RealToCplx_64f(Double[] pSrcRe,
            Double[] pSrcIm, Ipp64fc[] pDst, Int32 len)
        {
            if (pSrcRe.Length != len || (pSrcIm != null && pSrcIm.Length != len
                || pDst.Length != len))
            {
                throw new ArgumentException("Array length");
            }

            // Pinning a null array with fixed yields a null pointer, which is never dereferenced
            // because the null case takes the real-only loop.
            bool noIm = (pSrcIm == null);
            fixed (Double* ptr1 = pSrcRe, ptr2 = pSrcIm)
            {
                fixed (Ipp64fc* ptr3 = pDst)
                {
                    if (noIm)
                    {
                        for (int i = 0; i < len; i++)
                        {
                            ptr3[i].re = ptr1[i];
                        }
                    }
                    else
                    {
                        for (int i = 0; i < len; i++)
                        {
                            ptr3[i].re = ptr1[i];
                            ptr3[i].im = ptr2[i];
                        }
                    }
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Only the destination length is checked. The source is taken as a raw pointer to len
        /// complex doubles, and the magnitudes are computed by the native routine.
        /// </summary>
        public unsafe IppStatus Magnitude_64fc(IntPtr pSrc,
            Double[] pDst, Int32 len)
        {

            if (pDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }
            Ipp64fc* pSrcTemp = (Ipp64fc*)(pSrc.ToPointer());

            fixed (double* pDstTemp = pDst)
            {
                VCL_Magnitude_64fc(pSrcTemp, pDstTemp, len);
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Euclidean norm over all complex elements: the square root of the sum of re²+im².
        /// {(3,4),(0,0)} gives 5, and {(1,1),(1,1)} gives 2.
        /// </summary>
        public unsafe IppStatus Norm_L2_64fc64f(Ipp64fc[] pSrc,
            Int32 len, out Double pNorm)
        {
            if (pSrc.Length != len)
            {
                throw new ArgumentException("Array length");
            }

            pNorm = 0.0;
            fixed (Ipp64fc* pSrcTemp = pSrc)
            {
                for (int i = 0; i < len; i++)
                {
                    pNorm += pSrcTemp[i].re * pSrcTemp[i].re + pSrcTemp[i].im * pSrcTemp[i].im;
                }
            }
            pNorm = Math.Sqrt(pNorm);

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Expands a packed real spectrum into a full conjugate-symmetric complex array of len bins
        /// at pDst. For len 6, [p0..p5] becomes (p0,0), (p1,p2), (p3,p4), (p5,0), (p3,-p4),
        /// (p1,-p2). pDst must hold len complex doubles.
        /// </summary>
        public unsafe IppStatus ConjPack_64fc(Double[] pSrc,
            IntPtr pDst, Int32 len)
        {
            if (pSrc.Length != len)
            {
                throw new ArgumentException("Array length");
            }

            fixed (Double* pSrcTemp = pSrc)
            {
                Ipp64fc* pDstTemp = (Ipp64fc*)(pDst.ToPointer());

                (*pDstTemp).im = 0;
                (*pDstTemp).re = *(pSrcTemp + 0);

                int lenHalf = len / 2;
                (*(pDstTemp + lenHalf)).im = 0;
                (*(pDstTemp + lenHalf)).re = *(pSrcTemp + len - 1);

                // For odd lengths the slot written as bin len/2 above is overwritten here by a
                // normal complex pair, so only even lengths keep a real-only middle bin.
                for (int i = 2; i < len; i += 2)
                {
                    int index = i / 2;
                    (*(pDstTemp + index)).re = *(pSrcTemp + i - 1);
                    (*(pDstTemp + (len - index))).re = *(pSrcTemp + i - 1);
                    (*(pDstTemp + index)).im = *(pSrcTemp + i);
                    (*(pDstTemp + (len - index))).im = -(*(pSrcTemp + i));
                }

            }
            return IppStatus.ippStsNoErr;
        }
        /// <summary>
        /// Managed version of the conjugate-symmetric expansion done by ConjPerm_64fc_I, for single
        /// precision and the same input layouts.
        /// </summary>
        public unsafe IppStatus ConjPerm_32fc_I(Ipp32fc[] pMySrcDst, Int32 lenDst)
        {
            if (pMySrcDst.Length != lenDst)
            {
                throw new ArgumentException("Array length");
            }

            fixed (Ipp32fc* pMySrcDstTemp = pMySrcDst)
            {
                // Even case: bins 1 to n/2-1 are already complex pairs and only need mirroring.
                // The value parked in element 0's imaginary part moves to bin n/2 before that
                // imaginary part is cleared.
                if (0 == lenDst % 2)
                {   //  length is even
                    int pHalf = lenDst / 2;
                    for (int i = 1; i < pHalf; i++)
                    {
                        (*(pMySrcDstTemp + lenDst - i)).re = (*(pMySrcDstTemp + i)).re;
                        (*(pMySrcDstTemp + lenDst - i)).im = -(*(pMySrcDstTemp + i)).im;
                    }
                    (*(pMySrcDstTemp + pHalf)).re = (*pMySrcDstTemp).im;
                    (*(pMySrcDstTemp + pHalf)).im = 0;
                    (*pMySrcDstTemp).im = 0;
                }
                else
                {
                    // The odd case walks downward so that element i-1's imaginary part is still
                    // original when bin i reads it. With n 5, bin 2 takes its real part from
                    // element 1's old imaginary part before bin 1 is rebuilt from element 0.
                    for (int i = (lenDst - 1) / 2; i > 0; i--)
                    {
                        (*(pMySrcDstTemp + i)).im = (*(pMySrcDstTemp + i)).re;
                        (*(pMySrcDstTemp + i)).re = (*(pMySrcDstTemp + i - 1)).im;
                        (*(pMySrcDstTemp + lenDst - i)).re = (*(pMySrcDstTemp + i)).re;
                        (*(pMySrcDstTemp + lenDst - i)).im = -(*(pMySrcDstTemp + i)).im;
                    }
                    (*pMySrcDstTemp).im = 0;
                }
            }
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Builds a full conjugate-symmetric complex array of len bins from a CCS-style real array
        /// holding [Re0, Im0, Re1, Im1, …]. Element 1, the imaginary part of bin 0, is not read;
        /// bin 0 is set to (Re0, 0).
        /// </summary>
        public unsafe IppStatus ConjCss_32fc(Single[] pSrc, Ipp32fc[] pDst, Int32 len)
        {
            if (pSrc.Length < len || pDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }

            fixed (Single* pSrcTemp = pSrc)
            {
                fixed (Ipp32fc* pDstTemp = pDst)
                {
                    (*pDstTemp).im = 0;
                    (*pDstTemp).re = *pSrcTemp;

                    int pHalf = len / 2;
                    (*(pDstTemp + pHalf)).im = 0;
                    (*(pDstTemp + pHalf)).re = 0;
                    // For even lengths the real part of bin n/2 sits at src[len] and is used only
                    // if the source is long enough to hold it; otherwise that bin stays (0,0).
                    if (0 == len % 2 && (pSrc.Length >= len + 1))
                    {
                        (*(pDstTemp + pHalf)).re = *(pSrcTemp + len);
                    }
                    // With len 4 and source [r0,0,r1,i1,r2,0], this loop sets bin 1 to (r1,i1) and
                    // bin 3 to (r1,-i1), giving (r0,0), (r1,i1), (r2,0), (r1,-i1).
                    for (int i = 2; i < len; i += 2)
                    {
                        int j = i / 2;
                        (*(pDstTemp + j)).re = *(pSrcTemp + i);
                        (*(pDstTemp + j)).im = *(pSrcTemp + i + 1);
                        (*(pDstTemp + len - j)).re = (*(pDstTemp + j)).re;
                        (*(pDstTemp + len - j)).im = -(*(pDstTemp + j)).im;
                    }
                }
            }
            return IppStatus.ippStsNoErr;
        }

        private static void bitrp_32fc(Ipp32fc[] pDst, int n)
        {
            int Nm1 = 1, l = 0;
            int BRHelper, BRHelper1, BRIndex;

            while (Nm1 < n)
            {
                l++;
                Nm1 <<= 1;
            }
            Nm1 = 0;
            while (Nm1 < n)
            {
                BRIndex = Nm1;
                BRHelper = 0;
                for (BRHelper1 = 0; BRHelper1 < l; BRHelper1++)
                {
                    BRHelper = (BRHelper << 1) + (BRIndex & 1);
                    BRIndex >>= 1;
                }
                if (BRHelper > Nm1)
                {
                    Ipp32fc temp = pDst[Nm1];
                    pDst[Nm1] = pDst[BRHelper];
                    pDst[BRHelper] = temp;
                }
                Nm1++;
            }
        }

        private static void bitrp_64fc(Ipp64fc[] pDst, int n)
        {
            int Nm1 = 1, l = 0;
            int BRHelper, BRHelper1, BRIndex;

            while (Nm1 < n)
            {
                l++;
                Nm1 <<= 1;
            }
            Nm1 = 0;
            while (Nm1 < n)
            {
                BRIndex = Nm1;
                BRHelper = 0;
                for (BRHelper1 = 0; BRHelper1 < l; BRHelper1++)
                {
                    BRHelper = (BRHelper << 1) + (BRIndex & 1);
                    BRIndex >>= 1;
                }
                if (BRHelper > Nm1)
                {
                    Ipp64fc temp = pDst[Nm1];
                    pDst[Nm1] = pDst[BRHelper];
                    pDst[BRHelper] = temp;
                }
                Nm1++;
            }
        }

        /// <summary>
        /// Pins both arrays and passes only the state's Order to the native forward transform. The
        /// array lengths are not checked here, so the caller sizes them to match that order.
        /// </summary>
        public unsafe IppStatus FFTFwd_CToC_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, FFTState pFFTSpec)
        {
            fixed (Ipp64fc* pSrc1Temp = pSrc, pDstTemp = pDst)
            {
                VCL_FFTFwd_CToC_64fc(pSrc1Temp, pDstTemp, pFFTSpec.Order);
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// The local N is the source length and is handed to the native packed transform as its
        /// length. It shadows the class constant of the same name within this method.
        /// </summary>
        public unsafe IppStatus FFTFwd_RToPack_64f(Double[] pSrc, Double[] pDst, FFTState pFFTSpec)
        {
            int N = pSrc.Length;

            fixed (Double* pSrc1 = pSrc, pDstTemp = pDst)
            {
                VCL_FFTFwd_RToPack_64f(pSrc1, pDstTemp, N);
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Single-precision counterpart of FFTFwd_CToC_64fc; the arrays must match the order held
        /// in the state.
        /// </summary>
        public unsafe IppStatus FFTFwd_CToC_32fc(Ipp32fc[] pSrc, Ipp32fc[] pDst, FFTState pFFTSpec)
        {
            fixed (Ipp32fc* pSrcTemp = pSrc, pDstTemp = pDst)
            {
                VCL_FFTFwd_CToC_32fc(pSrcTemp, pDstTemp, pFFTSpec.Order);
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Real-input FFT packed as [X0, X(N/2), Re1, Im1, …] for even N and [X0, Re1, Im1, …] for
        /// odd N. The input is zero-padded to the next power of two and run through the native
        /// complex forward transform with a freshly made state.
        /// </summary>
        public IppStatus FFTFwd_RToPerm_32f(Single[] pSrc, Single[] pDst, FFTState pFFTSpec)
        {
            Int32 N = pSrc.Length;
            // order is ceil(log2 N) and pow is 2^order, so N 1000 gives order 10 and pow 1024.
            // When N is not a power of two, the bins come from the pow-point transform of the
            // zero-padded input.
            Int32 order = (Int32)Math.Ceiling(Math.Log(N) / Math.Log(2));
            Int32 pow = (Int32)(Math.Pow(2, order) + 0.5);

            Ipp32fc[] tempComplexSrc = new Ipp32fc[pow];
            Ipp32fc[] tempComplexDst = new Ipp32fc[pow];

            for (int i = 0; i < N; ++i)
            {
                tempComplexSrc[i].re = pSrc[i];
            }

            FFTState fftState;
            FFTInitAlloc_C_32fc(out fftState, order, 2, IppHintAlgorithm.ippAlgHintNone);
            FFTFwd_CToC_32fc(tempComplexSrc, tempComplexDst, fftState);

            pDst[0] = tempComplexDst[0].re;

            // Even example, N 8: [X0.re, X4.re, X1.re, X1.im, X2.re, X2.im, X3.re, X3.im]. With N
            // 6 padded to 8, slot 1 takes bin 3 of the 8-point spectrum.
            if (N % 2 == 0)
            {
                Int32 highFreq = N / 2;
                pDst[1] = tempComplexDst[highFreq].re;

                for (int i = 1, index = 2; i < pow && index < N; ++i)
                {
                    if (index < N)
                    {
                        pDst[index] = tempComplexDst[i].re;
                        ++index;
                    }
                    if (index < N)
                    {
                        pDst[index] = tempComplexDst[i].im;
                        ++index;
                    }
                }
            }
            else
            {
                // Odd example, N 5 padded to 8: [X0.re, X1.re, X1.im, X2.re, X2.im]. The index
                // guard stops filling once N slots are written.
                for (int i = 1, index = 1; i < pow && index < N; ++i)
                {
                    if (index < N)
                    {
                        pDst[index] = tempComplexDst[i].re;
                        ++index;
                    }
                    if (index < N)
                    {
                        pDst[index] = tempComplexDst[i].im;
                        ++index;
                    }
                }
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Same zero-padded transform as FFTFwd_RToPerm_32f, written as [X0.re, 0, X1.re, X1.im,
        /// …]. Only the first N entries are written, so for N 8 the output ends with bin 3's
        /// imaginary part.
        /// </summary>
        public IppStatus FFTFwd_RToCCS_32f(Single[] pSrc, Single[] pDst, FFTState pFFTSpec)
        {
            Int32 N = pSrc.Length;
            Int32 order = (Int32)Math.Ceiling(Math.Log(N) / Math.Log(2));
            Int32 pow = (Int32)(Math.Pow(2, order) + 0.5);

            Ipp32fc[] tempComplexSrc = new Ipp32fc[pow];
            Ipp32fc[] tempComplexDst = new Ipp32fc[pow];

            for (int i = 0; i < N; ++i)
            {
                tempComplexSrc[i].re = pSrc[i];
            }

            FFTState fftState;
            FFTInitAlloc_C_32fc(out fftState, order, 2, IppHintAlgorithm.ippAlgHintNone);
            FFTFwd_CToC_32fc(tempComplexSrc, tempComplexDst, fftState);

            pDst[0] = tempComplexDst[0].re;
            pDst[1] = 0;

            for (int i = 1, index = 2; i < pow && index < N; ++i)
            {
                if (index < N)
                {
                    pDst[index] = tempComplexDst[i].re;
                    ++index;
                }
                if (index < N)
                {
                    pDst[index] = tempComplexDst[i].im;
                    ++index;
                }
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Inverse of a CCS-style spectrum into real samples. A null array returns ippStsErr
        /// instead of throwing. The transform length is the next power of two at or above
        /// pDst.Length, so pDst length 1000 gives 1024.
        /// </summary>
        public IppStatus FFTInv_CCSToR_32f(Single[] pSrc, Single[] pDst, FFTState pFFTSpec)
        {
            if (pSrc == null || pDst == null || pDst.Length < 0 || pSrc.Length < pSrc.Length)
            {
                return IppStatus.ippStsErr;
            }

            Int32 length = pDst.Length;
            Int32 order = (Int32)Math.Ceiling(Math.Log(length) / Math.Log(2));
            Int32 pow = (Int32)(Math.Pow(2, order) + 0.5);

            Ipp32fc[] src1 = new Ipp32fc[pow];
            Ipp32fc[] dst1 = new Ipp32fc[pow];

            // Rebuilds the full conjugate-symmetric spectrum of pow bins. ConjCss_32fc throws when
            // pSrc has fewer than pow entries, so the source must cover the padded length.
            ConjCss_32fc(pSrc, src1, pow);

            FFTState fftState;
            FFTInitAlloc_C_32fc(out fftState, order, 2, IppHintAlgorithm.ippAlgHintNone);
            FFTInv_CToC_32fc(src1, dst1, fftState);

            for (int i = 0; i < length && i < pow; ++i)
            {
                // Only the real parts of the inverse transform are kept, for the first pDst.Length
                // samples. Any imaginary residue is discarded.
                pDst[i] = dst1[i].re;
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Pins both arrays and hands the complex destination to native code as a float pointer,
        /// together with the source length as the transform size.
        /// </summary>
        public unsafe IppStatus FFTFwd_RToPerm_32f(Single[] pSrc, Ipp32fc[] pDst, FFTState pFFTSpec)
        {
            Int32 N = pSrc.Length;

            fixed (Single* pSrcTemp = pSrc)
            {
                fixed (Ipp32fc* pDstTemp = pDst)
                {
                    VCL_FFTFwd_RToPerm_32f(pSrcTemp, (Single*)(pDstTemp), N);
                }
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Inverse counterpart of FFTFwd_CToC_32fc, driven only by the state's Order.
        /// </summary>
        public unsafe IppStatus FFTInv_CToC_32fc(Ipp32fc[] pSrc,
            Ipp32fc[] pDst, FFTState pFFTSpec)
        {
            fixed (Ipp32fc* pSrc1Temp = pSrc, pDstTemp = pDst)
            {
                VCL_FFTInv_CToC_32fc(pSrc1Temp, pDstTemp, pFFTSpec.Order);
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Double-precision inverse driven only by the state's Order.
        /// </summary>
        public unsafe IppStatus FFTInv_CToC_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, FFTState pFFTSpec)
        {
            fixed (Ipp64fc* pSrc1Temp = pSrc, pDstTemp = pDst)
            {
                VCL_FFTInv_CToC_64fc(pSrc1Temp, pDstTemp, pFFTSpec.Order);
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// In-place complex FIR over one block: y[i] = sum over j of taps[j]·x[i-j]. Samples before
        /// the block count as zero, so each call starts from an empty history. Taps {1,1} on
        /// [a,b,c] give [a, a+b, b+c].
        /// </summary>
        public IppStatus FIR_64fc_I(Ipp64fc[] pSrcDst, Int32 len, FIRState pState)
        {

            if (pSrcDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }

            int tapsLen = pState.TapsLen;
            int srcDstLen = len;

            Ipp64fc[] taps = pState.Taps;
            // The input is copied into a buffer offset by tapsLen-1 slots, so every x[i-j] read is
            // a plain index and pSrcDst can be overwritten while later outputs still read the
            // original samples.
            Ipp64fc[] srcDstBack = new Ipp64fc[tapsLen + srcDstLen];
            for (int i = 0; i < srcDstLen; i++)
            {
                srcDstBack[tapsLen + i - 1] = pSrcDst[i];
            }

            for (int i = 0; i < tapsLen - 1; i++)
            {
                srcDstBack[tapsLen - i - 2].re = 0;
                srcDstBack[tapsLen - i - 2].im = 0;
            }

            // Complex multiply-accumulate with (t_re·x_re - t_im·x_im) for the real part and
            // (t_re·x_im + t_im·x_re) for the imaginary part.
            for (int i = 0; i < srcDstLen; i++)
            {
                pSrcDst[i].re = 0;
                pSrcDst[i].im = 0;
                for (int j = 0; j < tapsLen; j++)
                {
                    pSrcDst[i].re += taps[j].re * srcDstBack[i + tapsLen - 1 - j].re
                        - taps[j].im * srcDstBack[i + tapsLen - 1 - j].im;
                    pSrcDst[i].im += taps[j].re * srcDstBack[i + tapsLen - 1 - j].im
                        + taps[j].im * srcDstBack[i + tapsLen - 1 - j].re;
                }
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// In-place direct-form IIR: y[j] = sum over i ≤ order of taps[i]·x[j-i] minus the sum over
        /// 1 ≤ i &lt; DlyLine.Length of DlyLine[i]·y[j-i]. The feed-forward coefficients come from
        /// Taps and the feedback coefficients from DlyLine, and past inputs and outputs live in the
        /// history arrays taken from pState.
        /// </summary>
        public IppStatus IIR_64f_I(Double[] pSrcDst, Int32 len, IIRState pState)
        {

            if (pSrcDst.Length != len)
            {
                throw new ArgumentException("Array length");
            }

            int i, j;
            int order = pState.Order;
            Double[] srcDst = pSrcDst;
            int dlyLen;
            // A null DlyLine means no feedback terms, so the filter is pure FIR. Order 1, taps
            // {0.5,0.5} on [2,4] with a zeroed history gives [1,3].
            if (pState.DlyLine == null)
            {
                dlyLen = 0;
            }
            else
            {
                dlyLen = pState.DlyLine.Length;
            }
            Double[] dly = pState.DlyLine;
            Double[] taps = pState.Taps;
            Double[] tempX = pState.m_pX;
            Double[] tempY = pState.m_pY;


            // The input sample is saved into tempX[0] before the slot is cleared for accumulation,
            // because srcDst and pSrcDst are the same array.
            for (j = 0; j < len; j++)
            {
                tempX[0] = srcDst[j];
                pSrcDst[j] = 0;
                for (i = 0; i <= order; i++)
                {
                    srcDst[j] += taps[i] * tempX[i];
                }
                for (i = 1; i < dlyLen; i++)
                {
                    srcDst[j] -= dly[i] * tempY[i];
                }
                // tempY[0] records the new output for the feedback sum. With taps {1} and DlyLine
                // {1,-0.5}, input [1,0,0] yields [1, 0.5, 0.25].
                if (tempY.Length != 0)
                {
                    tempY[0] = srcDst[j];
                }
                // The histories shift only after the output is complete, so index 1 holds the
                // previous sample on the next iteration; tempX needs order+1 slots and tempY
                // DlyLine.Length slots.
                for (i = order; i >= 1; i--)
                {
                    tempX[i] = tempX[i - 1];
                }
                for (i = dlyLen - 1; i >= 1; i--)
                {
                    tempY[i] = tempY[i - 1];
                }
            }

            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Keeps every factor-th sample starting at phase mod factor, and returns the count in
        /// dstLen and the phase to use on the next block. The check only rejects negative factors;
        /// a factor of 0 fails in the modulo with a division by zero. pDst must hold the kept
        /// samples.
        /// </summary>
        public IppStatus SampleDown_64fc(Ipp64fc[] pSrc, Int32 srcLen,
            Ipp64fc[] pDst, ref Int32 dstLen, Int32 factor, ref Int32 phase)
        {

            if (pSrc.Length != srcLen || factor < 0)
            {
                throw new ArgumentException("Array length");
            }

            // Example: srcLen 10, factor 3 and phase 1 keep indices 1, 4, 7. The next phase is (3
            // - (10-1) % 3) % 3 = 0, because the next kept sample is the following block's first.
            // With phase 0 the kept indices are 0, 3, 6, 9 and the new phase is 2.
            int start = phase % factor;
            //  Calculates correct downsampling phase.
            phase = (factor - (srcLen - start) % factor) % factor;
            dstLen = 0;

            for (int i = start; i < srcLen; i += factor)
                pDst[dstLen++] = pSrc[i];

            return IppStatus.ippStsNoErr;
        }
        #endregion
    }
}
