using System;

namespace ipp
{
    using Alsaren.MathLib;

    internal unsafe partial class ipps
    {
        #region Absolute value
        ///<summary>
        ///<para> Compute absolute value for each pSrc element.
        ///  pSrc - input array
        ///  pDst - output array
        ///  len  - number of elements in the array</para>
        ///<para> IppStatus ippsAbs_64f(const double* pSrc, double* pDst, int len) - Computes the absolute value for each element of a signal</para>
        ///</summary>
        ///<returns>Return Values
        /// ippStsNoErr Indicates no error.
        /// ippStsNullPtrErr Indicates an error condition if at least one of the pointers is NULL.
        /// ippStsSizeErr Indicates an error condition if the vectors' length is less than or equal to zero.
        ///</returns>
        public static IppStatus ippsAbs_64f(double[] pSrc, double[] pDst, int len)
        {
            // Pinning stops the GC from moving the arrays while native code uses them. A null or
            // empty array pins to a null pointer. len is passed on unchecked, so it must not
            // exceed any array's length or the native code reads or writes past the end.
            fixed (double* pSrc1 = pSrc)
            fixed (double* pDst1 = pDst)
            {
                return ippsAbs_64f(pSrc1, pDst1, len);
            }
        }
        #endregion

        #region Addition
        ///<summary>
        ///ippsAdd_64f (const double* pSrc1, const double* pSrc2, double* pDst, int len);</summary>
        ///<returns><para> ippStsNoErr - Indicates that no errors were detected during function execution. </para>
        ///<para>ippStsNullPtrErr - Indicates an error if pSrc1, pSrc2 or pDst is NULL. </para>
        ///<para>ippStsSizeErr - Indicates an error if the length parameter is less than or equal to zero.</para>
        ///</returns>
        public static IppStatus ippsAdd_64f(double[] pSrc1, double[] pSrc2, double[] pDst, int len)
        {
            fixed (double* _pSrc1 = pSrc1)
            fixed (double* _pSrc2 = pSrc2)
            fixed (double* _pDst = pDst)
            {
                return ippsAdd_64f(_pSrc1, _pSrc2, _pDst, len);
            }
        }

        ///<summary>
        /// ippsAdd_64fc (const Ipp64fc* pSrc1, const Ipp64fc* pSrc2, Ipp64fc* pDst, int len) - Adds complex number vectors.
        ///<para> pSrc1, pSrc2 - Pointers to the source vectors. </para>
        ///<para> pDst - Pointer to the destination vector. </para>
        ///<para> len - Number of elements in the vectors.</para></summary>
        ///<returns> Return Values
        ///<para> ippStsNoErr - Indicates that the function performed successfully. </para>
        ///<para> ippStsNullPtrErr - Indicates an error when one of the specified pointers is NULL. </para>
        ///<para> ippStsSizeErr - Indicates an error if the vector's size is less than or equal to 0. </para>
        /// </returns>
        public static IppStatus ippsAdd_64fc(Ipp64fc[] pSrc1, Ipp64fc[] pSrc2, Ipp64fc[] pDst, int len)
        {
            fixed (Ipp64fc* _pSrc1 = pSrc1)
            fixed (Ipp64fc* _pSrc2 = pSrc2)
            fixed (Ipp64fc* _pDst = pDst)
            {
                return ippsAdd_64fc(_pSrc1, _pSrc2, _pDst, len);
            }
        }


        #endregion

        #region Conjugate
        ///<summary>
        ///<para> Conjugate</para>
        ///<para> pSrc - pointer to the source vector. </para>
        ///<para> pDst - pointer to the result vector.</para>
        ///<para> len - length of the vectors.</para></summary>
        ///<returns>
        ///<para> ippStsNoErr - No errors</para>
        ///<para> ippStsNullPtrErr - pDst or pSrc pointer is NULL</para>
        ///<para> ippStsSizeErr - The vector's length is less or equal to 0</para>
        ///</returns>
        public static IppStatus ippsConj_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, int len)
        {
            fixed (Ipp64fc* _pSrc = pSrc)
            fixed (Ipp64fc* _pDst = pDst)
            {
                return ippsConj_64fc(_pSrc, _pDst, len);
            }
        }


        /// <summary>Conjugate-Complex ippsConjPack_64fc(const double* pSrc, Ipp64fc* pDst, int lenDst);</summary>
        /// <param name="pSrc">pointer to the source array, contains the packed vector</param>
        /// <param name="pDst">pointer to the destination array that is to contain the result vector. sizeof(pDst)==length+1</param>
        /// <param name="lenDst">Length of pDst. lenDst = length + 1</param>
        /// <returns>Returned Value
        ///<para> ippStsNoErr Indicates no error.</para>
        ///<para> ippStsNullPtrErr Indicates an error condition if at least one of the pointers pDst or pSrc is NULL.</para>
        ///<para> ippStsSizeErr Indicates an error condition if the lenDst value is less than or equal to 0.</para></returns>
        public static IppStatus ippsConjPack_64fc(double[] pSrc, IntPtr pDst, int lenDst)
        {
            fixed (double* _pSrc = pSrc)
            {
                // pDst is not pinned here. The caller keeps it valid for lenDst complex elements,
                // which is one more than the packed length.
                Ipp64fc* _pDst = (Ipp64fc*)pDst.ToPointer();
                return ippsConjPack_64fc(_pSrc, _pDst, lenDst);
            }
        }

