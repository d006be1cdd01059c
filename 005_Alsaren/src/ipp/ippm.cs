/*
 * Declares P/Invoke entry points into the native ippm library for small matrix and vector
 * arithmetic in float and double. They cover eigen decomposition, copies, scalar and matrix
 * products, inversion, addition, subtraction, identity loading and dot products. Each array
 * argument is addressed through the stride parameters beside it, so one block of memory can be
 * read in different shapes. Every pointer must stay valid and unmoved for the whole call. The
 * class is internal, so only this assembly calls these functions.
 */
using System;
using System.Runtime.InteropServices;
using Alsaren.MathLib;

namespace Alsaren.ipp
{
    internal class ippm
    {
        /// <summary>
        /// The DLL is resolved when one of these functions is first called, so a missing library
        /// shows up then rather than at startup.
        /// </summary>
        internal const string libname = "ippm-8.0.dll";

        /// <summary>
        /// The raw float pointers need fixed blocks or native memory. pBuffer is caller-provided
        /// scratch, and pDstValues receives one eigenvalue per row of the widthHeight-square
        /// matrix.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippmEigenValuesVectorsSym_m_32f")]
        public static extern unsafe IppStatus ippmEigenValuesVectorsSym_m_32f(float* pSrc, int srcStride1, int srcStride2,
                                                                    float* pBuffer, float* pDstVectors, int dstStride1,
                                                                    int dstStride2, float* pDstValues, int widthHeight);

        /// <summary>
        /// Takes unsafe float pointers like the eigen routine, while most entries below take IntPtr
        /// values that the caller obtains from pinning or native allocation.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippmCopy_va_32f_SS")]
        public static extern unsafe IppStatus ippmCopy_va_32f_SS(float* pSrc, int srcStride0,
                                                    int srcStride2, float* pDst, int dstStride0,
                                                    int dstStride2, int len, int count);

        [DllImport(libname, EntryPoint = "ippmSub_vc_32f")]
        public static extern IppStatus ippmSub_vc_32f(IntPtr pSrc, int srcStride, float sumI, IntPtr pDst, int dstStride, int len);

        [DllImport(libname, EntryPoint = "ippmMul_mv_32f")]
        public static extern IppStatus ippmMul_mv_32f(IntPtr pSrc1, int src1Stride1, int src1Stride2, int len1, int len2, IntPtr pDst1,
                                                         int dstSff1, int dstLen1, IntPtr pDst2, int dstSff2);

        /// <summary>
        /// The dot product comes back through the out parameter; the return value carries only the
        /// status.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippmDotProduct_vv_64f")]
        public static extern IppStatus ippmDotProduct_vv_64f(IntPtr pSrc1, int sfd1, IntPtr pSrc2, int sfd2,
            out double Amplitude, int len);

        /// <summary>
        /// The _64f and _32f forms differ in element and scalar type. Each pointer must address
        /// elements of the matching width, because the native code reads 8-byte or 4-byte values
        /// accordingly.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippmMul_mc_64f")]
        public static extern IppStatus ippmMul_mc_64f(IntPtr pSrc, int srcStride1, int srcStride2, double dpValue,
            IntPtr pSrcDst, int srcDstStride1, int srcDstStride2, int len, int count);

        [DllImport(libname, EntryPoint = "ippmMul_mc_32f")]
        public static extern IppStatus ippmMul_mc_32f(IntPtr pSrc, int srcStride1, int srcStride2, float dpValue,
            IntPtr pSrcDst, int srcDstStride1, int srcDstStride2, int len, int count);

        [DllImport(libname, EntryPoint = "ippmMul_tm_32f")]
        public static extern IppStatus ippmMul_tm_32f(IntPtr pSrc1, int src1Stride1, int src1Stride2, int len1, int height1,
            IntPtr pSrc2, int src2Stride1, int src2Stride2, int len2, int height2, IntPtr pDst, int dstStride1, int dstStride2);

