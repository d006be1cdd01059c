using System.Runtime.InteropServices;
using Alsaren.MathLib;

namespace ipp
{
    internal class ippvm
    {
        #region Trigonometrical functions
        /// <summary>
        ///ippsSinCos_64f_A53 (const double* pSrc, double* pDstSin, double* pDstCos, int len);
        /// </summary>
        /// <param name="a">pSrc - Pointer to the source vector.</param>
        /// <param name="r1"> pDstSin - Pointer to the destination vector containing sine values.</param>
        /// <param name="r2"> pDstCos - Pointer to the destination vector containing cosine values.</param>
        /// <param name="n">len - Vectors' length.</param>
        /// <returns>ippStsNoErr Indicates no error.
        /// ippStsNullPtrErr Indicates an error condition if at least one of the pointers is NULL.
        /// ippStsSizeErr Indicates an error condition if the vectors' length is less than or equal to zero.</returns>
        [DllImport("ippvm-8.0.dll", EntryPoint = "ippsSinCos_64f_A53")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static unsafe extern IppStatus ippsSinCos_64f_A53(double* a, double* r1, double* r2, int n);

        /// <summary>
        /// Pins the three arrays and forwards to the private pointer overload of the same name. n
        /// is not checked against the array lengths.
        /// </summary>
        public static unsafe IppStatus ippsSinCos_64f_A53(double[] a, double[] r1, double[] r2, int n)
        {
            fixed (double* pA = a)
            fixed (double* pr1 = r1)
            fixed (double* pr2 = r2)
            {
                return ippsSinCos_64f_A53(pA, pr1, pr2, n);
            }
        }


        /// <summary>
        /// Pointer-only exports: the caller pins the data or passes native memory. With no
        /// EntryPoint given, the method name, including its suffix, must match the export exactly.
        /// </summary>
        [DllImport("ippvm-8.0.dll")]
        public static extern unsafe IppStatus ippsPow_32f_A21(float* a, float* b, float* r, int n);

        [DllImport("ippvm-8.0.dll")]
        public static extern unsafe IppStatus ippsLn_32f_A21(float* a, float* r, int n);

        [DllImport("ippvm-8.0.dll")]
        public static extern unsafe IppStatus ippsLog10_32f_A21(float* a, float* r, int n);

        internal static IppStatus ippsRealToCplx_64f(Ipp64fVector pSrcRe, Ipp64fVector pSrcIm, Ipp64fcVector pDst, int len)
        {
            return IppStatus.ippStsNoErr;
        }
    }
    #endregion
}