        /// <summary>
        /// Conjugate-Complex 
        /// ippsConjPerm_32fc_I (Ipp32fc* pSrcDst, int lenDst)
        /// 
        ///Parameters
        /// pSrcDst
        /// Pointer to the source and destination data array. 
        /// lenDst
        /// Length of the pDst array, the value should be 2^M+1 , where M =1, 2, …
        /// </summary>
        /// <returns>
        ///<para> ippStsNoErr Indicates no error.</para>
        ///<para> ippStsNullPtrErr Indicates an error condition if pSrcDst pointer is NULL.</para>
        ///<para> ippStsSizeErr Indicates an error condition if the lenDst value is less or equal to 0.</para></returns>
        public static IppStatus ippsConjPerm_32fc_I(Ipp32fc[] pSrcDst, int lenDst)
        {
            // Works in place. lenDst must have the form 2^M + 1, so M = 3 gives 9.
            fixed (Ipp32fc* _pSrcDst = pSrcDst)
            {
                return ippsConjPerm_32fc_I(_pSrcDst, lenDst);
            }
        }

        /// <summary>
        /// Conjugate-Complex 
        /// ippsConjPerm_64fc_I
        /// 
        ///Parameters
        /// pSrcDst
        /// Pointer to the source and destination data array. 
        /// lenDst
        /// Length of the pDst array, the value should be 2^M+1 , where M =1, 2, …
        /// </summary>
        /// <returns>
        ///<para> ippStsNoErr Indicates no error.</para>
        ///<para> ippStsNullPtrErr Indicates an error condition if pSrcDst pointer is NULL.</para>
        ///<para> ippStsSizeErr Indicates an error condition if the lenDst value is less or equal to 0.</para></returns>
        public static IppStatus ippsConjPerm_64fc_I(Ipp64fc[] pSrcDst, int lenDst)
        {
            fixed (Ipp64fc* _pSrcDst = pSrcDst)
            {
                return ippsConjPerm_64fc_I(_pSrcDst, lenDst);
            }
        }
        #endregion

        #region Convolution
        /// <summary>
        /// 函数：ippsConv_64f
        /// 功能：计算两个源向量的线性卷积
        /// </summary>
        /// <param name="pSrc1">第一个源数组</param>
        /// <param name="lenSrc1">第一个源数组的长度</param>
        /// <param name="pSrc2">第二个源数组</param>
        /// <param name="lenSrc2">第二个源数组的长度</param>
        /// <param name="pDst">卷积计算的结果，该数组包含的元素个数至少为（lenSrc1+lenSrc2-1）</param>
        public static IppStatus ippsConv_64f(Double[] pSrc1, int lenSrc1, Double[] pSrc2, int lenSrc2, Double[] pDst)
        {
            fixed (Double* _pSrc1 = pSrc1)
            fixed (Double* _pSrc2 = pSrc2)
            fixed (Double* _pDst = pDst)
            {
                // pDst must hold at least lenSrc1 + lenSrc2 - 1 elements; lengths 4 and 3 need 6.
                return ippsConv_64f(_pSrc1, lenSrc1, _pSrc2, lenSrc2, _pDst);
            }
        }
        #endregion

        #region Division
        /// <summary>
        /// Divide By Constant (64f)
        ///Parameters
        /// pSrc
        /// Pointer to the source vector. 
        /// pDst
        /// Pointer to the destination vector. 
        /// val
        /// Divisor scalar. 
        /// len
        /// Vectors' length.
        ///</summary>
        public static IppStatus ippsDivC_64f(double[] pSrc, double val, double[] pDst, int len)
        {
            fixed (double* _pSrc = pSrc)
            fixed (double* _pDst = pDst)
            {
                return ippsDivC_64f(_pSrc, val, _pDst, len);
            }
        }


        /// <summary>
        /// Divides a source vector by a scalar and places result in-place.
        /// IppStatus ippsDivC_64f_I (const double val, double* pSrcDst, int len);
        ///Parameters
        /// pSrcDst
        /// Pointer to the source and destination vector. 
        /// val
        /// Divisor scalar. 
        /// len
        /// Vectors' length.
        ///</summary>
        public static IppStatus ippsDivC_64f_I(double val, double[] pSrcDst, int len)
        {
            fixed (double* _pSrcDst = pSrcDst)
            {
                return ippsDivC_64f_I(val, _pSrcDst, len);
            }
        }


        /// <summary>
        /// IppStatus ippsDivC_64fc (const Ipp64fc* pSrc, Ipp64fc val, Ipp64fc* pDst, int len);
        /// Divide By Constant
        ///<para> Parameters </para>
        ///<para> pSrc - Pointer to the source vector. </para>
        /// <para> val - Divisor scalar. </para>
        /// <para> pDst - Pointer to the destination vector. </para>
        /// <para> len - Vectors' length.</para>
        ///</summary>
        public static IppStatus ippsDivC_64fc(Ipp64fc[] pSrc, Ipp64fc val, Ipp64fc[] pDst, int len)
        {
            fixed (Ipp64fc* _pSrc = pSrc)
            fixed (Ipp64fc* _pDst = pDst)
            {
                return ippsDivC_64fc(_pSrc, val, _pDst, len);
            }
        }
        #endregion

        #region Exponent
        public static IppStatus ippsExp_64f(double[] pSrc, double[] pDst, int len)
        {
            fixed (double* _pSrc = pSrc)
            fixed (double* _pDst = pDst)
            {
                return ippsExp_64f(_pSrc, _pDst, len);
            }
        }
        #endregion

        #region FFT
        ///<summary> FFT
        ///<para> pSrc;pDst - Pointers to source and destination buffers. </para>
        ///<para> pFFTSpec - Pointer to the FFT specification structure. </para>
        ///<para> pBuffer - Pointer to the work buffer. </para></summary>
        ///<returns>
        ///<para> ippStsNoErr Indicates no error.</para>
        ///<para> ippStsNotInitialized Indicates an error condition if the specification structure pointer is not initialized.</para>
        ///<para> ippStsMemAllocErr Indicates an error condition if memory allocation for local buffer fails.</para>
        ///</returns>