        [DllImport(libname, EntryPoint = "ippmMul_tm_64f")]
        public static extern IppStatus ippmMul_tm_64f(IntPtr pSrc1, int src1Stride1, int src1Stride2, int len1, int height1,
            IntPtr pSrc2, int src2Stride1, int src2Stride2, int len2, int height2, IntPtr pDst, int dstStride1, int dstStride2);

        [DllImport(libname, EntryPoint = "ippmMul_mm_64f")]
        public static extern IppStatus ippmMul_mm_64f(IntPtr pSrc1, int src1Stride1, int src1Stride2, int src1Width,
            int src1Height, IntPtr pSrc2, int src2Stride1, int src2Stride2, int src2Width, int src2Height,
            IntPtr pDst, int dstStride1, int dstStride2);

        [DllImport(libname, EntryPoint = "ippmMul_mt_64f")]
        public static extern IppStatus ippmMul_mt_64f(IntPtr pSrc1, int src1Stride1, int src1Stride2, int src1Width,
            int src1Height, IntPtr pSrc2, int src2Stride1, int src2Stride2, int src2Width, int src2Height,
            IntPtr pDst, int dstStride1, int dstStride2);

        /// <summary>
        /// pBuffer is scratch the caller supplies for the inversion. Source and destination are
        /// both widthHeight-square matrices with independent strides.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippmInvert_m_64f")]
        public static extern IppStatus ippmInvert_m_64f(IntPtr pSrc, int srcStride1, int srcStride2, IntPtr pBuffer,
            IntPtr pDst, int dstStride1, int dstStride2, int widthHeight);

        /// <summary>
        /// Addition and subtraction share one parameter layout: two sources and a destination, each
        /// with its own stride pair, followed by len and diff. The float forms differ only in
        /// element width.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippmAdd_mm_64f")]
        public static extern IppStatus ippmAdd_mm_64f(IntPtr pSrc1, int src1Stride1, int src1Stride2, IntPtr pSrc2,
            int src2Stride1, int src2Stride2, IntPtr pDst, int dstStride1, int dstStride2, int len, int diff);

        [DllImport(libname, EntryPoint = "ippmAdd_mm_32f")]
        public static extern IppStatus ippmAdd_mm_32f(IntPtr pSrc1, int src1Stride1, int src1Stride2, IntPtr pSrc2,
            int src2Stride1, int src2Stride2, IntPtr pDst, int dstStride1, int dstStride2, int len, int diff);

        [DllImport(libname, EntryPoint = "ippmSub_mm_64f")]
        public static extern IppStatus ippmSub_mm_64f(IntPtr pSrc1, int src1Stride1, int src1Stride2,
                                                  IntPtr pSrc2, int src2Stride1, int src2Stride2, IntPtr pDst,
                                                  int dstStride1, int dstStride2, int len, int diff);

        [DllImport(libname, EntryPoint = "ippmSub_mm_32f")]
        public static extern IppStatus ippmSub_mm_32f(IntPtr pSrc1, int src1Stride1, int src1Stride2, IntPtr pSrc2, int src2Stride1, int src2Stride2,
                                                  IntPtr pDst, int dstStride1, int dstStride2, int len, int diff);

        /// <summary>
        /// Writes identity values into pMatrix in place; there is no source operand.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippmLoadIdentity_ma_32f")]
        public static extern IppStatus ippmLoadIdentity_ma_32f(IntPtr pMatrix, int matrixSize, int src1Stride1, int src1Stride2,
                                                  int len, int diff, int count);

        [DllImport(libname, EntryPoint = "ippmLoadIdentity_ma_64f")]
        public static extern IppStatus ippmLoadIdentity_ma_64f(IntPtr pMatrix, int matrixSize, int src1Stride1, int src1Stride2,
                                                  int len, int diff, int count);

        /// <summary>
        /// Unlike ippmDotProduct_vv_64f, the results go through pDst rather than an out parameter,
        /// so pDst must point at writable memory large enough for them.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippmDotProduct_vava_32f")]
        public static extern IppStatus ippmDotProduct_vava_32f(IntPtr pSrc1, int src1Stride0, int src1Stride2,
                                                        IntPtr pSrc2, int src2Stride0, int src2Stride2, IntPtr pDst,
                                                        int len, int count);
    }
}