        public static IppStatus ippsFFTFwd_CToC_32fc(Ipp32fc[] pSrc, Ipp32fc[] pDst, IntPtr pFFTSpec, IntPtr pBuffer)
        {
            fixed (Ipp32fc* _pSrc = pSrc)
            fixed (Ipp32fc* _pDst = pDst)
            {
                // The spec and work buffer are raw pointers cast without any type check. The spec
                // must have been built for this data type and length, and both must stay allocated
                // until the call returns.
                return ippsFFTFwd_CToC_32fc(_pSrc, _pDst, (IppsFFTSpec_C_32fc*)pFFTSpec, (byte*)pBuffer);
            }
        }

        public static IppStatus ippsFFTFwd_CToC_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, IntPtr pFFTSpec, IntPtr pBuffer)
        {
            fixed (Ipp64fc* _pSrc = pSrc)
            fixed (Ipp64fc* _pDst = pDst)
            {
                return ippsFFTFwd_CToC_64fc(_pSrc, _pDst, (IppsFFTSpec_C_64fc*)pFFTSpec, (byte*)pBuffer);
            }
        }


        /// <summary>
        /// Pack output has N floats, the same count as the N real inputs.
        /// </summary>
        public static IppStatus ippsFFTFwd_RToPack_64f(Double[] pSrc, Double[] pDst, IntPtr pFFTSpec, IntPtr pBuffer)
        {
            fixed (Double* _pSrc = pSrc)
            fixed (Double* _pDst = pDst)
            {
                return ippsFFTFwd_RToPack_64f(_pSrc, _pDst, (IppsFFTSpec_R_64f*)pFFTSpec, (Byte*)pBuffer);
            }
        }

        public static IppStatus ippsFFTFwd_RToPerm_32f(Single[] pSrc, Single[] pDst, IntPtr pFFTSpec, IntPtr pBuffer)
        {
            fixed (Single* _pSrc = pSrc)
            fixed (Single* _pDst = pDst)
            {
                return ippsFFTFwd_RToPerm_32f(_pSrc, _pDst, (IppsFFTSpec_R_32f*)pFFTSpec, (Byte*)pBuffer);
            }
        }

        /// <summary>
        /// CCS output holds N/2 + 1 complex values, that is N + 2 floats; N = 8 needs 10, so pDst
        /// must be two longer than the input.
        /// </summary>
        public static IppStatus ippsFFTFwd_RToCCS_32f(Single[] pSrc, Single[] pDst, IntPtr pFFTSpec, IntPtr pBuffer)
        {
            fixed (Single* _pSrc = pSrc)
            fixed (Single* _pDst = pDst)
            {
                return ippsFFTFwd_RToCCS_32f(_pSrc, _pDst, (IppsFFTSpec_R_32f*)pFFTSpec, (Byte*)pBuffer);
            }
        }

        public static IppStatus ippsFFTInv_CSSToR_32f(Single[] pSrc, Single[] pDst, IntPtr pFFTSpec, IntPtr pBuffer)
        {
            fixed (Single* _pSrc = pSrc)
            fixed (Single* _pDst = pDst)
            {
                // Forwards to the CCS inverse entry point: pSrc is in CCS layout (N + 2 floats)
                // and pDst receives N real samples.
                return ippsFFTInv_CCSToR_32f(_pSrc, _pDst, (IppsFFTSpec_R_32f*)pFFTSpec, (Byte*)pBuffer);
            }
        }

        public static IppStatus ippsFFTFwd_RToPerm_32f(Single[] pSrc, Ipp32fc[] pDst, IntPtr pFFTSpec, IntPtr pBuffer)
        {
            fixed (Single* _pSrc = pSrc)
            fixed (Ipp32fc* _pDst = pDst)
            {
                // The complex array is reinterpreted as a flat float array: each Ipp32fc holds a
                // real and an imaginary float, so n elements give 2n floats. Perm output for an
                // N-point transform is N floats, so N = 16 needs at least 8 Ipp32fc.
                return ippsFFTFwd_RToPerm_32f(_pSrc, (Single*)_pDst, (IppsFFTSpec_R_32f*)pFFTSpec, (Byte*)pBuffer);
            }
        }

        public static IppStatus ippsFFTFwd_RToPerm_64f(Double[] pSrc, Double[] pDst, IntPtr pFFTSpec, IntPtr pBuffer)
        {
            fixed (Double* _pSrc = pSrc)
            fixed (Double* _pDst = pDst)
            {
                return ippsFFTFwd_RToPerm_64f(_pSrc, _pDst, (IppsFFTSpec_R_64f*)pFFTSpec, (Byte*)pBuffer);
            }
        }

        public static IppStatus ippsFFTInv_CToC_32fc(Ipp32fc[] pSrc, Ipp32fc[] pDst, IntPtr pFFTSpec, IntPtr pBuffer)
        {
            fixed (Ipp32fc* _pSrc = pSrc)
            fixed (Ipp32fc* _pDst = pDst)
            {
                return ippsFFTInv_CToC_32fc(_pSrc, _pDst, (IppsFFTSpec_C_32fc*)pFFTSpec, (byte*)pBuffer);
            }
        }

        public static IppStatus ippsFFTInv_CToC_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, IntPtr pFFTSpec, IntPtr pBuffer)
        {
            fixed (Ipp64fc* _pSrc = pSrc)
            fixed (Ipp64fc* _pDst = pDst)
            {
                return ippsFFTInv_CToC_64fc(_pSrc, _pDst, (IppsFFTSpec_C_64fc*)pFFTSpec, (byte*)pBuffer);
            }
        }
        #endregion

        #region FIR

        /// <summary>
        ///  pSrcDst - Pointer to the source and destination vector. 
        ///  numIters - Number of iterations, equal to the vector length. 
        /// pState - Pointer to the FIR state.</summary>
        ///<returns>
        ///<para> ippStsNoErr Indicates no error.</para>
        ///<para> ippStsNullPtrErr Indicates an error condition if a passed pointer is NULL.</para>
        ///<para> ippStsSizeErr Indicates an error condition if numIters is less than or equal to zero.</para></returns>
        public static IppStatus ippsFIR_64fc_I(Ipp64fc[] pSrcDst, int numIters, IntPtr pState)
        {
            fixed (Ipp64fc* _pSrcDst = pSrcDst)
            {
                // Works in place. The state carries the delay line between calls, so use one state
                // per signal stream and feed its blocks in order.
                return ippsFIR_64fc_I(_pSrcDst, numIters, (IppsFIRState_64fc*)pState);
            }
        }


        /// <summary>
        /// FIRSR Filtering
        ///<para> pSrc - Pointer to the source vector.</para>
        ///<para> pDst - Pointer to the destination vector.</para>
        ///<para> numIters - Number of samples to filter.</para>
        ///<para> pState - Pointer to the FIR specification structure.</para> 
        /// <para> pDlySrc - Pointer to the input delay line values.</para> 
        /// <para> pDlyDst - Pointer to the output delay line values.</para> 
        /// <para> pWorkBuffer - Pointer to the work buffer. Its size (in bytes) is determined by the function ippsFIRSRGetSize.</para>
        /// </summary>
        ///<returns>
        ///<para> ippStsNoErr Indicates no error.</para>
        ///<para> ippStsNullPtrErr Indicates an error condition if a passed pointer is NULL.</para>
        ///<para> ippStsSizeErr Indicates an error condition if the numIters value is less than or equal to zero.</para></returns>
        public static IppStatus ippsFIRSR_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, int numIters, IntPtr pState, Ipp64fc[] pDlySrc, Ipp64fc[] pDlyDst, IntPtr pWorkBuffer)
        {
            fixed (Ipp64fc* _pSrc = pSrc)
            fixed (Ipp64fc* _pDst = pDst)
            fixed (Ipp64fc* _pDlySrc = pDlySrc)
            fixed (Ipp64fc* _pDlyDst = pDlyDst)
            {
                // pDlyDst receives the delay line left after this block; pass it as pDlySrc of the
                // next call to continue the stream. A null delay array pins to a null pointer.
                return ippsFIRSR_64fc(_pSrc, _pDst, numIters, (IppsFIRSpec_64fc*)pState, _pDlySrc, _pDlyDst, (byte*)pWorkBuffer);
            }
        }

        /// <summary> FIRInitAlloc
        /// 
        /// <para> pState - Pointer to the allocated and initialized FIR state structure.</para> 
        /// <para> pTaps - FIR taps array.</para> 
        /// <para> tapsLen - Number of taps. </para>
        /// <para> pDlyLine - Delay line values. If NULL, a zero delay line is assigned.</para> 
        /// </summary>
        /// <returns>ippStsNoErr Indicates no error. 
        /// <para> ippStsNullPtrErr Indicates an error condition if pState or pTaps are NULL.</para> 
        /// <para> ippStsSizeErr Indicates an error condition if tapsLen is less than or equal to 0.</para>
        /// </returns>
        public static IppStatus ippsFIRInitAlloc_64fc(out IntPtr pState, Ipp64fc[] pTaps, int tapsLen, Ipp64fc[] pDlyLine)
        {
            // A null pDlyLine pins to a null pointer, which the summary says gives a zero delay
            // line.
            fixed (Ipp64fc* _pTaps = pTaps)
            fixed (Ipp64fc* _pDlyLine = pDlyLine)
            {
                IppsFIRState_64fc* pStateLocal;
                // An out parameter is a movable variable and cannot have its address taken without
                // its own fixed block, so the native call writes into a local that is copied out
                // afterwards. pState receives that value whatever the status, so test the status
                // before using or freeing it.
                IppStatus ret = ippsFIRInitAlloc_64fc(&pStateLocal, _pTaps, tapsLen, _pDlyLine);
                pState = new IntPtr(pStateLocal);
                return ret;
            }
        }

        /// <summary>FIRSRInitAlloc
        /// <para> pState - Pointer to the allocated and initialized FIR specification structure.</para>
        /// <para> workBuffer - Pointer to the allocated work buffer.</para>
        /// </summary>
        ///<param name="pState">Allocated FIR specification structure.</param>
        ///<param name="workBuffer">Allocated work buffer.</param>
        ///<param name="pTaps">Pointer to the array used to fill the taps array.</param>
        ///<param name="tapsLen">Number of taps.</param>
        /// <returns>ippStsNoErr Indicates no error.
        ///<para> ippStsNullPtrErr Indicates an error condition if pTaps is NULL.</para> 
        ///<para> ippStsSizeErr Indicates an error condition if an array length is less than or equal to 0. </para></returns>
        public static IppStatus ippsFIRSRInitAlloc_64fc(out IntPtr pState, out IntPtr workBuffer, Ipp64fc[] pTaps, int tapsLen)
        {
            // Both outputs start as IntPtr.Zero so that a failed size query leaves the caller
            // nothing to free.
            pState = IntPtr.Zero;
            workBuffer = IntPtr.Zero;
            int pirSpecSize = 0, bufferSize = 0;
            IppStatus status = ippsFIRSRGetSize(tapsLen, IppDataType.ipp64fc, out pirSpecSize, out bufferSize);
            if (status == IppStatus.ippStsNoErr)
            {
                // Ownership passes to the caller: workBuffer and pState each come from
                // ippsMalloc_8u and each must be released once with ippsFree. Both are set
                // whenever the size query succeeds, even if the init call below fails, so free any
                // non-zero pointer whatever status is returned.
                byte* pWorkBuffer = ippsMalloc_8u(bufferSize);
                workBuffer = new IntPtr(pWorkBuffer);
                fixed (Ipp64fc* _pTaps = pTaps)
                {
                    // The spec lives in library-allocated memory of the size the query reported,
                    // outside the managed heap, so the GC never moves it between filtering calls.
                    IppsFIRSpec_64fc* pStateLocal = (IppsFIRSpec_64fc*)ippsMalloc_8u(pirSpecSize);
                    status = ippsFIRSRInit_64fc(_pTaps, tapsLen, IppAlgType.ippAlgDirect, pStateLocal);
                    pState = new IntPtr(pStateLocal);
                }
            }
            return status;
        }
        #endregion

        #region IIR
        public static IppStatus ippsIIR_64f(double[] pSrc, double[] pDst, int len, IntPtr pState)
        {
            fixed (double* _pSrc = pSrc)
            fixed (double* _pDst = pDst)
            {
                // The state holds the coefficients and delay line, so consecutive calls continue
                // one filter. Sharing a state between streams mixes their history.
                return ippsIIR_64f(_pSrc, _pDst, len, (IppsIIRState_64f*)pState);
            }
        }


        /// <summary>
        /// IIR 滤波处理
        /// </summary>
        /// <param name="pSrcDst"> (in place operation) 源/目标向量</param>
        /// <param name="len">源/目标向量的长度</param>
        /// <param name="pState"> 调用类态对象指针指定 IIRState_64f 结构，该结构包含滤波器系数，延迟线等</param>
        /// <returns>
        ///ippStsNoErr 没有错误
        ///ippStsNullPtrErr pSrcDst或者pState为空
        ///ippStsSizeErr 如果len 的值小于等于0
        ///ippStsContextMatchErr 对象结构参数不合法</returns>
        public static IppStatus ippsIIR_64f_I(double[] pSrcDst, int len, IntPtr pState)
        {
            fixed (double* _pSrcDst = pSrcDst)
            {
                // Works in place: pSrcDst is overwritten with the filtered signal.
                return ippsIIR_64f_I(_pSrcDst, len, (IppsIIRState_64f*)pState);
            }
        }

        public static IppStatus ippsIIRInitAlloc_64f(out IntPtr ppState, out IntPtr workBuffer, double[] pTaps, int order, double[] pDlyLine)
        {
            int stateSize = 0;
            ppState = IntPtr.Zero;
            workBuffer = IntPtr.Zero;
            // stateSize depends only on order, and the buffer must exist before init because init
            // writes the state into it.
            IppStatus ret = ippsIIRGetStateSize_64f(order, out stateSize);
            if (ret == IppStatus.ippStsNoErr)
            {
                IntPtr pState;
                byte* pWorkBuffer = ippsMalloc_8u(stateSize);
                fixed (double* _pTaps = pTaps)
                fixed (double* _pDlyLine = pDlyLine)
                {
                    // Native init builds the state inside pWorkBuffer and returns its address
                    // through pState, so the state stays usable only while that buffer is
                    // allocated. Release it through workBuffer, the pointer ippsMalloc_8u
                    // returned.
                    ret = ippsIIRInit_64f(out pState, _pTaps, order, _pDlyLine, pWorkBuffer);
                    // Both outputs are assigned even when init fails, so free workBuffer whenever
                    // it is non-zero.
                    ppState = (IntPtr)pState;
                    workBuffer = new IntPtr(pWorkBuffer);
                }
            }
            return ret;
        }
        #endregion

        #region Imag

        public static IppStatus ippsImag_64fc(Ipp64fc[] pSrc, double[] pDstIm, int len)
        {
            fixed (Ipp64fc* _pSrc = pSrc)
            fixed (double* _pDstIm = pDstIm)
            {
                return ippsImag_64fc(_pSrc, _pDstIm, len);
            }
        }

        ///<summary>
        /// Magnitude
        ///<para> pSrc - Pointer to the source vector.</para>
        ///<para> pDst - Pointer to the destination vector.</para>
        ///<para> len - Vectors' length.</para></summary>
        ///<returns> Return Values
        ///<para> ippStsNoErr Indicates no error.</para>
        ///<para> ippStsNullPtrErr Indicates an error condition if at least one of the pointers is NULL.</para>
        ///<para> ippStsSizeErr Indicates an error condition if the vectors' length is less than or equal to zero.</para>
        ///</returns>
        public static IppStatus ippsMagnitude_64fc(IntPtr pSrc, double[] pDst, int len)
        {
            // pSrc is used as given, without pinning. It must stay pinned or in native memory for
            // len complex elements until the call returns.
            Ipp64fc* _pSrc = (Ipp64fc*)pSrc.ToPointer();
            fixed (double* _pDst = pDst)
            {
                return ippsMagnitude_64fc(_pSrc, _pDst, len);
            }
        }
        #endregion

        #region Max
        ///<summary><para> pSrc - Pointer to the source vector.</para>
        ///<para> len - Vector's length.</para>
        ///<para> pMax - Pointer to the maximum value of the vector.</para></summary>
        ///<returns> Return Values
        ///<para> ippStsNoErr Indicates no error.</para>
        ///<para> ippStsNullPtrErr Indicates an error condition if at least one of the specified pointers is NULL.</para>
        ///<para> ippStsSizeErr Indicates an error condition if the vector's length is less than or equal to zero.</para>
        ///</returns>
        public static IppStatus ippsMax_64f(double[] pSrc, int len, out double pMax)
        {
            fixed (double* _pSrc = pSrc)
            {
                double tmpPMax;
                // The native call writes into a stack local that is then copied to the out
                // parameter. If the status is not ippStsNoErr, the copied value is unspecified.
                var ret = ippsMax_64f(_pSrc, len, &tmpPMax);
                pMax = tmpPMax;
                return ret;
            }
        }

        public static unsafe IppStatus ippsMaxIndx_64f(double[] pSrc, int len, out double pMax, out int pIndx)
        {
            fixed (double* _pSrc = pSrc)
            {
                double tmpPMax;
                int tmpPIndx;
                // Both results go through locals for the same reason. pIndx is the position of the
                // maximum within the first len elements.
                var ret = ippsMaxIndx_64f(_pSrc, len, &tmpPMax, &tmpPIndx);
                pMax = tmpPMax;
                pIndx = tmpPIndx;
                return ret;
            }
        }

        public static unsafe IppStatus ippsMaxIndx_32f(IntPtr pSrc, int len, out Single pMax, out int pIndx)
        {
            Single tmpPMax;
            int tmpPIndx;
            // The source pointer is not pinned here. The caller keeps it valid for len floats.
            var ret = ippsMaxIndx_32f((Single*)pSrc.ToPointer(), len, &tmpPMax, &tmpPIndx);
            pMax = tmpPMax;
            pIndx = tmpPIndx;
            return ret;
        }


        #endregion

        ///<summary> Multiply
        /// ippsMul_64f(const double* pSrc1, const double* pSrc2, double* pDst, int len);
        /// pSrc1, pSrc2 - Pointers to the source vectors. 
        /// pDst - Pointer to the destination vector. 
        /// len - Vectors' length.
        /// </summary>
        /// <returns>
        /// ippStsNoErr Indicates no error.
        /// ippStsNullPtrErr Indicates an error condition if at least one of the pointers is NULL.
        /// ippStsSizeErr Indicates an error condition if the vectors' length is less than or equal to zero.
        /// </returns>
        public static IppStatus ippsMul_64f(double[] pSrc1, double[] pSrc2, double[] pDst, int len)
        {
            fixed (double* _pSrc1 = pSrc1)
            fixed (double* _pSrc2 = pSrc2)
            fixed (double* _pDst = pDst)
            {
                return ippsMul_64f(_pSrc1, _pSrc2, _pDst, len);
            }
        }

        /// <summary>
        ///<para> Multiply. ippsMul_64fc (const Ipp64fc* pSrc1, const Ipp64fc* pSrc2, Ipp64fc* pDst, int len)</para>
        ///<para> pSrc1, pSrc2 - Pointers to the source vectors.</para>
        ///<para> pDst - Pointer to the destination vector.</para>
        ///<para> len - Vectors' length.</para></summary>
        ///<returns> Return Values
        ///<para> ippStsNoErr Indicates no error.</para>
        ///<para> ippStsNullPtrErr Indicates an error condition if at least one of the pointers is NULL.</para>
        ///<para> ippStsSizeErr Indicates an error condition if the vectors' length is less than or equal to zero.</para>
        ///</returns>
        public static IppStatus ippsMul_64fc(Ipp64fc[] pSrc1, Ipp64fc[] pSrc2, Ipp64fc[] pDst, int len)
        {
            fixed (Ipp64fc* _pSrc1 = pSrc1)
            fixed (Ipp64fc* _pSrc2 = pSrc2)
            fixed (Ipp64fc* _pDst = pDst)
            {
                return ippsMul_64fc(_pSrc1, _pSrc2, _pDst, len);
            }
        }

        ///<summary>
        ///Multiply two complex arrays element by element and store the product into
        ///the second source vector.
        ///<para> pSrc -Pointer to the source vector .</para>
        ///<para> pSrcDst - Pointer to the second source and output vector.</para>
        ///<para> len - Vectors' length.</para></summary>
        ///<returns> Return Values
        /// ippStsNoErr Indicates no error.
        /// ippStsNullPtrErr Indicates an error condition if at least one of the pointers is NULL.
        /// ippStsSizeErr Indicates an error condition if the vectors' length is less than or equal to zero.
        ///</returns>
        public static IppStatus ippsMul_64fc_I(Ipp64fc[] pSrc, Ipp64fc[] pSrcDst, int len)
        {
            fixed (Ipp64fc* _pSrc = pSrc)
            fixed (Ipp64fc* _pSrcDst = pSrcDst)
            {
                // pSrcDst is overwritten with the products, and pSrc is left unchanged.
                return ippsMul_64fc_I(_pSrc, _pSrcDst, len);
            }
        }

        #region Multiply to constant
        ///<summary> Multiply By Constant
        ///<para>ippsMulC_64f (const double* pSrc, double val, double* pDst, int len)</para></summary>
        /// <param name="pSrc">Pointer to the source vector</param>
        /// <param name="val">Multiplier scalar</param>
        /// <param name="pDst">Pointer to the destination vector</param>
        /// <param name="len">Vectors' length</param>
        /// <returns>ippStsNoErr Indicates no error.
        ///<para> ippStsNullPtrErr Indicates an error condition if at least one of the pointers is NULL.</para>
        ///<para>  ippStsSizeErr Indicates an error condition if the vectors' length is less than or equal to zero. </para></returns>
        public static IppStatus ippsMulC_64f(double[] pSrc, double val, double[] pDst, int len)
        {
            fixed (double* _pSrc = pSrc)
            fixed (double* _pDst = pDst)
            {
                return ippsMulC_64f(_pSrc, val, _pDst, len);
            }
        }

        /// <summary>
        /// ippsMulC_64fc (const Ipp64fc* pSrc, Ipp64fc val, Ipp64fc* pDst, int len)
        ///Multiply By Constant
        ///Parameters
        /// pSrc
        /// Pointer to the source vector. 
        /// val
        /// Multiplier scalar. 
        /// pDst
        /// Pointer to the destination vector. 
        /// len
        /// Vectors' length.
        /// </summary>
        /// <returns>
        /// ippStsNoErr Indicates no error.
        /// ippStsNullPtrErr Indicates an error condition if at least one of the pointers is NULL.
        ///  ippStsSizeErr Indicates an error condition if the vectors' length is less than or equal to zero.
        /// </returns>
        public static IppStatus ippsMulC_64fc(Ipp64fc[] pSrc, Ipp64fc val, Ipp64fc[] pDst, int len)
        {
            fixed (Ipp64fc* _pSrc = pSrc)
            fixed (Ipp64fc* _pDst = pDst)
            {
                return ippsMulC_64fc(_pSrc, val, _pDst, len);
            }
        }

        /// <summary>
        /// Multiply For Pack Format 
        /// ippsMulPack_64f (const double* pSrc1, const double* pSrc2, double* pDst, int length );
        /// pSrc1, pSrc2 - Pointers to the source vectors. 
        /// pDst - Pointer to the destination vector. 
        /// length - Vectors' length.
        /// </summary>
        /// <returns>
        /// ippStsNoErr Indicates no error.
        /// ippStsNullPtrErr Indicates an error condition if at least one of the pointers is NULL.
        /// ippStsSizeErr Indicates an error condition if the vectors' length is less than or equal to zero.</returns>
        public static IppStatus ippsMulPack_64f(double[] pSrc1, double[] pSrc2, double[] pDst, int length)
        {
            fixed (double* _pSrc1 = pSrc1)
            fixed (double* _pSrc2 = pSrc2)
            fixed (double* _pDst = pDst)
            {
                // Both inputs must be in Pack format for the same length, as produced by
                // ippsFFTFwd_RToPack_64f.
                return ippsMulPack_64f(_pSrc1, _pSrc2, _pDst, length);
            }
        }
        #endregion

        #region Norm
        public static IppStatus ippsNorm_L2_64fc64f(Ipp64fc[] pSrc, int len, out double pNorm)
        {
            fixed (Ipp64fc* _pSrc = pSrc)
            {
                double tmpNorm;
                // The result is the square root of the sum of squared magnitudes; {3+4i} gives 5.
                var ret = ippsNorm_L2_64fc64f(_pSrc, len, &tmpNorm);
                pNorm = tmpNorm;
                return ret;
            }
        }
        #endregion

        #region Real
        public static IppStatus ippsReal_64fc(Ipp64fc[] pSrc, double[] pDstRe, int len)
        {
            fixed (Ipp64fc* _pSrc = pSrc)
            fixed (double* _pDstRe = pDstRe)
            {
                return ippsReal_64fc(_pSrc, _pDstRe, len);
            }
        }
        #endregion

        #region RealToCplx
        public static IppStatus ippsRealToCplx_64f(double[] pSrcRe, double[] pSrcIm, Ipp64fc[] pDst, int len)
        {
            fixed (double* _pSrcRe = pSrcRe)
            fixed (double* _pSrcIm = pSrcIm)
            fixed (Ipp64fc* _pDst = pDst)
            {
                // Pairs are interleaved element by element: re {1, 2} and im {3, 4} give {1+3i,
                // 2+4i}.
                return ippsRealToCplx_64f(_pSrcRe, _pSrcIm, _pDst, len);
            }
        }
        #endregion

        #region SampleDown
        public static IppStatus ippsSampleDown_64fc(Ipp64fc[] pSrc, int srcLen, Ipp64fc[] pDst, ref int dstLen, int factor, ref int phase)
        {
            fixed (Ipp64fc* _pSrc = pSrc)
            fixed (Ipp64fc* _pDst = pDst)
            {
                // The locals are seeded with the incoming values because the routine reads phase
                // as input and writes both dstLen and phase back. Pass the returned phase into the
                // next call to continue across blocks. With srcLen 10, factor 3 and phase 0 it
                // keeps indices 0, 3, 6 and 9, so dstLen is 4.
                int tmpDstLen = dstLen;
                int tmpPhase = phase;
                var ret = ippsSampleDown_64fc(_pSrc, srcLen, _pDst, &tmpDstLen, factor, &tmpPhase);
                dstLen = tmpDstLen;
                phase = tmpPhase;
                return ret;
            }
        }
        #endregion

        #region Subtraction
        /// <summary>
        /// The library subtracts the first source from the second, so pDst = pSrc2 - pSrc1; pSrc1
        /// {1} and pSrc2 {5} give {4}.
        /// </summary>
        public static IppStatus ippsSub_64f(double[] pSrc1, double[] pSrc2, double[] pDst, int len)
        {
            fixed (double* _pSrc1 = pSrc1)
            fixed (double* _pSrc2 = pSrc2)
            fixed (double* _pDst = pDst)
            {
                return ippsSub_64f(_pSrc1, _pSrc2, _pDst, len);
            }
        }

        /// <summary>
        ///Subtraction
        ///<para> pSrc1, pSrc2 - Pointers to the source vectors.</para>
        ///<para> pDst - Pointer to the destination vector.</para>
        ///<para> len - Vectors' length.</para></summary>
        ///<returns> Return Values
        ///<para> ippStsNoErr Indicates no error.</para>
        ///<para> ippStsNullPtrErr Indicates an error condition if at least one of the pointers is NULL.</para>
        ///<para> ippStsSizeErr Indicates an error condition if the vectors' length is less than or equal to zero.</para>
        ///</returns>
        public static IppStatus ippsSub_64fc(Ipp64fc[] pSrc1, Ipp64fc[] pSrc2, Ipp64fc[] pDst, int len)
        {
            // Same operand order as the real version: each element is pSrc2 minus pSrc1.
            fixed (Ipp64fc* _pSrc1 = pSrc1)
            fixed (Ipp64fc* _pSrc2 = pSrc2)
            fixed (Ipp64fc* _pDst = pDst)
            {
                return ippsSub_64fc(_pSrc1, _pSrc2, _pDst, len);
            }
        }

        /// <summary>
        /// val is subtracted from every element; val 2 applied to {5, 1} gives {3, -1}.
        /// </summary>
        public static IppStatus ippsSubC_64f_I(double val, double[] pSrcDst, int len)
        {
            fixed (double* _pSrcDst = pSrcDst)
            {
                return ippsSubC_64f_I(val, _pSrcDst, len);
            }
        }
        #endregion

        #region Sum

        ///<summary> <para>ippsSum_64f (const double* pSrc, int len, double* pSum)</para>
        ///<para> pSrc - Pointer to the source vector.</para>
        ///<para> len - Vector's length.</para>
        ///<para> pSum - Pointer to the calculated sum.</para></summary>
        public static IppStatus ippsSum_64f(double[] pSrc, int len, out double pSum)
        {
            fixed (double* _pSrc = pSrc)
            {
                double tmpPSum;
                var ret = ippsSum_64f(_pSrc, len, &tmpPSum);
                pSum = tmpPSum;
                return ret;
            }
        }
        #endregion

        #region Threshold
        public static IppStatus ippsThreshold_GTVal_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, int len, double level, Ipp64fc value)
        {
            fixed (Ipp64fc* _pSrc = pSrc)
            fixed (Ipp64fc* _pDst = pDst)
            {
                return ippsThreshold_GTVal_64fc(_pSrc, _pDst, len, level, value);
            }
        }

        public static IppStatus ippsThreshold_LTVal_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, int len, double level, Ipp64fc value)
        {
            fixed (Ipp64fc* _pSrc = pSrc)
            fixed (Ipp64fc* _pDst = pDst)
            {
                return ippsThreshold_LTVal_64fc(_pSrc, _pDst, len, level, value);
            }
        }


        #endregion

        #region Free Ptr

        public static unsafe void ippsFree(IntPtr ptr)
        {
            // ptr must come from the library allocator and may be freed only once. The IntPtr
            // still holds the address afterwards, so the caller should clear it.
            ippsFree(ptr.ToPointer());
        }

        #endregion

        #region 32f

        #region Addition

        /// <summary>
        /// No status reaches the caller, so a null pointer or a non-positive len goes unreported;
        /// validate before calling. Pointers are not pinned here.
        /// </summary>
        public static unsafe void ippsAdd_32f_I(IntPtr pSrc, IntPtr pDst, int len)
        {
            ippsAdd_32f_I((Single*)pSrc.ToPointer(), (Single*)pDst.ToPointer(), len);
        }

        #endregion

        #region Subtraction
        /// <summary>
        /// pSrcDst[n] becomes pSrcDst[n] - pSrc[n]. Neither pointer is pinned here; the caller
        /// keeps both valid for len floats.
        /// </summary>
        public static unsafe void ippsSub_32f_I(IntPtr pSrc, IntPtr pDst, int len)
        {
            ippsSub_32f_I((Single*)pSrc.ToPointer(), (Single*)pDst.ToPointer(), len);
        }
        #endregion

        #region Divide
        public static unsafe void ippsDivC_32f(IntPtr pSrc, Single val, IntPtr pDst, int len)
        {
            ippsDivC_32f((Single*)pSrc.ToPointer(), val, (Single*)pDst.ToPointer(), len);
        }
        #endregion

        #region Add
        public static unsafe void ippsAdd_32f(IntPtr pSrc1, IntPtr pSrc2, IntPtr pDst, int len)
        {
            ippsAdd_32f((Single*)pSrc1.ToPointer(), (Single*)pSrc2.ToPointer(), (Single*)pDst.ToPointer(), len);
        }
        #endregion

        #region Divide by const
        public static unsafe void ippsDivC_32f_I(float val, IntPtr pSrcDst, int len)
        {
            ippsDivC_32f_I(val, (Single*)pSrcDst.ToPointer(), len);
        }
        #endregion

        #region Multiply
        public static unsafe void ippsMul_32f(IntPtr pSrc1, IntPtr pSrc2, IntPtr pDst, int len)
        {
            ippsMul_32f((Single*)pSrc1.ToPointer(), (Single*)pSrc2.ToPointer(), (Single*)pDst.ToPointer(), len);
        }
        #endregion

        #region Square
        public static unsafe void ippsSqr_32f_I(IntPtr pSrcDst, int len)
        {
            ippsSqr_32f_I((Single*)pSrcDst.ToPointer(), len);
        }
        #endregion

        #region Add by const 
        public static unsafe void ippsAddC_32f_I(float val, IntPtr pSrcDst, int len)
        {
            ippsAddC_32f_I(val, (Single*)pSrcDst.ToPointer(), len);
        }
        #endregion

        #region Multiply
        public static unsafe void ippsMul_32f_I(IntPtr pSrc, IntPtr pSrcDst, int len)
        {
            ippsMul_32f_I((Single*)pSrc.ToPointer(), (Single*)pSrcDst.ToPointer(), len);
        }
        #endregion

        #region Subtract constant
        /// <summary>
        /// val is subtracted from each element in place.
        /// </summary>
        public static unsafe void ippsSubC_32f_I(float val, IntPtr pSrcDst, int len)
        {
            ippsSubC_32f_I(val, (Single*)pSrcDst.ToPointer(), len);
        }
        #endregion

        #region Sqrt
        public static unsafe void ippsSqrt_32f(IntPtr pSrc, IntPtr pDst, int len)
        {
            ippsSqrt_32f((Single*)pSrc.ToPointer(), (Single*)pDst.ToPointer(), len);
        }
        #endregion

        #region Divide
        /// <summary>
        /// pSrcDst[n] becomes pSrcDst[n] / pSrc[n], with the divisor taken from the first argument.
        /// </summary>
        public static unsafe void ippsDiv_32f_I(IntPtr pSrc, IntPtr pSrcDst, int len)
        {
            ippsDiv_32f_I((Single*)pSrc.ToPointer(), (Single*)pSrcDst.ToPointer(), len);
        }
        #endregion

        #region Multiply by constant
        public static unsafe void ippsMulC_32f_I(float val, IntPtr pSrcDst, int len)
        {
            ippsMulC_32f_I(val, (Single*)pSrcDst.ToPointer(), len);
        }
        #endregion

        #region Copy
        ///Copy
        ///Copies elements of the source vector to the destination vector.
        /// IppStatus ippsCopy_32f(const Ipp32f* pSrc, Ipp32f* pDst, int len);
        public static unsafe void ippsCopy_32f(IntPtr pSrc, IntPtr pDst, int len)
        {
            ippsCopy_32f((Single*)pSrc.ToPointer(), (Single*)pDst.ToPointer(), len);
        }

        #endregion

        #endregion
    }
}
