using System;
using System.Runtime.InteropServices;
using ipp;
using Ipp8u = System.Byte;
using Ipp16s = System.Int16;
using Ipp16u = System.UInt16;
using Ipp32f = System.Single;
using Ipp32s = System.Int32;

namespace Alsaren.MathLib.ipp
{
    public class IntelImageProcessImpl : IVip
    {
        #region ipps

        #region abs

        /// <summary>   
        /// 计算64f实数向量各元素绝对值
        /// </summary>
        /// <param name="pSrc">浮点型64位精度指向源向量的指针</param>
        /// <param name="pDst">浮点型64位精度指向目标向量的指针</param>
        /// <param name="len">数组元素个数</param>
        /// <returns></returns>
        public IppStatus Abs_64f(double[] pSrc, double[] pDst, int len)
        {
            return ipps.ippsAbs_64f(pSrc, pDst, len);
        }

        #endregion

        #region add

        /// <summary>
        /// 实数矢量按元素相加
        /// </summary>
        /// <param name="pSrc1">浮点型64位精度指向第一个源向量的指针</param>
        /// <param name="pSrc2">浮点型64位精度指向第二个源向量的指针</param>
        /// <param name="pDst">浮点型64位精度指向目标向量的指针</param>
        /// <param name="len">数组元素个数（矢量长度）</param>
        /// <returns></returns>
        public IppStatus Add_64f(double[] pSrc1, double[] pSrc2, double[] pDst, int len)
        {
            return ipps.ippsAdd_64f(pSrc1, pSrc2, pDst, len);
        }

        /// <summary>
        /// 两个矢量按元素相加
        /// </summary>
        /// <param name="pSrc1">浮点型64位精度复数指向第一个源向量的指针;</param>
        /// <param name="pSrc2">浮点型64位精度复数指向第二个源向量的指针</param>
        /// <param name="pDst">浮点型64位精度复数指向目标向量的指针;</param>
        /// <returns></returns>
        public IppStatus Add_64fc(Ipp64fc[] pSrc1, Ipp64fc[] pSrc2, Ipp64fc[] pDst, int len)
        {
            return ipps.ippsAdd_64fc(pSrc1, pSrc2, pDst, len);
        }

        #endregion

        #region conj

        /// <summary>
        /// 64f复数矢量的复共轭
        /// </summary>
        /// <param name="pSrc">浮点型64位精度复共轭指向源向量的指针;</param>
        /// <param name="pDst">浮点型64位精度复共轭指向目标向量的指针;</param>
        /// <returns></returns>
        public IppStatus Conj_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, int len)
        {
            return ipps.ippsConj_64fc(pSrc, pDst,len);
        }

        /// <summary>
        ///复数矢量的分离并共轭
        /// </summary>
        /// <param name="pSrc">浮点型64位精度复共轭指向源向量的指针;</param>
        /// <param name="pDst">浮点型64位精度复共轭指向目标向量的指针;</param>
        /// <returns></returns>
        public IppStatus ConjPack_64fc(double[] pSrc, IntPtr pDst, int len)
        {
            return ipps.ippsConjPack_64fc(pSrc, pDst, len);
        }

        /// <summary>
        /// 复数矢量的复共轭和排列
        /// </summary>
        /// <param name="pSrcDst">指向源矢量的指针</param>
        /// <param name="lenDst">阵列长度</param>
        /// <returns></returns>
        public IppStatus ConjPerm_32fc_I(Ipp32fc[] pSrcDst, int lenDst)
        {
            return ipps.ippsConjPerm_32fc_I( pSrcDst, lenDst);
        }

        /// <summary>
        /// 64f复数矢量的复共轭和排列
        /// </summary>
        /// <param name="pSrcDst">指向源矢量的指针</param>
        /// <param name="lenDst">阵列长度</param>
        /// <returns></returns>
        public IppStatus ConjPerm_64fc_I(Ipp64fc[] pSrcDst, int lenDst)
        {
            return ipps.ippsConjPerm_64fc_I(pSrcDst, lenDst);
        }

        #endregion

        #region conv

        /// <summary>
        /// 计算两个实数矢量的卷积
        /// </summary>
        /// <param name="pSrc1">浮点型64位精度实数指向第一个源向量的指针</param>
        /// <param name="lenSrc1">源向量数组长度</param>
        /// <param name="pSrc2">浮点型64位精度实数指向第二个源向量的指针</param>
        /// <param name="lenSrc2">源向量数组长度</param>
        /// <param name="pDst">浮点型64位精度实数指向目标向量的指针;</param>
        /// <returns></returns>
        public IppStatus Conv_64f(double[] pSrc1, int lenSrc1, double[] pSrc2, int lenSrc2, double[] pDst)
        {
            return ipps.ippsConv_64f(pSrc1, lenSrc1, pSrc2, lenSrc2, pDst);
        }

        #endregion

        #region div

        /// <summary>
        ///实数向量除以常数
        /// </summary>
        /// <param name="pSrc">浮点64位精度指向源向量的指针</param>
        /// <param name="val">被除数</param>
        /// <param name="pDst">浮点64位精度指向目标向量的指针</param>
        /// <param name="len">数组长度</param>
        /// <returns></returns>
        public IppStatus DivC_64f(double[] pSrc, double val, double[] pDst, int len)
        {
            return ipps.ippsDivC_64f(pSrc, val, pDst, len);
        }

        /// <summary>
        /// 实数矢量除以常数
        /// </summary>
        /// <param name="val">被除数</param>
        /// <param name="pSrcDst">浮点64位精度指向源和目标向量的指针</param>
        /// <param name="len">数组长度</param>
        /// <returns></returns>
        public IppStatus DivC_64f_I(double val, double[] pSrcDst, int len)
        {
            return ipps.ippsDivC_64f_I(val, pSrcDst, len);
        }

        /// <summary>
        /// 实数矢量除以常数
        /// </summary>
        /// <param name="pSrc">浮点型64位精度复数指向源向量的指针</param>
        /// <param name="val">除数</param>
        /// <param name="pDst">浮点型64位精度指向目标向量的指针</param>
        /// <param name="len">被除数</param>
        /// <returns></returns>
        public IppStatus DivC_64fc(Ipp64fc[] pSrc, Ipp64fc val, Ipp64fc[] pDst, int len)
        {
            return ipps.ippsDivC_64fc(pSrc, val, pDst, len);
        }

        #endregion

        #region exp

        /// <summary>
        /// 求以e为底的的64f向量指数值
        /// </summary>
        /// <param name="pSrc">浮点64位精度指向源向量的指针</param>
        /// <param name="pDst">浮点64位精度指向指目标向量的指针</param>
        /// <param name="len">数组长度</param>
        /// <returns></returns>
        public IppStatus Exp_64f(double[] pSrc, double[] pDst, int len)
        {
            return ipps.ippsExp_64f(pSrc, pDst, len);
        }

        #endregion

        #region fft

        /// <summary>
        /// 释放分配给FFT规范结构的内存
        /// </summary>
        /// <para name='pFFTSpec'>指向指向FFT规格结构的指针;</para>
        /// <returns></returns>
        public IppStatus FFTFree_C_32fc(FFTState pFFTSpec)
        {
            return FFTStateFree(pFFTSpec);
        }

        /// <summary>
        /// 释放分配给FFT规范结构的内存
        /// </summary>
        /// <para name='pFFTSpec'>指向指向FFT规格结构的指针;</para>
        /// <returns></returns>
        public IppStatus FFTFree_C_64fc(FFTState pFFTSpec) {
            return FFTStateFree(pFFTSpec);
        }

        /// <summary>
        /// 释放分配给FFT规范结构的内存
        /// </summary>
        /// <para name='pFFTSpec'>指向指向FFT规格结构的指针;</para>
        /// <returns></returns>
        public IppStatus FFTFree_R_32f(FFTState pFFTSpec)
        {
            return FFTStateFree(pFFTSpec);
        }

        /// <summary>
        /// 释放分配给FFT规范结构的内存
        /// </summary>
        /// <para name='pFFTSpec'>指向指向FFT规格结构的指针;</para>
        /// <returns></returns>
        public IppStatus FFTFree_R_64f(FFTState pFFTSpec)
        {
            return FFTStateFree(pFFTSpec);
        }

        private IppStatus FFTStateFree(FFTState pFFTSpec)
        {
            // Each buffer is freed only if it was allocated. The fields are not cleared
            // afterwards, so a given FFTState must be freed exactly once.
            if (pFFTSpec.Spec != IntPtr.Zero)
            {
                ipps.ippsFree(pFFTSpec.Spec);
            }

            if (pFFTSpec.SpecBuffer != IntPtr.Zero)
            {
                ipps.ippsFree(pFFTSpec.SpecBuffer);
            }

            if (pFFTSpec.WorkBuffer != IntPtr.Zero)
            {
                ipps.ippsFree(pFFTSpec.WorkBuffer);
            }
            // Success is always reported, whatever ippsFree did.
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// 正向32fc FFT
        /// </summary>
        /// <param name="pSrc">指向输入复矢量的指针。</param>
        /// <param name="pDst">指向输出复矢量的指针;</param>
        /// <param name="pFFTSpec">指向初始结构的指针</param>
        /// <returns></returns>
        public IppStatus FFTFwd_CToC_32fc(Ipp32fc[] pSrc, Ipp32fc[] pDst, FFTState pFFTSpec)
        {
            // The transform uses the handle and the work buffer stored at init. Input and output
            // arrays must hold 2^order complex elements.
            return ipps.ippsFFTFwd_CToC_32fc(pSrc, pDst, pFFTSpec.Handle, pFFTSpec.WorkBuffer);
        }

        /// <summary>
        /// 正向64fc FFT
        /// </summary>
        /// <param name="pSrc">指向输入复矢量的指针。</param>
        /// <param name="pDst">指向输出复矢量的指针;</param>
        /// <param name="pFFTSpec">指向初始结构的指针</param>
        /// <returns></returns>
        public IppStatus FFTFwd_CToC_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, FFTState pFFTSpec)
        {
            return ipps.ippsFFTFwd_CToC_64fc(pSrc, pDst, pFFTSpec.Handle, pFFTSpec.WorkBuffer);
        }

        /// <summary>
        /// 64f向FFT矢量正向转换
        /// </summary>
        /// <param name="pSrc">指向输入矢量的指针</param>
        /// <param name="pDst">指向输出Pack矢量的指针</param>
        /// <param name="pFFTSpec">指向初始结构的指针</param>
        /// <returns></returns>
        public IppStatus FFTFwd_RToPack_64f(double[] pSrc, double[] pDst, FFTState pFFTSpec)
        {
            return ipps.ippsFFTFwd_RToPack_64f(pSrc, pDst, pFFTSpec.Handle, pFFTSpec.WorkBuffer);
        }

        /// <summary>
        /// 32f向FFT矢量正向转换
        /// </summary>
        /// <param name="pSrc">指向输入矢量的指针</param>
        /// <param name="pDst">指向输出Perm矢量的指针</param>
        /// <param name="pFFTSpec">指向初始结构的指针</param>
        /// <returns></returns>
        public IppStatus FFTFwd_RToPerm_32f(float[] pSrc, float[] pDst, FFTState pFFTSpec)
        {
            return ipps.ippsFFTFwd_RToPerm_32f(pSrc, pDst, pFFTSpec.Handle, pFFTSpec.WorkBuffer);
        }

        /// <summary>
        ///  32f向FFT矢量正向转换
        /// </summary>
        /// <param name="pSrc">指向输入矢量的指针</param>
        /// <param name="pDst">指向输出Perm矢量的指针</param>
        /// <param name="pFFTSpec">指向初始结构的指针</param>
        /// <returns></returns>
        public IppStatus FFTFwd_RToPerm_32f(float[] pSrc, Ipp32fc[] pDst, FFTState pFFTSpec)
        {
            return ipps.ippsFFTFwd_RToPerm_32f(pSrc, pDst, pFFTSpec.Handle, pFFTSpec.WorkBuffer);
        }


        /// <summary>
        /// 32f向FFT矢量正向转换（CCS格式）
        /// </summary>
        /// <param name="pSrc">指向输入矢量的指针</param>
        /// <param name="pDst">指向输出CCS矢量的指针</param>
        /// <param name="pFFTSpec">指向初始结构的指针</param>
        /// <returns></returns>
        public IppStatus FFTFwd_RToCCS_32f(float[] pSrc, float[] pDst, FFTState pFFTSpec)
        {
            return ipps.ippsFFTFwd_RToCCS_32f(pSrc, pDst, pFFTSpec.Handle, pFFTSpec.WorkBuffer);
        }

        /// <summary>
        /// 32f从FFT矢量反向转换（CCS格式）
        /// </summary>
        /// <param name="pSrc">指向输入CCS矢量的指针</param>
        /// <param name="pDst">指向输出矢量的指针</param>
        /// <param name="pFFTSpec">指向初始结构的指针</param>
        /// <returns></returns>
        public IppStatus FFTInv_CCSToR_32f(float[] pSrc, float[] pDst, FFTState pFFTSpec) {
            return ipps.ippsFFTInv_CSSToR_32f(pSrc, pDst, pFFTSpec.Handle, pFFTSpec.WorkBuffer);
        }

        /// <summary>
        /// 64f向FFT矢量正向转换
        /// </summary>
        /// <param name="pSrc">指向输入矢量的指针</param>
        /// <param name="pDst">指向输出Perm矢量的指针</param>
        /// <param name="pFFTSpec">指向初始结构的指针</param>
        /// <returns></returns>
        public IppStatus FFTFwd_RToPerm_64f(double[] pSrc, double[] pDst, FFTState pFFTSpec)
        {
            return ipps.ippsFFTFwd_RToPerm_64f(pSrc, pDst, pFFTSpec.Handle, pFFTSpec.WorkBuffer);
        }

        /// <summary>
        /// 初始化和分配结构中的32fc FFT讨论
        /// </summary>
        /// <param name="ppFFTSpec">指向函数返回的FFT规格结构地址的指针</param>
        /// <param name="order">FFT的顺序，即FFT大小的2的对数。例如，要以N = 2 ^ 4 = 16进行FFT运算，必须将顺序设置为4。</param>
        /// <param name="flag">在计算FFT时使用的选项 </param>
        /// <param name="hint">算法首选项</param>
        /// <returns></returns>
        public unsafe IppStatus FFTInitAlloc_C_32fc(out FFTState ppFFTSpec, int order, int flag, IppHintAlgorithm hint)
        {
            int specSize = 0;
            int specBufferSize = 0;
            int workBufferSize = 0;
            // order is log2 of the transform length, e.g. order 10 gives 1024 points. The three
            // sizes returned here are in bytes.
            IppStatus res = ipps.ippsFFTGetSize_C_32fc(order, flag, hint, out specSize, out specBufferSize, out workBufferSize);
            // ppFFTSpec stays null unless both the size query and init succeed. Callers must check
            // the status before using it.
            ppFFTSpec = null;
            if (res == IppStatus.ippStsNoErr)
            {
                byte* ipspec = ipps.ippsMalloc_8u(specSize);
                byte* workBuffer = ipps.ippsMalloc_8u(specBufferSize);
                byte* specBuffer = ipps.ippsMalloc_8u(workBufferSize);
                IntPtr handle;
                // Init builds the spec inside ipspec and is given the second allocated block as
                // its init scratch. The handle it returns is what the transform calls use.
                res = ipps.ippsFFTInit_C_32fc(out handle, order, flag, hint, ipspec, workBuffer);
                if (res == IppStatus.ippStsNoErr)
                {
                    // The state keeps all three native blocks so FFTStateFree can release them
                    // later.
                    ppFFTSpec = new FFTState(order, flag, hint, new IntPtr(ipspec), new IntPtr(workBuffer), new IntPtr(specBuffer), handle);
                }
            }
            return res;
        }

        /// <summary>
        /// 初始化和分配结构中的64fc FFT讨论
        /// </summary>
        /// <param name="ppFFTSpec">指向函数返回的FFT规格结构地址的指针</param>
        /// <param name="order">FFT的顺序，即FFT大小的2的对数。例如，要以N = 2 ^ 4 = 16进行FFT运算，必须将顺序设置为4。</param>
        /// <param name="flag">在计算FFT时使用的选项 </param>
        /// <param name="hint">算法首选项</param>
        /// <returns></returns>
        public unsafe IppStatus FFTInitAlloc_C_64fc(out FFTState ppFFTSpec, int order, int flag, IppHintAlgorithm hint) {
            int specSize = 0;
            int specBufferSize = 0;
            int workBufferSize = 0;
            IppStatus res = ipps.ippsFFTGetSize_C_64fc(order, flag, hint, out specSize, out specBufferSize, out workBufferSize);
            ppFFTSpec = null;
            if (res == IppStatus.ippStsNoErr)
            {
                byte* ipspec = ipps.ippsMalloc_8u(specSize);
                byte* workBuffer = ipps.ippsMalloc_8u(specBufferSize);
                byte* specBuffer = ipps.ippsMalloc_8u(workBufferSize);
                IntPtr handle;
                res = ipps.ippsFFTInit_C_64fc(out handle, order, flag, hint, ipspec, workBuffer);
                if (res == IppStatus.ippStsNoErr)
                {
                    ppFFTSpec = new FFTState(order, flag, hint, new IntPtr(ipspec), new IntPtr(workBuffer), new IntPtr(specBuffer), handle);
                }
            }
            return res;
        }

        /// <summary>
        /// 初始化和分配结构中的32f FFT讨论
        /// </summary>
        /// <param name="ppFFTSpec">指向函数返回的FFT规格结构地址的指针</param>
        /// <param name="order">FFT的顺序，即FFT大小的2的对数。例如，要以N = 2 ^ 4 = 16进行FFT运算，必须将顺序设置为4。</param>
        /// <param name="flag">在计算FFT时使用的选项 </param>
        /// <param name="hint">算法首选项</param>
        /// <returns></returns>
        public unsafe IppStatus FFTInitAlloc_R_32f(out FFTState ppFFTSpec, int order, int flag, IppHintAlgorithm hint)
        {
            int specSize = 0;
            int specBufferSize = 0;
            int workBufferSize = 0;
            IppStatus res = ipps.ippsFFTGetSize_R_32f(order, flag, hint, out specSize, out specBufferSize, out workBufferSize);
            ppFFTSpec = null;
            if (res == IppStatus.ippStsNoErr)
            {
                byte* ipspec = ipps.ippsMalloc_8u(specSize);
                byte* workBuffer = ipps.ippsMalloc_8u(specBufferSize);
                byte* specBuffer = ipps.ippsMalloc_8u(workBufferSize);
                IntPtr handle;
                res = ipps.ippsFFTInit_R_32f(out handle, order, flag, hint, ipspec, workBuffer);
                if (res == IppStatus.ippStsNoErr)
                {
                    ppFFTSpec = new FFTState(order, flag, hint, new IntPtr(ipspec), new IntPtr(workBuffer), new IntPtr(specBuffer), handle);
                }
            }
            return res;
        }

        /// <summary>
        /// 初始化和分配结构中的64f FFT讨论
        /// </summary>
        /// <param name="ppFFTSpec">指向函数返回的FFT规格结构地址的指针</param>
        /// <param name="order">FFT的顺序，即FFT大小的2的对数。例如，要以N = 2 ^ 4 = 16进行FFT运算，必须将顺序设置为4。</param>
        /// <param name="flag">在计算FFT时使用的选项 </param>
        /// <param name="hint">算法首选项</param>
        /// <returns></returns>
        public unsafe IppStatus FFTInitAlloc_R_64f(out FFTState ppFFTSpec, int order, int flag, IppHintAlgorithm hint)
        {
            int specSize = 0;
            int specBufferSize = 0;
            int workBufferSize = 0;
            IppStatus res = ipps.ippsFFTGetSize_R_64f(order, flag, hint, out specSize, out specBufferSize, out workBufferSize);
            ppFFTSpec = null;
            if (res == IppStatus.ippStsNoErr)
            {
                byte* ipspec = ipps.ippsMalloc_8u(specSize);
                byte* workBuffer = ipps.ippsMalloc_8u(specBufferSize);
                byte* specBuffer = ipps.ippsMalloc_8u(workBufferSize);
                IntPtr handle;
                res = ipps.ippsFFTInit_R_64f(out handle, order, flag, hint, ipspec, workBuffer);
                if (res == IppStatus.ippStsNoErr)
                {
                    ppFFTSpec = new FFTState(order, flag, hint, new IntPtr(ipspec), new IntPtr(workBuffer), new IntPtr(specBuffer), handle);
                }
            }
            return res;
        }

        /// <summary>
        /// 反向32fc FFT
        /// </summary>
        /// <param name="pSrc">指向输入复矢量的指针</param>
        /// <param name="pDst">指向输出复矢量的指针</param>
        /// <param name="pFFTSpec">指向初始结构的指针</param>
        /// <returns></returns>
        public IppStatus FFTInv_CToC_32fc(Ipp32fc[] pSrc, Ipp32fc[] pDst, FFTState pFFTSpec)
        {
            return ipps.ippsFFTInv_CToC_32fc(pSrc, pDst, pFFTSpec.Handle,pFFTSpec.WorkBuffer);
        }

        /// <summary>
        /// 反向64fc FFT
        /// </summary>
        /// <param name="pSrc">指向输入复矢量的指针</param>
        /// <param name="pDst">指向输出复矢量的指针</param>
        /// <param name="pFFTSpec">指向初始结构的指针</param>
        /// <returns></returns>
        public IppStatus FFTInv_CToC_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, FFTState pFFTSpec)
        {
            return ipps.ippsFFTInv_CToC_64fc(pSrc, pDst, pFFTSpec.Handle, pFFTSpec.WorkBuffer);
        }

        #endregion

        #region fir

        /// <summary>
        /// FIR过滤器
        /// </summary>
        /// <param name="pSrcDst">指向源和目标向量的指针</param>
        /// <param name="numIters">SrcDst的长度</param>
        /// <param name="pState">指向过滤器状态结构的指针</param>
        /// <returns></returns>
        public IppStatus FIR_64fc_I(Ipp64fc[] pSrcDst, int numIters, FIRState pState)
        {
            return ipps.ippsFIR_64fc_I(pSrcDst, numIters, pState.Handle);
        }

        /// <summary>
        /// 64fcComplex Tap Single-Rate FIR Filter初始化状态结构
        /// </summary>
        /// <param name="pState">返回一个指向过滤器状态结构的指针</param>
        /// <param name="pTaps">指向复数抽头系数阵列。                          </param>
        /// <param name="tapsLen">prefix“self”tapsLen参数，tapsLen的长度    </param>
        /// <param name="pDlyLine">指向复数延迟行值的指针。                  </param>
        /// <returns></returns>
        public IppStatus FIRSRInitAlloc_64fc(out FIRState pState, Ipp64fc[] pTaps, int tapsLen, Ipp64fc[] pDlyLine)
        {
            IntPtr pStat, pWork;
            // The state and work buffer are both allocated by the library. The FIRState is created
            // even when res reports failure, so callers must check res first.
            IppStatus res = ipps.ippsFIRSRInitAlloc_64fc(out pStat, out pWork, pTaps, tapsLen);
            // The taps and delay line arrays are kept in the state alongside the native pointers.
            pState = new FIRState(pTaps, tapsLen, pDlyLine, pWork, pStat);
            return res;
        }
        /// <summary>
        /// 64fc Complex Tap Filter.
        /// 此函数用复杂的抽头计算单个采样率FIR滤波器，并使用FIRSR64fc（）函数。 该函数支持就地计算。
        /// </summary>
        /// <param name="pSrc">指向输入矢量的指针。</param>
        /// <param name="pDst">指向输出矢量的指针。</param>
        /// <param name="numIters">向量长度。</param>
        /// <param name="pState">指向过滤器状态结构的指针。</param>
        /// <param name="pDlySrc">指向输入延迟矢量的指针。</param>
        /// <param name="pDlyDst">指向输出延迟矢量的指针。</param>
        /// <returns></returns>
        public IppStatus FIRSR_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, int numIters, FIRState pState, Ipp64fc[] pDlySrc, Ipp64fc[] pDlyDst)
        {
            return ipps.ippsFIRSR_64fc(pSrc, pDst, numIters, pState.Handle, pDlySrc, pDlyDst, pState.WorkBuffer);
        }

        /// <summary>
        /// 64fc Complex Tap FIR Filter Free Memory函数
        /// </summary>
        /// <param name="pState"> 指向过滤器的状态结构的指针</param>
        /// <returns></returns>
        public IppStatus FIRFree_64fc(FIRState pState)
        {
            return ipps.ippsFIRFree_64fc(pState.Handle);
        }

        /// <summary>
        /// 释放单速FIR滤波器分配的内存
        /// </summary>
        /// <param name="pState">指向过滤器的状态结构的指针</param>
        /// <returns></returns>
        public IppStatus FIRSRFree_64fc(FIRState pState)
        {
            // The work buffer and the state are separate allocations, and both are released here.
            ipps.ippsFree(pState.WorkBuffer);
            ipps.ippsFree(pState.Handle);
            return IppStatus.ippStsNoErr;
        }

        #region

        /// <summary>
        /// 64fcComplex Tap Single-Rate FIR Filter初始化状态结构
        /// </summary>
        /// <param name="pState">返回一个指向过滤器状态结构的指针</param>
        /// <param name="pTaps">指向复数抽头系数阵列。                          </param>
        /// <param name="tapsLen">prefix“self”tapsLen参数，tapsLen的长度    </param>
        /// <param name="pDlyLine">指向复数延迟行值的指针。                  </param>
        /// <returns></returns>
        public IppStatus FIRInitAlloc_64fc(out FIRState pState, Ipp64fc[] pTaps, int tapsLen, Ipp64fc[] pDlyLine)
        {
            IntPtr handle;
            IppStatus res = ipps.ippsFIRInitAlloc_64fc(out handle, pTaps, tapsLen, pDlyLine);
            // This path has no separate work buffer, so IntPtr.Zero is stored. FIRFree_64fc frees
            // only the handle.
            pState = new FIRState(pTaps, tapsLen, pDlyLine, IntPtr.Zero, handle);
            return res;
        }

        

        #endregion

        #endregion

        #region iir

        /// <summary>
        /// IIR过滤器的64f直列形式
        /// </summary>
        /// <param name="pSrcDst">指向源和目标向量的指针</param>
        /// <param name="len">向量长度</param>
        /// <param name="pState">指向过滤器状态结构的指针</param>
        /// <returns></returns>
        public IppStatus IIR_64f_I(double[] pSrcDst, int len, IIRState pState)
        {
            return ipps.ippsIIR_64f_I(pSrcDst, len, pState.Handle);

        }
        /// <summary>
        /// 单人直系IIR过滤器的免费内存
        /// </summary>
        /// <param name="pState">指向过滤器状态结构的指针</param>
        public IppStatus IIRFree_64f(IIRState pState)
        {
            // Only the work buffer is released here.
            ipps.ippsFree(pState.WorkBuffer);
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// 初始化单个IIR过滤器的状态和内存分配
        /// </summary>
        /// <param name="ppState">指向状态结构的指针</param>
        /// <param name="pTaps">IIR滤波器系数</param>
        /// <param name="order">抽头系数的顺序</param>
        /// <param name="pDlyLine">滤波器延迟线（内存分配）</param>
        /// <returns></returns>
        public IppStatus IIRInitAlloc_64f(out IIRState ppState, double[] pTaps, int order, double[] pDlyLine)
        {
            IntPtr pWork,pState;
            // As with the FIR case, the state is built whatever res is, so the status decides
            // whether it may be used.
            IppStatus res = ipps.ippsIIRInitAlloc_64f(out pState, out pWork, pTaps, order, pDlyLine);
            ppState = new IIRState(pTaps, order, pDlyLine, pWork,pState);
            return res;
        }
        #endregion

        #region Magnitude

        /// <summary>
        /// 提取复数矢量的虚部
        /// </summary>
        /// <param name="pSrc">复数矢量</param>
        /// <param name="pDstIm">返回的虚部数据</param>
        /// <param name="len">向量长度</param>
        /// <returns></returns>
        public IppStatus Imag_64fc(Ipp64fc[] pSrc, double[] pDstIm, int len)
        {
            return ipps.ippsImag_64fc(pSrc, pDstIm, len);
        }
        /// <summary>
        /// 复数矢量的向量幅度,
        /// </summary>
        /// <param name="pSrc">复数矢量的模</param>
        /// <param name="pDst">返回的幅度。如果发生任何浮点溢出，则结果为ippInf。</param>
        /// <param name="len">向量长度</param>
        /// <returns></returns>
        public IppStatus Magnitude_64fc(IntPtr pSrc, double[] pDst, int len)
        {
            return ipps.ippsMagnitude_64fc(pSrc, pDst, len);
        }

        #endregion

        #region Max

        /// <summary>
        /// 64f向量中的最大值,
        /// </summary>
        /// <param name="pSrc">指向源向量的指针</param>
        /// <param name="len">源向量的长度</param>
        /// <param name="pMax">返回向量值的最大值</param>
        /// <returns></returns>
        public IppStatus Max_64f(double[] pSrc, int len, out double pMax)
        {
            return ipps.ippsMax_64f(pSrc, len, out pMax);
        }
        /// <summary>
        /// 64f矢量的最大值及其索引，
        /// </summary>
        /// <param name="pSrc">指向源向量的指针</param>
        /// <param name="len">源向量的长度</param>
        /// <param name="pMax">返回向量值的最大值</param>
        /// <param name="pIndx">返回最大值索引</param>
        /// <returns></returns>
        public IppStatus MaxIndx_64f(double[] pSrc, int len, out double pMax, out int pIndx)
        {
            return ipps.ippsMaxIndx_64f(pSrc, len, out pMax, out pIndx);
        }
        /// <summary>
        /// 32f矢量的最大值及其索引，
        /// </summary>
        /// <param name="pSrc">指向源向量的指针</param>
        /// <param name="len">源向量的长度</param>
        /// <param name="pMax">返回向量值的最大值</param>
        /// <param name="pIndx">返回最大值索引</param>
        /// <returns></returns>
        public IppStatus MaxIndx_32f(IntPtr pSrc, int len, out float pMax, out int pIndx)
        {
            return ipps.ippsMaxIndx_32f(pSrc, len, out pMax, out pIndx);
        }
        #endregion

        #region mul

        /// <summary>
        /// 实数矢量按元素相乘
        /// </summary>
        /// <param name="pSrc1">浮点型64位精度实数指向第一个源向量;</param>
        /// <param name="pSrc2">浮点型64位精度实数指向第二个源向量;</param>
        /// <param name="pDst">浮点型64位精度实数指向目标向量;</param>
        /// <param name="len">数组元素个数</param>
        /// <returns></returns>
        public IppStatus Mul_64f(double[] pSrc1, double[] pSrc2, double[] pDst, int len)
        {
            return ipps.ippsMul_64f(pSrc1, pSrc2, pDst, len);
        }

        /// <summary>
        /// 实数矢量按元素相乘
        /// </summary>
        /// <param name="pSrc1">pSrc1浮点型64位精度实数指向第一个源向量;</param>
        /// <param name="pSrc2">浮点型64位精度实数指向第二个源向量;</param>
        /// <param name="pDst">浮点型64位精度实数指向目标向量;</param>
        /// <param name="len">数组元素个数</param>
        /// <returns></returns>
        public unsafe IppStatus Mul_64f(IntPtr pSrc1, IntPtr pSrc2, IntPtr pDst, int len)
        {
            // The IntPtr arguments are used as raw double pointers with no pinning. They must
            // point to unmanaged or already pinned memory of at least len elements.
            return ipps.ippsMul_64f((double*)pSrc1.ToPointer(), (double*)pSrc2.ToPointer(), (double*)pDst.ToPointer(), len);
        }

        /// <summary>
        /// 将两个复数矢量的元素相乘
        /// </summary>
        /// <param name="pSrc1">浮点型64位精度复数指向第一个源向量;</param>
        /// <param name="pSrc2">浮点型64位精度复数指向第二个源向量;</param>
        /// <param name="pDst">浮点型64位精度复数指向目标向量;</param>
        /// <param name="len">数组元素个数(矢量长度)</param>
        /// <returns></returns>
        public IppStatus Mul_64fc(Ipp64fc[] pSrc1, Ipp64fc[] pSrc2, Ipp64fc[] pDst, int len)
        {
            return ipps.ippsMul_64fc(pSrc1, pSrc2, pDst, len);
        }
        /// <summary>
        /// 将两个复数矢量的元素相乘
        /// </summary>
        /// <param name="pSrc">浮点型64位精度复数指向源向量的指针</param>
        /// <param name="pSrcDst">浮点型64位精度复数指向目标向量;</param>
        /// <param name="len">数组元素个数(矢量长度)</param>
        /// <returns></returns>
        public IppStatus Mul_64fc_I(Ipp64fc[] pSrc, Ipp64fc[] pSrcDst, int len)
        {
            return ipps.ippsMul_64fc_I(pSrc, pSrcDst, len);
        }

        #endregion

        #region mulC

        /// <summary>
        /// 通过常数标量值乘以浮点向量
        /// </summary>
        /// <param name="pSrc">浮点型64位精度实数指向源向量;</param>
        /// <param name="val">噢斗点型64位精度实数指向源常数值</param>
        /// <param name="pDst">浮点型64位精度实数指向目标向量;</param>
        /// <param name="len">数组元素个数(矢量长度)</param>
        /// <returns></returns>
        public IppStatus MulC_64f(double[] pSrc, double val, double[] pDst, int len)
        {
            return ipps.ippsMulC_64f(pSrc, val, pDst, len);
        }

        /// <summary>
        /// 通过常数标量值乘以浮点向量
        /// </summary>
        /// <param name="pSrc">浮点型64位精度实数指向源向量</param>
        /// <param name="val">浮点型64位精度实数指向源常数值</param>
        /// <param name="pDst">浮点型64位精度实数指向目标向量</param>
        /// <param name="len">数组元素个数(矢量长度)</param>
        /// <returns></returns>
        public unsafe IppStatus MulC_64f(IntPtr pSrc, double val, IntPtr pDst, int len)
        {
            // The same rule applies: raw pointers, len doubles each.
            return ipps.ippsMulC_64f((double*)pSrc, val, (double*)pDst, len);
        }
        /// <summary>
        /// 复数矢量与常数的复数值相乘 
        /// </summary>
        /// <param name="pSrc">浮点型64位精度复数指向源向量的指针;;</param>
        /// <param name="val">浮点型64位精度复数指向值的指针</param>
        /// <param name="pDst">浮点型64位精度复数指向目标向量的指针</param>
        /// <param name="len">数组元素个数(矢量长度)</param>
        /// <returns></returns>
        public IppStatus MulC_64fc(Ipp64fc[] pSrc, Ipp64fc val, Ipp64fc[] pDst, int len)
        {
            return ipps.ippsMulC_64fc(pSrc, val, pDst, len);
        }
        /// <summary>
        /// 将Pack格式的向量与实数向量相乘
        /// </summary>
        /// <param name="pSrc1">浮点型64位精度实数指向源向量的指针</param>
        /// <param name="pSrc2">浮点型64位精数指向值的指针</param>
        /// <param name="pDst">浮点型64位精度实数指向目标向量的指针</param>
        /// <param name="len">数组元素个数(矢量长度)</param>
        /// <returns></returns>
        public IppStatus MulPack_64f(double[] pSrc1, double[] pSrc2, double[] pDst, int length)
        {
            return ipps.ippsMulPack_64f(pSrc1, pSrc2, pDst, length);
        }
        #endregion

        #region Norm

        /// <summary>
        /// 转换64fc格式复数矢量的L2范数
        /// </summary>
        /// <param name="pSrc">浮点型64位精度复数指向源矢量</param>
        /// <param name="len">矢量长度</param>
        /// <param name="pNorm">浮点64位精度指向计算范数值</param>
        /// <returns></returns>
        public IppStatus Norm_L2_64fc64f(Ipp64fc[] pSrc, int len, out double pNorm)
        {
            return ipps.ippsNorm_L2_64fc64f(pSrc, len, out pNorm);
        }


        #endregion

        #region real
        /// <summary>
        /// 提取复数矢量的实部
        /// </summary>
        /// <param name="pSrc">复数矢量的实部</param>
        /// <param name="pDstRe">返回的实部数据</param>
        /// <param name="len">向量长度</param>
        /// <returns></returns>
        public IppStatus Real_64fc(Ipp64fc[] pSrc, double[] pDstRe, int len)
        {
            return ipps.ippsReal_64fc(pSrc, pDstRe, len);
        }
        /// <summary>
        /// 复数矢量实部数据不动，复数矢量虚部数据不动
        /// </summary>
        /// <param name="pSrcRe">复数矢量实部数据不动</param>
        /// <param name="pSrcIm">复数矢量虚部数据不动</param>
        /// <param name="pDst">这两个向量的变换返回pDst中</param>
        /// <param name="len">矢量长度</param>
        /// <returns></returns>
        public IppStatus RealToCplx_64f(double[] pSrcRe, double[] pSrcIm, Ipp64fc[] pDst, int len)
        {
            return ipps.ippsRealToCplx_64f(pSrcRe, pSrcIm, pDst, len);
        }
        #endregion

        #region sampledown

        public IppStatus SampleDown_64fc(Ipp64fc[] pSrc, int srcLen, Ipp64fc[] pDst, ref int dstLen, int factor, ref int phase)
        {
            // dstLen receives the number of output samples, and phase is updated so the next block
            // continues from the right sample.
            return ipps.ippsSampleDown_64fc(pSrc, srcLen, pDst, ref dstLen, factor, ref phase);
        }

        #endregion

        #region sub

        /// <summary>
        /// 实数矢量按元素相减
        /// </summary>
        /// <param name="pSrc1">>浮点型64位精度实数指向源向量的指针</param>
        /// <param name="pSrc2">浮点型64位精度实数指向值的指针</param>
        /// <param name="pDst">浮点型64位精度实数指向目标向量的指针</param>
        /// <param name="len">数组元素个数(矢量长度)</param>
        /// <returns></returns>
        public IppStatus Sub_64f(double[] pSrc1, double[] pSrc2, double[] pDst, int len)
        {
            return ipps.ippsSub_64f(pSrc1, pSrc2, pDst, len);
        }
        /// <summary>
        /// 复数矢量的元素相减
        /// </summary>
        /// <param name="pSrc1">浮点型64位精度复数指针指向第一个源向量的指针</param>
        /// <param name="pSrc2">浮点型64位精度复数指针指向第二个源向量的指针</param>
        /// <param name="pDst">浮点型64位精度复数指针指向目标向量的指针</param>
        /// <param name="len">数组元素个数(矢量长度)</param>
        /// <returns></returns>
        public IppStatus Sub_64fc(Ipp64fc[] pSrc1, Ipp64fc[] pSrc2, Ipp64fc[] pDst, int len)
        {
            return ipps.ippsSub_64fc(pSrc1, pSrc2, pDst, len);
        }

        #endregion

        #region subc

        /// <summary>
        /// 用一个常数值减去浮点向量
        /// </summary>
        /// <param name="val">浮点型64位精度实数指向源常数值</param>
        /// <param name="pSrcDst">浮点型64位精度实数指向源和目标向量</param>
        /// <param name="len">数组元素个数(矢量长度)</param>
        /// <returns></returns>
        public IppStatus SubC_64f_I(double val, double[] pSrcDst, int len)
        {
            return ipps.ippsSubC_64f_I(val, pSrcDst, len);
        }

        #endregion

        #region sum

        /// <summary>
        /// 计算64f向量的和
        /// </summary>
        /// <param name="pSrc">浮点型64位精度实数指向源向量的指针</param>
        /// <param name="len">数组元素个数(矢量长度)</param>
        /// <param name="pSum">浮点型64位精度实数指针表示矢量值总和</param>
        /// <returns></returns>
        public IppStatus Sum_64f(double[] pSrc, int len, out double pSum)
        {
            return ipps.ippsSum_64f(pSrc, len, out pSum);
        }
        #endregion

        #region threshold

        /// <summary>
        /// 阈值复数值
        /// </summary>
        /// <param name="pSrc">浮点型64位精度复数指向源向量的指针</param>
        /// <param name="pDst">浮点型64位精度复数指向目标向量的指针</param>
        /// <param name="len">向量长度</param>
        /// <param name="level">阈值电平值</param>
        /// <param name="value">取代值</param>
        /// <returns></returns>
        public IppStatus Threshold_GTVal_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, int len, double level, Ipp64fc value)
        {
            return ipps.ippsThreshold_GTVal_64fc(pSrc, pDst, len, level, value);
        }

        /// <summary>
        /// 阈值复数值
        /// </summary>
        /// <param name="pSrc">浮点型64位精度复数指向源向量的指针</param>
        /// <param name="pDst">浮点型64位精度复数指向目标向量的指针</param>
        /// <param name="len">向量长度</param>
        /// <param name="level">阈值电平值</param>
        /// <param name="value">取代值</param>
        /// <returns></returns>
        public IppStatus Threshold_LTVal_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, int len, double level, Ipp64fc value)
        {
            return ipps.ippsThreshold_LTVal_64fc(pSrc, pDst, len, level, value);
        }
        #endregion

        #endregion

        #region ippm
        /// <summary>
        /// 同时计算（64位）正弦和余弦。A53变体
        /// </summary>
        /// <param name="a">函数参数数组</param>
        /// <param name="r1">正弦的计算</param>
        /// <param name="r2">余弦的计算</param>
        /// <param name="n">向量长度</param>
        /// <returns></returns>
        public IppStatus SinCos_64f_A53(double[] a, double[] r1, double[] r2, int n)
        {
            return ippvm.ippsSinCos_64f_A53(a, r1, r2, n);
        }
        /// <summary>
        /// 计算32f方阵特征向量和特征值的函数
        /// </summary>
        /// <param name="pSrc">指向源矩阵的指针</param>
        /// <param name="srcStride1">源矩阵的第一个阶跃值</param>
        /// <param name="srcStride2">源矩阵的第二步值</param>
        /// <param name="pBuffer">指向内存缓冲区的指针，该缓冲区将用于存储临时数据。</param>
        /// <param name="pDstVectors">指向目标特征向量矩阵的指针</param>
        /// <param name="dstStride1">目标矩阵的第一个阶跃数</param>
        /// <param name="dstStride2">目标矩阵的第二步值</param>
        /// <param name="pDstValues">指向目标特征值矩阵的指针</param>
        /// <param name="widthHeight">算法数</param>
        /// <returns></returns>
        public unsafe void EigenValuesVectorsSym_m_32f(float[] pSrc, int srcStride1, int srcStride2, float[] pBuffer, float[]  pDstVectors, int dstStride1, int dstStride2, float[] pDstValues, int widthHeight)
        {
            // The managed arrays are pinned only for the duration of the call. The native routine
            // must not keep these pointers. Its status is discarded and the method returns void.
            fixed(float* s = pSrc, b = pBuffer, v = pDstVectors, val = pDstValues) {
                Alsaren.ipp.ippm.ippmEigenValuesVectorsSym_m_32f(s, srcStride1, srcStride2, b, v, dstStride1, dstStride2, val, widthHeight);
            }
        }
        /// <summary>
        /// 计算一个向量的元素指数num2个（32位浮动）
        /// </summary>
        /// <param name="pSrc1">指向源向量的指针</param>
        /// <param name="pSrc2">指向源向量的指针</param>
        /// <param name="pDst">指向目标矢量的指针</param>
        /// <param name="len">向量长度</param>
        /// <returns></returns>
        public unsafe IppStatus Pow_32f_A21(IntPtr a, IntPtr b, IntPtr r, int n) {
            return ippvm.ippsPow_32f_A21(
                (Ipp32f*)a, 
                (Ipp32f*)b, 
                (Ipp32f*)r, n);
        }
        /// <summary>
        ///计算一个矢量的自然对数元素 (32位浮点型)
        /// </summary>
        /// <param name="pSrc">指向源向量的指针</param>
        /// <param name="pDst">指向目标矢量的指针</param>
        /// <param name="len">向量长度</param>
        /// <returns></returns>
        public unsafe IppStatus Ln_32f_A21(IntPtr a, IntPtr r, int n)
        {
            return ippvm.ippsLn_32f_A21(
                (Ipp32f*)a, 
                (Ipp32f*)r, n);
        }
        /// <summary>
        /// 计算向量的以10 为底的对数 (32位浮点型)
        /// </summary>
        /// <param name="pSrc">指向源向量的指针</param>
        /// <param name="pDst">指向目标矢量的指针</param>
        /// <param name="len">向量长度</param>
        /// <returns></returns>
        public unsafe IppStatus Log10_32f_A21(IntPtr a, IntPtr r, int n)
        {
            return ippvm.ippsLog10_32f_A21(
                (Ipp32f*)a, 
                (Ipp32f*)r, n);
        }
        /// <summary>
        /// 复制包含在一系列矩阵中的数据 (32位浮点型)
        /// </summary>
        /// <param name="pSrc">源矩阵的原始指针</param>
        /// <param name="srcStride0">源矩阵列之间的步长</param>
        /// <param name="srcStride2">源矩阵行之间的步长</param>
        /// <param name="pDst">目标矩阵的原始指针</param>
        /// <param name="dstStride0">目标矩阵列之间的步长</param>
        /// <param name="dstStride2">目标矩阵行之间的步长</param>
        /// <param name="len">矩阵列数</param>
        /// <param name="count">矩阵行数</param>
        /// <returns></returns>
        public unsafe IppStatus Copy_va_32f_SS(IntPtr pSrc, int srcStride0, int srcStride2, IntPtr pDst, int dstStride0, int dstStride2, int len, int count)
        {
            return Alsaren.ipp.ippm.ippmCopy_va_32f_SS(
                (Ipp32f*)pSrc, 
                srcStride0, srcStride2, 
                (Ipp32f*)pDst, 
                dstStride0, dstStride2, len, count);
        }
        /// <summary>
        /// 从向量的所有元素中减去32位浮点数的常量
        /// </summary>
        /// <param name="pSrc">源矢量的指针</param>
        /// <param name="srcStride">源矩阵列之间的步长</param>
        /// <param name="sumI">减去的常数值</param>
        /// <param name="pDst">目标矢量的指针</param>
        /// <param name="dstStride"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public IppStatus Sub_vc_32f(IntPtr pSrc, int srcStride, float sumI, IntPtr pDst, int dstStride, int len)
        {
            return Alsaren.ipp.ippm.ippmSub_vc_32f(pSrc, srcStride, sumI, pDst, dstStride, len);
        }
        /// <summary>
        /// 乘32位浮点矩阵和矢量
        /// </summary>
        /// <param name="pSrc1">指向右乘矩阵的源矩阵的指针</param>
        /// <param name="src1Stride1">源矩阵的第一个阶跃值（行移动量）</param>
        /// <param name="src1Stride2">源矩阵的第二个步长（列移）</param>
        /// <param name="len1">就是说的第一个维度的矩阵是多少列</param>
        /// <param name="len2">就是说的第二个维度的矩阵是多少行</param>
        /// <param name="pDst1">指向源向量的指针</param>
        /// <param name="dstSff1">源矢量的步长以字节为单位</param>
        /// <param name="dstLen1">步长的长度，字节</param>
        /// <param name="pDst2">指向目标向量的指针</param>
        /// <param name="dstSff2">目标矢量的步幅（字节）</param>
        /// <returns></returns>
        public IppStatus Mul_mv_32f(IntPtr pSrc1, int src1Stride1, int src1Stride2, int len1, int len2, IntPtr pDst1, int dstSff1, int dstLen1, IntPtr pDst2, int dstSff2)
        {
            return Alsaren.ipp.ippm.ippmMul_mv_32f(pSrc1, src1Stride1, src1Stride2, len1, len2, pDst1, dstSff1, dstLen1, pDst2, dstSff2);
        }
        /// <summary>
        /// 计算两个64位浮点向量的点积
        /// </summary>
        /// <param name="pSrc1">源向量的指针</param>
        /// <param name="sfd1">第一个阶跃值</param>
        /// <param name="pSrc2">源向量的指针</param>
        /// <param name="sfd2">第二个阶跃值</param>
        /// <param name="Amplitude">点积值</param>
        /// <param name="len">向量长度</param>
        /// <returns></returns>
        public IppStatus DotProduct_vv_64f(IntPtr pSrc1, int sfd1, IntPtr pSrc2, int sfd2, out double Amplitude, int len)
        {
            return Alsaren.ipp.ippm.ippmDotProduct_vv_64f(pSrc1, sfd1, pSrc2, sfd2, out Amplitude, len);
        }
        /// <summary>
        /// 64位浮点矩阵和常量向量乘法，N维度
        /// </summary>
        /// <param name="pSrc"> 源矩阵的原始指针</param>
        /// <param name="srcStride1">源矩阵和列的第一个阶跃值</param>
        /// <param name="srcStride2">源矩阵中和矩阵行的第二个步长值</param>
        /// <param name="dpValue">乘法常数</param>
        /// <param name="pSrcDst">源或目标矩阵的原始指针</param>
        /// <param name="srcDstStride1">源或目标矩阵的和列的第一个阶跃值</param>
        /// <param name="srcDstStride2">源或目标矩阵的行的第二个步长值</param>
        /// <param name="len">源矩阵的大小（N维）</param>
        /// <param name="count">源矩阵的长度（M维）</param>
        /// <returns></returns>
        public IppStatus Mul_mc_64f(IntPtr pSrc, int srcStride1, int srcStride2, double dpValue, IntPtr pSrcDst, int srcDstStride1, int srcDstStride2, int len, int count)
        {
            return Alsaren.ipp.ippm.ippmMul_mc_64f(pSrc, srcStride1, srcStride2, dpValue, pSrcDst, srcDstStride1, srcDstStride2, len, count);
        }
        /// <summary>
        /// 32位浮点矩阵和常量向量乘法，N维度
        /// </summary>
        /// <param name="pSrc"> 源矩阵的原始指针</param>
        /// <param name="srcStride1">源矩阵和列的第一个阶跃值</param>
        /// <param name="srcStride2">源矩阵中和矩阵行的第二个步长值</param>
        /// <param name="dpValue">乘法常数</param>
        /// <param name="pSrcDst">源或目标矩阵的原始指针</param>
        /// <param name="srcDstStride1">源或目标矩阵的和列的第一个阶跃值</param>
        /// <param name="srcDstStride2">源或目标矩阵的行的第二个步长值</param>
        /// <param name="len">源矩阵的大小（N维）</param>
        /// <param name="count">源矩阵的长度（M维）</param>
        /// <returns></returns>
        public IppStatus Mul_mc_32f(IntPtr pSrc, int srcStride1, int srcStride2, float dpValue, IntPtr pSrcDst, int srcDstStride1, int srcDstStride2, int len, int count)
        {
            return Alsaren.ipp.ippm.ippmMul_mc_32f(pSrc, srcStride1, srcStride2, dpValue, pSrcDst, srcDstStride1, srcDstStride2, len, count);
        }
        /// <summary>
        /// 乘以两个32位浮动的转置矩阵
        /// </summary>
        /// <param name="pSrc1">指向左矩阵的指针</param>
        /// <param name="src1Stride1">源矩阵的第一个阶跃值</param>
        /// <param name="src1Stride2">第二源步值</param>
        /// <param name="len1">矩阵列数</param>
        /// <param name="height1">矩阵的行数</param>
        /// <param name="pSrc2">指向右矩阵的指针</param>
        /// <param name="src2Stride1">目的矩阵的第一个阶跃值</param>
        /// <param name="src2Stride2">第二目的步值</param>
        /// <param name="len2">矩阵列数</param>
        /// <param name="height2">矩阵的行数</param>
        /// <param name="pDst">指向目标矩阵的指针</param>
        /// <param name="dstStride1">目标矩阵的第一个阶跃值</param>
        /// <param name="dstStride2">第二目的步值</param>
        /// <returns></returns>
        public IppStatus Mul_tm_32f(IntPtr pSrc1, int src1Stride1, int src1Stride2, int len1, int height1, IntPtr pSrc2, int src2Stride1, int src2Stride2, int len2, int height2, IntPtr pDst, int dstStride1, int dstStride2)
        {
            return Alsaren.ipp.ippm.ippmMul_tm_32f(pSrc1, src1Stride1, src1Stride2, len1,height1, pSrc2,src2Stride1, src2Stride2, len2, height2, pDst, dstStride1, dstStride2);
        }
        /// <summary>
        /// 乘以两个64位浮点变换矩阵
        /// </summary>
        /// <param name="pSrc1">指向左矩阵的指针</param>
        /// <param name="src1Stride1">源矩阵的第一个阶跃值</param>
        /// <param name="src1Stride2">第二源步值</param>
        /// <param name="len1">矩阵列数</param>
        /// <param name="height1">矩阵的行数</param>
        /// <param name="pSrc2">指向右矩阵的指针</param>
        /// <param name="src2Stride1">目的矩阵的第一个阶跃值</param>
        /// <param name="src2Stride2">第二目的步值</param>
        /// <param name="len2">矩阵列数</param>
        /// <param name="height2">矩阵的行数</param>
        /// <param name="pDst">指向目标矩阵的指针</param>
        /// <param name="dstStride1">目标矩阵的第一个阶跃值</param>
        /// <param name="dstStride2">第二目的步值</param>
        /// <returns></returns>
        public IppStatus Mul_tm_64f(IntPtr pSrc1, int src1Stride1, int src1Stride2, int len1, int height1, IntPtr pSrc2, int src2Stride1, int src2Stride2, int len2, int height2, IntPtr pDst, int dstStride1, int dstStride2)
        {
            return Alsaren.ipp.ippm.ippmMul_tm_64f(pSrc1, src1Stride1, src1Stride2, len1, height1, pSrc2, src2Stride1, src2Stride2, len2, height2, pDst, dstStride1, dstStride2);
        }
        /// <summary>
        /// 将两个64位浮点数相乘( Mul两矩阵 )
        /// </summary>
        /// <param name="pSrc1">指向左矩阵的指针</param>
        /// <param name="src1Stride1">源矩阵的第一个阶跃值</param>
        /// <param name="src1Stride2">第二源步值</param>
        /// <param name="src1Width">矩阵列数</param>
        /// <param name="src1Height">矩阵的行数</param>
        /// <param name="pSrc2">指向右矩阵的指针</param>
        /// <param name="src2Stride1">目的矩阵的第一个阶跃值</param>
        /// <param name="src2Stride2">第二目的步值</param>
        /// <param name="src2Width">矩阵列数</param>
        /// <param name="src2Height">矩阵的行数</param>
        /// <param name="pDst">指向目标矩阵的指针</param>
        /// <param name="dstStride1">目标矩阵的第一个阶跃值</param>
        /// <param name="dstStride2">第二目的步值</param>
        /// <returns></returns>
        public IppStatus Mul_mm_64f(IntPtr pSrc1, int src1Stride1, int src1Stride2, int src1Width, int src1Height, IntPtr pSrc2, int src2Stride1, int src2Stride2, int src2Width, int src2Height, IntPtr pDst, int dstStride1, int dstStride2)
        {
            return Alsaren.ipp.ippm.ippmMul_mm_64f(pSrc1, src1Stride1, src1Stride2, src1Width, src1Height, pSrc2, src2Stride1, src2Stride2, src2Width, src2Height, pDst, dstStride1, dstStride2);
        }
        /// <summary>
        /// 将两个64位浮点矩阵和转置乘以一个矩阵
        /// </summary>
        /// <param name="pSrc1">指向左矩阵的指针</param>
        /// <param name="src1Stride1">源矩阵的第一个阶跃值</param>
        /// <param name="src1Stride2">第二源步值</param>
        /// <param name="src1Width">矩阵列数</param>
        /// <param name="src1Height">矩阵的行数</param>
        /// <param name="pSrc2">指向右矩阵的指针</param>
        /// <param name="src2Stride1">目的矩阵的第一个阶跃值</param>
        /// <param name="src2Stride2">第二目的步值</param>
        /// <param name="src2Width">矩阵列数</param>
        /// <param name="src2Height">矩阵的行数</param>
        /// <param name="pDst">指向目标矩阵的指针</param>
        /// <param name="dstStride1">目标矩阵的第一个阶跃值</param>
        /// <param name="dstStride2">第二目的步值</param>
        /// <returns></returns>
        public IppStatus Mul_mt_64f(IntPtr pSrc1, int src1Stride1, int src1Stride2, int src1Width, int src1Height, IntPtr pSrc2, int src2Stride1, int src2Stride2, int src2Width, int src2Height, IntPtr pDst, int dstStride1, int dstStride2)
        {
            return Alsaren.ipp.ippm.ippmMul_mt_64f(pSrc1, src1Stride1, src1Stride2, src1Width, src1Height, pSrc2, src2Stride1, src2Stride2, src2Width, src2Height, pDst, dstStride1, dstStride2);
        }
        /// <summary>
        /// 反转 64位浮点方阵
        /// </summary>
        /// <param name="pSrc">指向源矩阵的指针</param>
        /// <param name="srcStride1">源矩阵的第一个步长–行移动量）</param>
        /// <param name="srcStride2">源矩阵的第二个步长（列移位）</param>
        /// <param name="pBuffer">指向内存缓冲区的指针，该缓冲区将用于存储临时数据。</param>
        /// <param name="pDst">指向目标矩阵的指针</param>
        /// <param name="dstStride1">目标矩阵的第一个阶跃值</param>
        /// <param name="dstStride2">目标矩阵的第二步值</param>
        /// <param name="widthHeight"> 矩阵的数目</param>
        /// <returns></returns>
        public IppStatus Invert_m_64f(IntPtr pSrc, int srcStride1, int srcStride2, IntPtr pBuffer, IntPtr pDst, int dstStride1, int dstStride2, int widthHeight)
        {
            return Alsaren.ipp.ippm.ippmInvert_m_64f(pSrc, srcStride1, srcStride2, pBuffer, pDst, dstStride1, dstStride2, widthHeight);
        }
        /// <summary>
        /// 添加两个64位浮动矩阵
        /// </summary>
        /// <param name="pSrc1">指向第一矩阵</param>
        /// <param name="src1Stride1">第一矩阵的第一个阶跃值</param>
        /// <param name="src1Stride2">第一个和第二阶跃值</param>
        /// <param name="pSrc2">指向第二矩阵</param>
        /// <param name="src2Stride1">第二矩阵的第一临时值</param>
        /// <param name="src2Stride2">第二矩阵的第二阶跃值</param>
        /// <param name="pDst">指向目标矩阵的指针</param>
        /// <param name="dstStride1">目标矩阵的第一个阶跃值</param>
        /// <param name="dstStride2">目标矩阵的第二步值</param>
        /// <param name="len">矩阵尺寸</param>
        /// <param name="diff">计数器更改</param>
        /// <returns></returns>
        public IppStatus Add_mm_64f(IntPtr pSrc1, int src1Stride1, int src1Stride2, IntPtr pSrc2, int src2Stride1, int src2Stride2, IntPtr pDst, int dstStride1, int dstStride2, int len, int diff)
        {
            return Alsaren.ipp.ippm.ippmAdd_mm_64f(pSrc1, src1Stride1, src1Stride2, pSrc2, src2Stride1, src2Stride2, pDst, dstStride1, dstStride2, len, diff);
        }
        /// <summary>
        /// 添加两个32位浮动矩阵
        /// </summary>
        /// <param name="pSrc1">指向第一矩阵</param>
        /// <param name="src1Stride1">第一矩阵的第一个阶跃值</param>
        /// <param name="src1Stride2">第一个和第二阶跃值</param>
        /// <param name="pSrc2">指向第二矩阵</param>
        /// <param name="src2Stride1">第二矩阵的第一临时值</param>
        /// <param name="src2Stride2">第二矩阵的第二阶跃值</param>
        /// <param name="pDst">指向目标矩阵的指针</param>
        /// <param name="dstStride1">目标矩阵的第一个阶跃值</param>
        /// <param name="dstStride2">目标矩阵的第二步值</param>
        /// <param name="len">矩阵尺寸</param>
        /// <param name="diff">计数器更改</param>
        /// <returns></returns>
        public IppStatus Add_mm_32f(IntPtr pSrc1, int src1Stride1, int src1Stride2, IntPtr pSrc2, int src2Stride1, int src2Stride2, IntPtr pDst, int dstStride1, int dstStride2, int len, int diff)
        {
            return Alsaren.ipp.ippm.ippmAdd_mm_32f(pSrc1, src1Stride1, src1Stride2, pSrc2, src2Stride1, src2Stride2, pDst, dstStride1, dstStride2, len, diff);
        }
        /// <summary>
        /// 减去64位浮动矩阵
        /// </summary>
        /// <param name="pSrc1">指向第一矩阵</param>
        /// <param name="src1Stride1">第一矩阵的第一个阶跃值</param>
        /// <param name="src1Stride2">第一个和第二阶跃值</param>
        /// <param name="pSrc2">指向第二矩阵</param>
        /// <param name="src2Stride1">第二矩阵的第一临时值</param>
        /// <param name="src2Stride2">第二矩阵的第二阶跃值</param>
        /// <param name="pDst">指向目标矩阵的指针</param>
        /// <param name="dstStride1">目标矩阵的第一个阶跃值</param>
        /// <param name="dstStride2">目标矩阵的第二步值</param>
        /// <param name="len">矩阵尺寸</param>
        /// <param name="diff">计数器更改</param>
        /// <returns></returns>
        public IppStatus Sub_mm_64f(IntPtr pSrc1, int src1Stride1, int src1Stride2, IntPtr pSrc2, int src2Stride1, int src2Stride2, IntPtr pDst, int dstStride1, int dstStride2, int len, int diff)
        {
            return Alsaren.ipp.ippm.ippmSub_mm_64f(pSrc1, src1Stride1, src1Stride2, pSrc2, src2Stride1, src2Stride2, pDst, dstStride1, dstStride2, len, diff);
        }
        /// <summary>
        /// 相减两矩阵 32f
        /// </summary>
        /// <param name="pSrc1">指向第一矩阵</param>
        /// <param name="src1Stride1">第一矩阵的第一个阶跃值</param>
        /// <param name="src1Stride2">第一个和第二阶跃值</param>
        /// <param name="pSrc2">指向第二矩阵</param>
        /// <param name="src2Stride1">第二矩阵的第一临时值</param>
        /// <param name="src2Stride2">第二矩阵的第二阶跃值</param>
        /// <param name="pDst">指向目标矩阵的指针</param>
        /// <param name="dstStride1">目标矩阵的第一个阶跃值</param>
        /// <param name="dstStride2">目标矩阵的第二步值</param>
        /// <param name="len">矩阵尺寸</param>
        /// <param name="diff">计数器更改</param>
        /// <returns></returns>
        public IppStatus Sub_mm_32f(IntPtr pSrc1, int src1Stride1, int src1Stride2, IntPtr pSrc2, int src2Stride1, int src2Stride2, IntPtr pDst, int dstStride1, int dstStride2, int len, int diff)
        {
            return Alsaren.ipp.ippm.ippmSub_mm_32f(pSrc1, src1Stride1, src1Stride2, pSrc2, src2Stride1, src2Stride2, pDst, dstStride1, dstStride2, len, diff);
        }
        /// <summary>
        /// 将标识矩阵加载到32位浮动矩阵的数组中
        /// </summary>
        /// <param name="pMatrix">指向目标矩阵阵列的指针</param>
        /// <param name="matrixSize">数组元素个数</param>
        /// <param name="src1Stride1">该矩阵的源步第一个值</param>
        /// <param name="src1Stride2">矩阵的目的第二阶跃值</param>
        /// <param name="len">矩阵尺寸</param>
        /// <param name="diff">矩阵大小的增加 （Diff = Stride1 = Stride2+1）</param>
        /// <param name="count">矩阵数</param>
        /// <returns></returns>
        public IppStatus LoadIdentity_ma_32f(IntPtr pMatrix, int matrixSize, int src1Stride1, int src1Stride2, int len, int diff, int count)
        {
            return Alsaren.ipp.ippm.ippmLoadIdentity_ma_32f(pMatrix, matrixSize, src1Stride1, src1Stride2, len, diff, count);
        }
        /// <summary>
        /// 将标识矩阵加载到64位浮动矩阵阵列中
        /// </summary>
        /// <param name="pMatrix">指向目标矩阵阵列的指针</param>
        /// <param name="matrixSize">数组元素个数</param>
        /// <param name="src1Stride1">该矩阵的源步第一个值</param>
        /// <param name="src1Stride2">矩阵的目的第二阶跃值</param>
        /// <param name="len">矩阵尺寸</param>
        /// <param name="diff">矩阵大小的增加 （Diff = Stride1 = Stride2+1）</param>
        /// <param name="count">矩阵数</param>
        /// <returns></returns>
        public IppStatus LoadIdentity_ma_64f(IntPtr pMatrix, int matrixSize, int src1Stride1, int src1Stride2, int len, int diff, int count)
        {
            return Alsaren.ipp.ippm.ippmLoadIdentity_ma_64f(pMatrix, matrixSize, src1Stride1, src1Stride2, len, diff, count);
        }
        /// <summary>
        ///计算32位浮动向量阵列的点积
        /// </summary>
        /// <param name="pSrc1">第一矢量数组中的数组的起始地址</param>
        /// <param name="src1Stride0">第一矢量数组中列的元素之间的步长</param>
        /// <param name="src1Stride2">第一矢量阵列中行的步长</param>
        /// <param name="pSrc2">第二矢量数组中第一阵列的起始地址</param>
        /// <param name="src2Stride0">第二矢量数组中列的元素之间的步长</param>
        /// <param name="src2Stride2">第二矢量阵列中行的步长</param>
        /// <param name="pDst">指向目标矢量的指针</param>
        /// <param name="len">数组长度</param>
        /// <param name="count">数组的数量</param>
        /// <returns></returns>
        public IppStatus DotProduct_vava_32f(IntPtr pSrc1, int src1Stride0,int src1Stride2, IntPtr pSrc2, int src2Stride0, int src2Stride2, IntPtr pDst, int len, int count)
        {
            return Alsaren.ipp.ippm.ippmDotProduct_vava_32f(pSrc1, src1Stride0, src1Stride2, pSrc2, src2Stride0, src2Stride2, pDst, len, count);
        }

        #endregion

        #region ippi
        /// <summary>
        /// 类型转换8U->32f
        /// </summary>
        /// <param name="pSrc">原图指针</param>
        /// <param name="srcStep">原图矩阵每行所占内存字节数</param>
        /// <param name="pDst">原图矩阵目标图矩阵的指针</param>
        /// <param name="dstStep">目校矩阵每行所占内存字节数</param>
        /// <param name="roiSize">输入输出矩阵默认行列</param>
        public unsafe void Convert_8u32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            ippi.ippiConvert_8u32f_C1R((Ipp8u*)pSrc, srcStep, (Ipp32f*)pDst, dstStep, roiSize);
        }

        /// <summary>
        /// 32f -> 32f
        /// </summary>
        /// <param name="pSrc">原图指针</param>
        /// <param name="srcStep">原图矩阵每行所占内存字节数</param>
        /// <param name="pDst">原图矩阵目标图矩阵的指针</param>
        /// <param name="dstStep">目校矩阵每行所占内存字节数</param>
        /// <param name="roiSize">输入输出矩阵默认行列</param>
        public unsafe void Copy_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            ippi.ippiCopy_32f_C1R((Ipp32f*)pSrc, srcStep, (Ipp32f*)pDst, dstStep, roiSize);
        }
        #region ippiConvert_32f8u_C1R
        /// <summary>
        /// THis function converts pixel values of the source image ROI from Ipp32f ot Ipp8u data type with specified rounding mode roundMode 
        /// </summary>
        /// <param name="srcPtr">Pointer to the source image ROI</param>
        /// <param name="srcStep">源图像矩阵的每一行包含的字节数.</param>
        /// <param name="dstPtr">Pointer to the destination image ROI.</param>
        /// <param name="dstStep">目标图像矩阵的每一行包含的字节数.</param>
        /// <param name="roiSize">Size of the source image ROI in pixels.roiWidth = roiSize.width; // ROI大小，以像素为单位. roiHeight = roiSize.height;  </param>
        /// <param name="roundMode">Rounding mode,ippRndFinancial:If the integral part is odd,round outward. Otherwise, round inward,ippRndZero:Truncate the value by discarding the fractional bits,ippRndNear:Round to the nearest integer</param>
        /// <returns></returns>
        /// <remarks>
        /// It is recommended to use ippRndFinancial as a rounding mode.
        /// Ipp8u data type range is 0...255. If the source pixel value is not within that range, it is clamped to 0 or to 255 correspondingly.值超出uint8范围时的处理方式
        /// The function returns an error in the following cases:一旦出现以下情况函数会报错退出
        /// if the value of rounding mode roundMode is not equal to or more than 0,the size of the image ROI (roiWidth or roiHeight) is less than 1  pixel
        /// if the image step nImageStep is less than the ROI width
        /// if the pointers to source or destination images, and image matrix step are NULL  or unaligned
        /// 如果源图像矩阵或目标图像矩阵的每一行的字节数为负，则函数将执行“从下到上(mirror vertically)”的图像处理
        /// </remarks>
        public unsafe IppStatus Convert_32f8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, IppRoundMode roundMode)
        {
            // Values outside 0 to 255 are clamped, and roundMode decides how fractions are
            // rounded.
            return ippi.ippiConvert_32f8u_C1R((Ipp32f*)pSrc, srcStep, (Ipp8u*)pDst, dstStep, roiSize, roundMode);
        }
        #endregion

        #region filterGaussCoronal_32f

        #region 空间域转频率域

        public void FilterGaussGetBufferSize_32f_C1R(IppiSize roiSize, int kernalSize, out int pBufferSize)
        {
            Alsaren.ipp.ippcv.ippiFilterGaussGetBufferSize_32f_C1R(roiSize, kernalSize, out pBufferSize);
        }
        #endregion

        #region transection_3x3  、 transection_5x5 、 transection_7x7
        /// <summary>
        /// 复制带宽
        /// </summary>
        /// <param name="pSrc">指向源图像的指针</param>
        /// <param name="srcStep">源图像宽度</param>
        /// <param name="srcRoiSize">定义指针行驶距离（大小）</param>
        /// <param name="pDst">指向目标ROI的指针</param>
        /// <param name="dstStep">指向目标图像的指针</param>
        /// <param name="dstRoiSize">目标ROI的尺寸（阴影和目标边界的总大小）</param>
        /// <param name="topBorderHeight">顶部阴影部分的高度（以像素为单位）</param>
        /// <param name="leftBorderWidth">阴影的左边部分的宽度（以像素为单位）</param>
        public unsafe void CopyWrapBorder_32s_C1R(IntPtr pSrc, int srcStep, IppiSize srcRoiSize, IntPtr pDst, int dstStep, IppiSize dstRoiSize, int topBorderHeight, int leftBorderWidth)
        {
            ippi.ippiCopyWrapBorder_32s_C1R((Ipp32s*)pSrc, srcStep, srcRoiSize, (Ipp32s*)pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth);
        }
        #endregion

        #region 小波分解与重建
        /// <summary>
        /// 初始化并分配Wavelet分解和重建内存
        /// </summary>
        /// <param name="pSpecInv">返回初始化Wavelet重建结构的地址(指向小波重构结构的指针)</param>
        /// <param name="pTapsLow">指针指向32f格式的低频滤波器系数数组</param>
        /// <param name="lenLow">低频滤波器系数数组长度</param>
        /// <param name="anchorLow">低频滤波器的锚点值(以系数的位置表示)</param>
        /// <param name="pTapsHigh">指针指向32f格式的高频滤波器系数数组</param>
        /// <param name="lenHigh">高频滤波器系数数组长度</param>
        /// <param name="anchorHigh">高频滤波器的锚点值</param>
        public unsafe void WTInvInitAlloc_32f_C1R(out IntPtr pSpec, float[] pTapsLow, int lenLow, int anchorLow, float[] pTapsHigh, int lenHigh, int anchorHigh)
        {
            // The tap arrays are pinned only while init runs.
            fixed (float* _low = pTapsLow, _high = pTapsHigh)
            {
                ippi.ippiWTInvInitAlloc_32f_C1R(out pSpec, _low, lenLow, anchorLow, _high, lenHigh, anchorHigh);
            }
        }
        /// <summary>
        /// 初始化并分配Wavelet分解和重建内存
        /// </summary>
        /// <param name="pSpecInv">返回初始化Wavelet重建结构的地址(指向小波重构结构的指针)</param>
        /// <param name="pTapsLow">指针指向32f格式的低频滤波器系数数组</param>
        /// <param name="lenLow">低频滤波器系数数组长度</param>
        /// <param name="anchorLow">低频滤波器的锚点值(以系数的位置表示)</param>
        /// <param name="pTapsHigh">指针指向32f格式的高频滤波器系数数组</param>
        /// <param name="lenHigh">高频滤波器系数数组长度</param>
        /// <param name="anchorHigh">高频滤波器的锚点值</param>
        public unsafe void WTInvInitAlloc_32f_C1R(out IntPtr pSpec, IntPtr pTapsLow, int lenLow, int anchorLow, IntPtr pTapsHigh, int lenHigh, int anchorHigh)
        {
            ippi.ippiWTInvInitAlloc_32f_C1R(out pSpec, (Ipp32f*)pTapsLow, lenLow, anchorLow, (Ipp32f*)pTapsHigh, lenHigh, anchorHigh);
        }

        /// <summary>
        /// 小波重建的缓冲区大小(ippiWTInvInitAlloc_32f_C1R返回内存大小)
        /// </summary>
        /// <param name="pSpec">带有在ippiWTInvAlloc_32f_C1R中分配的Wavelet重建结构的地址</param>
        /// <param name="pSize">返回小波分解内部缓冲区的大小</param>
        public void WTInvGetBufSize_C1R(IntPtr pSpec, out int pSize)
        {
            ippi.ippiWTInvGetBufSize_C1R(pSpec, out pSize);
        }

        /// <summary>
        /// 二维小波重建
        /// </summary>
        /// <param name="pApproxSrc">指向重建过程源近似子频带的指针</param>
        /// <param name="approxStep">源近似子带行之间的步长（以字节为单位）</param>
        /// <param name="pDetailXSrc">指向重建过程源详细子频带的指针</param>
        /// <param name="detailXStep">源详细子带行之间的步长（以字节为单位）</param>
        /// <param name="pDetailYSrc">指向重建过程的指针，该过程包含详细信息</param>
        /// <param name="detailYStep">以字节为单位，源详细子带行之间的步长</param>
        /// <param name="detailXYStep">以字节为单位，源详细信息子频带行之间的步长</param>
        /// <param name="srcRoiSize">输入ROI大小（以像素为单位）</param>
        /// <param name="pDst">指向目标图像ROI的指针</param>
        /// <param name="dstStep">目标图像中的步长（以字节为单位）</param>
        /// <param name="pSpec">指向小波重构结构的指针</param>
        /// <param name="pBuffer">指向内存缓冲区的指针</param>
        public unsafe void WTInv_32f_C1R(
            IntPtr pApproxSrc, int approxStep, 
            IntPtr pDetailXSrc, int detailXStep, 
            IntPtr pDetailYSrc, int detailYStep, 
            IntPtr pDetailXYSrc, int detailXYStep, 
            IppiSize srcRoiSize, 
            IntPtr pDst, 
            int dstStep,
            IntPtr pSpec, 
            IntPtr pBuffer)
        {
            // All four sub-bands share srcRoiSize. The destination is expected to be twice that
            // size in each direction.
            ippi.ippiWTInv_32f_C1R((Ipp32f*)pApproxSrc, approxStep,
                (Ipp32f*)pDetailXSrc, detailXStep, 
                (Ipp32f*)pDetailYSrc, detailYStep, 
                (Ipp32f*)pDetailXYSrc, detailXYStep, 
                srcRoiSize, 
                (Ipp32f*)pDst, 
                dstStep, pSpec, (Ipp8u*)pBuffer);
        }

        /// <summary>
        /// 声明内存释放指针（用于ippiWTInvInit_32f_C1R）
        /// </summary>
        /// <param name="pSpecInv">指向小波重构结构的指针</param>
        public void WTInvFree_32f_C1R(IntPtr pSpecInv)
        {
            ippi.ippiWTInvFree_32f_C1R(pSpecInv);
        }
        /// <summary>
        /// 初始化并分配Wavelet分解和重建内存(ippiWTFwd_32f_C1R的前置函数) 建立小波分解结构
        /// </summary>
        /// <param name="pSpec">返回初始化Wavelet分解结构的地址(指向小波分解结构的指针)</param>
        /// <param name="pTapsLow">指针指向32f格式的低频滤波器系数数组</param>
        /// <param name="lenLow">低频滤波器系数数组长度</param>
        /// <param name="anchorLow">低频滤波器的锚点值(以系数的位置表示)</param>
        /// <param name="pTapsHigh">指针指向32f格式的高频滤波器系数数组</param>
        /// <param name="lenHigh">高频滤波器系数数组长度</param>
        /// <param name="anchorHigh">高频滤波器的锚点值</param>
        /// <returns></returns>
        public unsafe void WTFwdInitAlloc_32f_C1R(out System.IntPtr pSpec, float[] pTapsLow, int lenLow, int anchorLow, float[] pTapsHigh, int lenHigh, int anchorHigh)
        {
            // Pinning covers only the init call.
            fixed (float* low = pTapsLow, high = pTapsHigh)
            {
                ippi.ippiWTFwdInitAlloc_32f_C1R(out pSpec, low, lenLow, anchorLow, high, lenHigh, anchorHigh);
            }
        }

        public unsafe void WTFwdInitAlloc_32f_C1R(out System.IntPtr pSpec, 
            System.IntPtr pTapsLow, int lenLow, int anchorLow, 
            System.IntPtr pTapsHigh, 
            int lenHigh, int anchorHigh)
        {
            ippi.ippiWTFwdInitAlloc_32f_C1R(out pSpec, 
                (Ipp32f*)pTapsLow, lenLow, anchorLow, 
                (Ipp32f*)pTapsHigh, 
                lenHigh, anchorHigh);
        }
        /// <summary>
        /// 小波分解的缓冲区大小(ippiWTFwdInitAlloc_32f_C1R返回内存大小)
        /// </summary>
        /// <param name="pSpec">指向小波分解结构的指针</param>
        /// <param name="pSize">返回小波分解内部缓冲区的大小</param>
        public void WTFwdGetBufSize_C1R(IntPtr pSpec, out int pSize)
        {
            ippi.ippiWTFwdGetBufSize_C1R(pSpec, out pSize);
        }

        /// <summary>
        /// 二维小波分解
        /// </summary>
        /// <param name="pSrc">指向二维小波分解过程源图像的指针</param>
        /// <param name="srcStep">源图像中的阶跃值（以字节为单位）</param>
        /// <param name="pApproxDst">指向近似子频带的指针</param>
        /// <param name="approxStep">近似子频带中阶跃（以字节为单位）</param>
        /// <param name="pDetailXDst">指向目标详细信息子频带的指针(高通高通)</param>
        /// <param name="detailXStep">目标详细子带中的步长（以字节为单位）</param>
        /// <param name="pDetailYDst">指向目标详细子带的指针(高通低通)</param>
        /// <param name="detailYStep">目标详细子带中的步长（以字节为单位）</param>
        /// <param name="pDetailXYDst">目标详细子带的指针（低通高通）</param>
        /// <param name="detailXyStep">目标详细子带中的步长（以字节为单位）</param>
        /// <param name="dstRoiSize">目标子频带的大小，以像素为单位</param>
        /// <param name="pSpec">指向小波分解结构的指针</param>
        /// <param name="pBuffer">指向内存缓冲区的指针</param>
        public unsafe void WTFwd_32f_C1R(
            IntPtr pSrc, int srcStep, 
            IntPtr pApproxDst, int approxStep, 
            IntPtr pDetailXDst, int detailXStep, 
            IntPtr pDetailYDst, int detailYStep, 
            IntPtr pDetailXYDst, int detailXyStep, 
            IppiSize dstRoiSize, 
            IntPtr pSpec, 
            IntPtr pBuffer)
        {
            // pSrc is passed as IntPtr directly, while the outputs are cast to float pointers. All
            // steps are in bytes.
            ippi.ippiWTFwd_32f_C1R(pSrc, srcStep, 
                (Ipp32f*)pApproxDst, approxStep, 
                (Ipp32f*)pDetailXDst, detailXStep, 
                (Ipp32f*)pDetailYDst, detailYStep, 
                (Ipp32f*)pDetailXYDst, detailXyStep, 
                dstRoiSize, pSpec, (Ipp8u*)pBuffer);
        }

        #endregion

        #region filterBorder_9f
        /// <summary>
        /// 复制常数边框
        /// </summary>
        /// <param name="pSrc">指向源图像的指针</param>
        /// <param name="srcStep">以字节为单位的图像宽度</param>
        /// <param name="srcRoiSize">指针行驶距离</param>
        /// <param name="pDst">指向目标ROI的指针</param>
        /// <param name="dstStep">图像宽度</param>
        /// <param name="dstRoiSize">目标ROI的大小</param>
        /// <param name="topBorderHeight">边界高度上方</param>
        /// <param name="leftBorderWidth">左边界宽度</param>
        /// <param name="value">新选取边界的填充</param>
        public unsafe void CopyConstBorder_32f_C1R(IntPtr pSrc, int srcStep, IppiSize srcRoiSize, IntPtr pDst, int dstStep, IppiSize dstRoiSize, int topBorderHeight, int leftBorderWidth, int value)
        {
            ippi.ippiCopyConstBorder_32f_C1R((Ipp32f*)pSrc, srcStep, srcRoiSize, (Ipp32f*)pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth, value);
        }
        #endregion

        #region WindowCoronal_9x9
        #region ippiFilterGauss_32f_C1R调用 

        /// <summary>
        /// 高斯型椭球 (9x9模板)
        /// </summary>
        /// <param name="pSrc">指向源图像的指针</param>
        /// <param name="srcStep">源图像的阶跃值（字节）</param>
        /// <param name="pDst">指向输出到目标图像的指针</param>
        /// <param name="dstStep">目标图像中的阶跃值（字节）</param>
        /// <param name="roiSize">目标图像ROI大小（像素）</param>
        /// <param name="borderType">型号选择ippBorderConst ippBorderRepl etc.</param>
        /// <param name="KernelSize">内核大小 ，已经默认推荐大小范围3 4 5 6 7 9 11 13 15 21 27 31 41 51</param>
        /// <param name="sigma">标准相关系数，已经默认推荐大小范围3 4 5 6 7 9 11 13 15 21 27 31 41 51</param>
        /// <param name="borderValue">边缘填充值</param>
        /// <param name="pBuffer">Buffer to store  intermediate data from FilterGauss</param>
        public unsafe void FilterGaussBorder_32f_C1R(IntPtr pSrc, int srcStep, 
            IntPtr pDst, int dstStep, 
            IppiSize roiSize, 
            int KernelSize, 
            float sigma,
            IppiBorderType borderType, 
            float borderValue, 
            IntPtr pBuffer)
        {
            Alsaren.ipp.ippcv.ippiFilterGaussBorder_32f_C1R((Ipp32f*)pSrc, srcStep, (Ipp32f*)pDst, dstStep, roiSize, KernelSize, sigma, borderType, borderValue, (Ipp8u*)pBuffer);
        }

        #endregion
        #region ippiCopyReplicateBorder_9f
        /// <summary>
        /// 复制边框边界
        /// </summary>
        /// <param name="pSrc">指向源图像的指针</param>
        /// <param name="srcStep">以字节为单位的图像宽度</param>
        /// <param name="srcRoiSize">指针行驶距离</param>
        /// <param name="pDst">指向目标ROI的指针</param>
        /// <param name="dstStep">图像宽度</param>
        /// <param name="dstRoiSize">目标ROI的大小</param>
        /// <param name="topBorderHeight">边界高度上方</param>
        /// <param name="leftBorderWidth">左边界宽度</param>
        public unsafe void CopyReplicateBorder_32f_C1R(IntPtr pSrc, int srcStep, IppiSize srcRoiSize, IntPtr pDst, int dstStep, IppiSize dstRoiSize, int topBorderHeight, int leftBorderWidth)
        {
            ippi.ippiCopyReplicateBorder_32f_C1R((Ipp32f*)pSrc, srcStep, srcRoiSize, (Ipp32f*)pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth);
        }
        #endregion
        #region ippiWTFwdFree_32f_C1R
        /// <summary>
        /// 释放Wavelet分解结构地址所指向的内存区域
        /// </summary>
        /// <param name="pSpec">指向Wavelet分解结构的指针</param>
        public void WTFwdFree_32f_C1R(IntPtr pSpec)
        {
            ippi.ippiWTFwdFree_32f_C1R(pSpec);
        }
        #endregion

        #region ippiFilterGauss_32f_C1R调用 
        /// <summary>
        /// 高斯型椭球 (9x9模板)
        /// </summary>
        /// <param name="pSrc">指向源图像的指针</param>
        /// <param name="srcStep">源图像的阶跃值（字节）</param>
        /// <param name="pDst">指向输出到目标图像的指针</param>
        /// <param name="dstStep">目标图像中的阶跃值（字节）</param>
        /// <param name="roiSize">目标图像ROI大小（像素）</param>
        /// <param name="mask">图像掩模的大小，ippMskSizeX= 3、5、7、9或其他</param>
        public unsafe void FilterGauss_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, IppiMaskSize mask)
        {
            ippi.ippiFilterGauss_32f_C1R((Ipp32f*)pSrc, srcStep, (Ipp32f*)pDst, dstStep, roiSize, mask);
        }
        #endregion

        #endregion

        #region Threshold
        /// <summary>
        /// 非常数和视图数和视图值(通道内进行原地阈值比较)
        /// </summary>
        /// <param name="pSrcDst">指向源和目标图像的指针</param>
        /// <param name="srcDstStep">源和目标图像中的阶跃值（字节）</param>
        /// <param name="roiSize">阈值比较ROI大小</param>
        /// <param name="thresholdLT">低于阈值</param>
        /// <param name="valueLT">当低于阈值时替换像素值</param>
        /// <param name="thresholdGT">高于阈值</param>
        /// <param name="valueGT">当像素值超过阈值时替换</param>
        /// <returns></returns>
        public unsafe IppStatus Threshold_LTValGTVal_32f_C1IR(IntPtr pSrcDst, int srcDstStep, IppiSize roiSize, float thresholdLT, float valueLT, float thresholdGT, float valueGT)
        {
            return ippi.ippiThreshold_LTValGTVal_32f_C1IR((Ipp32f*)pSrcDst, srcDstStep, roiSize, thresholdLT, valueLT, thresholdGT, valueGT);
        }
        #endregion

        #region ippiFilterBilateral


        /// <summary>
        /// 获取双边滤波器的临时缓冲区的大小
        /// 备注：在处理一幅图像之前，应调用此函数，以获取临时缓冲区的大小，该缓冲区用于存储双边过滤器的计算结果。分配内存时，请考虑到使用clearPadding参数的值需要四个像素才能存储临时结果。
        /// </summary>
        /// <param name="filter">类型执行的双边滤波器类型支持ippiFilterBilateralGauss</param>
        /// <param name="maxDstRoiSize"> 目标ROI的最大尺寸</param>
        /// <param name="maxKernelSize">该内核的最大大小</param>
        /// <param name="pBufferSize">返回临时缓冲区的大小（字节）</param>
        public void FilterBilateralGetBufSize_8u_C1R(IppiFilterBilateralType filter, IppiSize maxDstRoiSize, IppiSize maxKernelSize, out int pBufferSize)
        {
            ippi.ippiFilterBilateralGetBufSize_8u_C1R(filter, maxDstRoiSize, maxKernelSize, out pBufferSize);
        }
        /// <summary> 
        /// 初始化双边滤波器的滤镜规格结构。
        /// </summary>
        /// <param name="filter">类型执行的双边滤波器类型支持ippiFilterBilateralGauss</param>
        /// <param name="maxKernelSize">该内核的最大大小</param>
        /// <param name="valSquareSigma">垂直于给定图像采样点的方向上运动的高斯函数的标准偏差</param>
        /// <param name="posSquareSigma">在相同权重的点上运动的高斯函数的标准偏差</param>
        /// <param name="stepInKernel">核中步间的最大值</param>
        /// <param name="pSpec">指向滤镜结构指针</param>
        public void FilterBilateralInit_8u_C1R(IppiFilterBilateralType filter, IppiSize maxKernelSize, float valSquareSigma, float posSquareSigma, int stepInKernel, IntPtr pSpec)
        {
            ippi.ippiFilterBilateralInit_8u_C1R(filter, maxKernelSize, valSquareSigma, posSquareSigma, stepInKernel, pSpec);
        }
        /// <summary>
        /// 使用任意内核执行双边滤波器操作
        /// </summary>
        /// <param name="pSrc">指向源ROI的指针</param>
        /// <param name="srcStep">源图像宽度</param>
        /// <param name="pDst">指向目标ROI的指针</param>
        /// <param name="dstStep">指向目标图像的指针</param>
        /// <param name="dstRoiSize">目标ROI的大小</param>
        /// <param name="kernelSize">内核大小</param>
        /// <param name="pSpec">指向内存过滤器结构的指针</param>
        public unsafe void FilterBilateral_8u_C1R(IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            IppiSize dstRoiSize,
            IppiSize kernelSize,
            IntPtr pSpec)
        {
            ippi.ippiFilterBilateral_8u_C1R(
                (Ipp8u*)pSrc, srcStep
                , (Ipp8u*)pDst, dstStep, dstRoiSize, kernelSize, pSpec);
        }
        #endregion

        #region ippiNorm 绝对差范数
        /// <summary>
        /// 图像像素值L1 norm的相对误差(绝对差范数)
        /// 平均相对误差 |Amn-Bmn|/Amn
        /// </summary>
        /// <param name="pSrcDst">基准图像，值矩阵指针</param>
        /// <param name="src1Step">基准图像矩阵每行所占内存字节数</param>
        /// <param name="pSrc2">待处理图像，值矩阵指针</param>
        /// <param name="src2Step">待处理图像矩阵每行所占内存字节数</param>
        /// <param name="roiSize">数据反应者函数处理的ROI图像大小</param>
        /// <param name="pValue">返回L1范数中的相对误差值</param>
        public unsafe void NormRel_L1_8u_C1R(IntPtr pSrcDst, int src1Step, IntPtr pSrc2, int src2Step, IppiSize roiSize, out double pValue)
        {
            ippi.ippiNormRel_L1_8u_C1R((Ipp8u*)pSrcDst, src1Step, (Ipp8u*)pSrc2, src2Step, roiSize, out pValue);
        }
        #endregion

        #region malloc

        #region malloc_32f_C1 分配实数型指针
        /// <summary>
        /// 分配实数型指针
        /// 备注：该函数为(x,y...)N维图像每个channel分配实数指针，指针长度为剔除附加字节数，大于等于x*y
        /// 附加长度为 (x*y-附加内存)/x
        /// 前置函数：后置函数 ippiFree
        /// </summary>
        /// <param name="widthPixels">目标行长度</param>
        /// <param name="heightPixels">目标列长度</param>
        /// <param name="pStepBytes">附加字节数组</param>
        /// <returns></returns>
        public unsafe FloatPtr Malloc_32f_C1(int widthPixels, int heightPixels, out int pStepBytes)
        {
            // pStepBytes receives the padded row length in bytes, which is at least width * 4. A
            // width of 100 floats needs 400 bytes, and the step may be larger for alignment.
            // Memory must be released with ippiFree.
            return new FloatPtr(ippi.ippiMalloc_32f_C1(widthPixels, heightPixels, out pStepBytes));
        }
        /// <summary>
        /// 计算32f格式的标准偏差,自动计算均值
        /// </summary>
        /// <param name="pSrc">指向源图像的指针</param>
        /// <param name="srcStep">源图像中的阶跃值（以字节为单位）</param>
        /// <param name="roiSize">源图像ROI大小（以像素为单位）。图像强度，大小为roiSize.width x roiSize.height</param>
        /// <param name="pMean">返回计算出的均值</param>
        /// <param name="pStdDev">返回的标准方差</param>
        public unsafe void Mean_StdDev_32f_C1R(IntPtr pSrc, int srcStep, IppiSize roiSize, out double pMean, out double pStdDev)
        {
            Alsaren.ipp.ippcv.ippiMean_StdDev_32f_C1R((Ipp32f*)pSrc, srcStep, roiSize, out pMean, out pStdDev);
        }
        #endregion

        #region 加减乘除和带系数乘除32f 对应于ippsAdd_32f_I(在原矩阵上操作)
        #region 辅助
        /// <summary>
        /// 添加的32位浮动图像;
        /// __</summary>
        /// <param name="pSrc">待处理源图像的指针</param>
        /// <param name="srcStep">以字节为单位的图像宽度</param>
        /// <param name="pSrcDst">源和目标图像的指针</param>
        /// <param name="srcDstStep">源和目标图像阶跃值（以字节为单位）</param>
        /// <param name="roiSize">操作图像ROI的大小</param>
        public unsafe void Add_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            ippi.ippiAdd_32f_C1IR((Ipp32f*)pSrc, srcStep, (Ipp32f*)pSrcDst, srcDstStep, roiSize);
        }
        /// <summary>
        /// 通过标量对列表进行浮点实数除法结果存入源和目标图像中
        /// </summary>
        /// <param name="value">浮点除数</param>
        /// <param name="pSrcDst">指向输入和输出图像的指针</param>
        /// <param name="srcDstStep">源和目标的阶跃值（以字节为单位）</param>
        /// <param name="roiSize">操作图像ROI的大小</param>
        public unsafe void DivC_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            ippi.ippiDivC_32f_C1IR(value, (Ipp32f*)pSrcDst, srcDstStep, roiSize);
        }
        /// <summary>
        /// 阈值
        /// </summary>
        /// <param name="pSrcDst">指向源和目标的指针</param>
        /// <param name="srcDstStep">源和目标的阶跃值（字节）</param>
        /// <param name="roiSize">操作图像ROI的大小</param>
        /// <param name="threshold">值阈值</param>
        public unsafe void Threshold_LT_32f_C1IR(IntPtr pSrcDst, int srcDstStep, IppiSize roiSize, float threshold)
        {
            ippi.ippiThreshold_LT_32f_C1IR((Ipp32f*)pSrcDst, srcDstStep, roiSize, threshold);
        }
        /// <summary>
        /// 两个32位浮动图像的逐像素除法
        /// </summary>
        /// <param name="pSrc1">指向除数图像的指针</param>
        /// <param name="src1Step">除数图像中的阶跃值（以字节为单位）</param>
        /// <param name="pSrc2">指向被除数图像的指针</param>
        /// <param name="src2Step">被除数图像中的步长（以字节为单位）</param>
        /// <param name="pDst">指向结果图像的指针</param>
        /// <param name="dstStep">结果图像中的步长（以字节为单位）</param>
        /// <param name="roiSize">操作图像ROI的大小</param>
        public unsafe void Div_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            ippi.ippiDiv_32f_C1R((Ipp32f*)pSrc1, src1Step, (Ipp32f*)pSrc2, src2Step, (Ipp32f*)pDst, dstStep, roiSize);
        }
        /// <summary>
        /// 将32位浮点像素值分配给图像
        /// </summary>
        /// <param name="value">赋值指针</param>
        /// <param name="pDst">结果图像的指针</param>
        /// <param name="dstStep">结果图像中的阶跃值（以字节为单位）</param>
        /// <param name="roiSize">操作图像ROI的大小</param>
        public unsafe IppStatus Set_32f_C1R(float value, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            return ippi.ippiSet_32f_C1R(value, (Ipp32f*)pDst, dstStep, roiSize);
        }
        /// <summary>
        /// 32位浮动图像的逐像素减法
        /// </summary>
        /// <param name="pSrc1">指向被减数图像的指针</param>
        /// <param name="src1Step">被减数图像中的阶跃值（以字节为单位）</param>
        /// <param name="pSrc2">指向减法图像的指针</param>
        /// <param name="src2Step">减法图像中的阶跃值（以字节为单位）</param>
        /// <param name="pDst">指向结果图像的指针</param>
        /// <param name="dstStep">结果图像中的步长（以字节为单位）</param>
        /// <param name="roiSize">操作图像ROI的大小</param>
        public unsafe IppStatus Sub_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            return ippi.ippiSub_32f_C1R((Ipp32f*)pSrc1, src1Step, (Ipp32f*)pSrc2, src2Step, (Ipp32f*)pDst, dstStep, roiSize);
        }

        public unsafe void SubC_32f_C1R(IntPtr pSrc, int srcStep, float value, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            ippi.ippiSubC_32f_C1R((Ipp32f*)pSrc, srcStep, value, (Ipp32f*)pDst, dstStep, roiSize);
        }
        #endregion
        /// <summary>
        /// 将32位浮点图像添加到其平方图像中 __ 将32位浮动图像添加到其平方版本中
        /// </summary>
        /// <param name="pSrc">指向待平方图像的指针</param>
        /// <param name="srcStep">平方图像中的阶跃值（以字节为单位）</param>
        /// <param name="pSrcDst">指向平方和结果图像的指针</param>
        /// <param name="srcDstStep">平方图像和结果图像中的步长（以字节为单位）</param>
        /// <param name="roiSize">操作图像ROI的大小</param>
        public unsafe void AddSquare_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            Alsaren.ipp.ippcv.ippiAddSquare_32f_C1IR((Ipp32f*)pSrc, srcStep, (Ipp32f*)pSrcDst, srcDstStep, roiSize);
        }
        /// <summary>
        /// 逐像素图像乘法32F
        /// </summary>
        /// <param name="pSrc1">乘数图像指针</param>
        /// <param name="src1Step">乘数图像中的阶跃值（以字节为单位）</param>
        /// <param name="pSrc2">被乘图像的指针</param>
        /// <param name="src2Step">被乘图像中的步长（以字节为单位）</param>
        /// <param name="pDst">指向结果图像的指针</param>
        /// <param name="dstStep">结果图像中的步长（以字节为单位）</param>
        /// <param name="roiSize">操作图像ROI的大小</param>
        public unsafe IppStatus  Mul_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
          return ippi.ippiMul_32f_C1R((Ipp32f*)pSrc1, src1Step, (Ipp32f*)pSrc2, src2Step, (Ipp32f*)pDst, dstStep, roiSize);
        }
        /// <summary>
        /// 用常数值来增加浮点图像的参考C图像
        /// </summary>
        /// <param name="pSrc">指向待处理图像的指针</param>
        /// <param name="srcStep">待处理图像中的阶跃值（以字节为单位）</param>
        /// <param name="value">唱书数值</param>
        /// <param name="pDst">指向结果图像的指针</param>
        /// <param name="dstStep">结果图像中的步长（以字节为单位）</param>
        /// <param name="roiSize">操作图像ROI的大小</param>
        public unsafe IppStatus MulC_32f_C1R(float value, IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            // The wrapper takes value first, but the library call expects it after the source
            // pointer. The arguments are reordered here.
            return ippi.ippiMulC_32f_C1R((Ipp32f*)pSrc, srcStep, value, (Ipp32f*)pDst, dstStep, roiSize);
        }
        /// <summary>
        /// 乘以到位32f值                                  /// 用常数值乘以浮动图像中的每个像素
        /// </summary>
        /// <param name="value">乘数</param>
        /// <param name="pSrcDst">指向源和目标图像的指针</param>
        /// <param name="srcDstStep">源和目标图像中的阶跃值（字节）</param>
        /// <param name="roiSize">操作图像ROI的大小</param>
        public unsafe IppStatus MulC_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            return ippi.ippiMulC_32f_C1IR(value, (Ipp32f*)pSrcDst, srcDstStep, roiSize);
        }
        /// <summary>
        /// 通过常数值来增加浮点图像
        /// </summary>
        /// <param name="value">添加值</param>
        /// <param name="pSrcDst">指向输入和输出图像的指针</param>
        /// <param name="srcDstStep">输入和输出图像中的阶跃值（以字节为单位）</param>
        /// <param name="roiSize">操作图像ROI的大小</param>
        public unsafe IppStatus AddC_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            return ippi.ippiAddC_32f_C1IR(value, (Ipp32f*)pSrcDst, srcDstStep, roiSize);
        }
        /// <summary>
        /// 通过常数值减去浮点图像
        /// </summary>
        /// <param name="value">减法值</param>
        /// <param name="pSrcDst">指向源和目标图像的指针</param>
        /// <param name="srcDstStep">以字节为单位的步长</param>
        /// <param name="roiSize">操作图像ROI的大小</param>
        /// <returns></returns>
        public unsafe IppStatus SubC_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            return ippi.ippiSubC_32f_C1IR(value, (Ipp32f*)pSrcDst, srcDstStep, roiSize);
        }
        #region 系数和左右
        /// <summary>
        /// 对32位浮动图像进行非常数因子的成对和到位阈值处理
        /// </summary>
        /// <param name="pSrc">指向图像的指针</param>
        /// <param name="srcStep">待处理图像的阶跃值（以字节为单位）</param>
        /// <param name="pDst">指向结果图像的指针</param>
        /// <param name="dstStep">目标图像的阶跃值（以字节为单位）</param>
        /// <param name="roiSize">操作图像ROI的大小</param>
        /// <param name="thresholdLT">低于阈值</param>
        /// <param name="valueLT">当低于阈值时替换像素值</param>
        /// <param name="thresholdGT">高于阈值</param>
        /// <param name="valueGT">当像素值超过阈值时替换</param>
        /// <returns></returns>
        public unsafe IppStatus  Threshold_LTValGTVal_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, float thresholdLT, float valueLT, float thresholdGT, float valueGT)
        {
            return ippi.ippiThreshold_LTValGTVal_32f_C1R((Ipp32f*)pSrc, srcStep, (Ipp32f*)pDst, dstStep, roiSize, thresholdLT, valueLT, thresholdGT, valueGT);
        }
        #endregion

        /// <summary>
        /// 两个32位浮点图像逐像素相乘，结果存入源和目标图像中
        /// </summary>
        /// <param name="pSrc">指向乘数图像的指针</param>
        /// <param name="srcStep">乘数图像中的阶跃值（以字节为单位）</param>
        /// <param name="pSrcDest">指向源和目标图像的指针</param>
        /// <param name="srcDestStep">源和目标图像中的阶跃值（以字节为单位）</param>
        /// <param name="roiSize">操作图像ROI的大小</param>
        /// <returns></returns>
        public unsafe IppStatus Mul_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDest, int srcDestStep, IppiSize roiSize)
        {
            return ippi.ippiMul_32f_C1IR((Ipp32f*)pSrc, srcStep, (Ipp32f*)pSrcDest, srcDestStep, roiSize);
        }
        /// <summary>
        /// 两个32位浮点图像逐像素相加
        /// </summary>
        /// <param name="pSrc1">指向第一个源图像的指针</param>
        /// <param name="src1Step">第一个源图像中的阶跃值（以字节为单位）</param>
        /// <param name="pSrc2">指向第二个源图像的指针</param>
        /// <param name="src2Step">第二个源图像中的阶跃值（以字节为单位）</param>
        /// <param name="pDst">指向结果图像的指针</param>
        /// <param name="dstStep">结果图像中的步长（以字节为单位）</param>
        /// <param name="roiSize">操作图像ROI的大小</param>
        /// <returns></returns>
        public unsafe IppStatus Add_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            return ippi.ippiAdd_32f_C1R((Ipp32f*)pSrc1, src1Step, (Ipp32f*)pSrc2, src2Step, (Ipp32f*)pDst, dstStep, roiSize);
        }
        /// <summary>
        /// 两个32位浮点图像逐像素相减，结果存入源和目标图像中
        /// </summary>
        /// <param name="pSrc">指向减数图像的指针</param>
        /// <param name="srcStep">减数图像中的阶跃值（以字节为单位）</param>
        /// <param name="pSrcDst">指向源和目标图像的指针</param>
        /// <param name="srcDstStep">源和目标图像中的阶跃值（以字节为单位）</param>
        /// <param name="roiSize">操作图像ROI的大小</param>
        /// <returns></returns>
        public unsafe IppStatus Sub_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            return ippi.ippiSub_32f_C1IR((Ipp32f*)pSrc, srcStep, (Ipp32f*)pSrcDst, srcDstStep, roiSize);
        }
        /// <summary>
        /// 两个32位浮点图像逐像素相除，结果存入源和目标图像中
        /// </summary>
        /// <param name="pSrc">指向除数图像的指针</param>
        /// <param name="srcStep">除数图像中的阶跃值（以字节为单位）</param>
        /// <param name="pSrcDst">指向源和目标图像的指针</param>
        /// <param name="srcDstStep">源和目标图像中的阶跃值（以字节为单位）</param>
        /// <param name="roiSize">操作图像ROI的大小</param>
        /// <returns></returns>
        public unsafe IppStatus Div_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            return ippi.ippiDiv_32f_C1IR((Ipp32f*)pSrc, srcStep, (Ipp32f*)pSrcDst, srcDstStep, roiSize);
        }
        /// <summary>
        /// 复制8位单通道图像
        /// </summary>
        /// <param name="pSrc">指向源图像的指针</param>
        /// <param name="srcStep">源图像中的阶跃值（以字节为单位）</param>
        /// <param name="pSrcDst">指向目标图像的指针</param>
        /// <param name="srcDstStep">目标图像中的阶跃值（以字节为单位）</param>
        /// <param name="roiSize">操作图像ROI的大小</param>
        /// <returns></returns>
        public unsafe IppStatus Copy_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            return ippi.ippiCopy_8u_C1R((Ipp8u*)pSrc, srcStep, (Ipp8u*)pSrcDst, srcDstStep, roiSize);
        }
        /// <summary>
        /// 复制8位四通道图像
        /// </summary>
        /// <param name="pSrc">指向源图像的指针</param>
        /// <param name="srcStep">源图像中的阶跃值（以字节为单位）</param>
        /// <param name="pDst">指向目标图像的指针</param>
        /// <param name="dstStep">目标图像中的阶跃值（以字节为单位）</param>
        /// <param name="roiSize">操作图像ROI的大小</param>
        /// <returns></returns>
        public unsafe IppStatus Copy_8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            return ippi.ippiCopy_8u_C4R((Ipp8u*)pSrc, srcStep, (Ipp8u*)pDst, dstStep, roiSize);
        }
        /// <summary>
        /// 将两个32位浮点图像的逐像素乘积累加到目标图像
        /// </summary>
        /// <param name="pSrc1">指向第一个源图像的指针</param>
        /// <param name="src1Step">第一个源图像中的阶跃值（以字节为单位）</param>
        /// <param name="pSrc2">指向第二个源图像的指针</param>
        /// <param name="src2Step">第二个源图像中的阶跃值（以字节为单位）</param>
        /// <param name="pSrcDst">指向累加结果图像的指针</param>
        /// <param name="srcDstStep">累加结果图像中的阶跃值（以字节为单位）</param>
        /// <param name="roiSize">操作图像ROI的大小</param>
        /// <returns></returns>
        public unsafe IppStatus AddProduct_32f_C1IR(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            return Alsaren.ipp.ippcv.ippiAddProduct_32f_C1IR((Ipp32f*)pSrc1, src1Step, (Ipp32f*)pSrc2, src2Step, (Ipp32f*)pSrcDst, srcDstStep, roiSize);
        }
        #endregion

        #region malloc_8u_C1
        /// <summary>
        /// 分配字节型指针
        /// 备注：该函数为(x,y...)N维图像每个channel分配实数指针，指针长度为剔除附加字节数，大于等于x*y
        /// 附加长度为 (x*y-附加内存)/x
        /// 前置函数：后置函数 ippiFree
        /// </summary>
        /// <param name="widthPixels">目标行长度</param>
        /// <param name="heightPixels">目标列长度</param>
        /// <param name="pStepBytes">附加字节数组</param>
        /// <returns></returns>
        public unsafe BytePtr Malloc_8u_C1(int widthPixels, int heightPixels, out int pStepBytes)
        {
            // pStepBytes is at least widthPixels bytes and may include alignment padding. Free
            // with ippiFree.
            return new BytePtr(ippi.ippiMalloc_8u_C1((int)widthPixels, (int)heightPixels, out pStepBytes));
        }
        #endregion
        #region 对应于ippsSqrt_32f
        /// <summary>
        /// 图像的开方运算
        /// </summary>
        /// <param name="pSrc">源图像指针</param>
        /// <param name="srcStep">原图矩阵每行所占内存字节数</param>
        /// <param name="pDst">目标图矩阵的指针</param>
        /// <param name="dstStep">目校矩阵每行所占内存字节数</param>
        /// <param name="roiSize">输入输出矩阵默认行列</param>
        /// <returns></returns>
        public unsafe IppStatus Sqrt_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            return ippi.ippiSqrt_32f_C1R((Ipp32f*)pSrc, srcStep, (Ipp32f*)pDst, dstStep, roiSize);
        }
        #endregion
        #endregion

        #region BGRToHLS_8u_C3P3R、BGRToHLS_8u_AC4P4R 系列
        /// <summary>
        /// This function converts pixel values of an image from the BGR color space to the HLS color space. The BGR components and HLS components are represented by 8-bit unsigned values.
        /// 此函数将图像的像素值从BGR颜色空间转换为HLS颜色空间。
        /// BGR分量和HLS分量由8位无符号值表示。
        /// </summary>
        /// <param name="pSrc">访问参数</param>
        /// <param name="srcStep">访问参数</param>
        /// <param name="pDst">访问参数</param>
        /// <param name="dstStep">访问参数</param>
        /// <param name="roiSize">访问参数</param>
        /// <returns></returns>
        public IppStatus BGRToHLS_8u_C3P3R(IntPtr pSrc, int srcStep, 
            IntPtr[] pDst,
            int dstStep, 
            IppiSize roiSize)
        {
            return Alsaren.ipp.ippcc.ippiBGRToHLS_8u_C3P3R(pSrc, srcStep,pDst, dstStep, roiSize);
        }
        /// <summary>
        /// THis function deallocates an image memory.
        /// 该函数用于释放图像内存
        /// </summary>
        /// <param name="ptr">内存指针</param>
        public unsafe void ippiFree(IntPtr ptr)
        {
            // Only for memory from the ippi allocators above. Blocks from ippsMalloc use Free
            // instead.
            ippi.ippiFree(ptr.ToPointer());
        }

        /// <summary>
        /// THis function converts pixel values of an image from the BGR color space to the HLS color space. The BGR components and HLS components are represented by 8-bit unsigned values.
        /// 此函数将图像的像素值从BGR颜色空间转换为HLS颜色空间。
        /// BGR分量和HLS分量由8位无符号值表示。(与C版相比该版本多了分配内存)
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="srcStep"></param>
        /// <param name="pDst"></param>
        /// <param name="dstStep"></param>
        /// <param name="roiSize"></param>
        /// <returns></returns>
        public IppStatus BGRToHLS_8u_AC4P4R(IntPtr pSrc, int srcStep,
            IntPtr[] pDst,
            int dstStep,
            IppiSize roiSize)
        {
            return Alsaren.ipp.ippcc.ippiBGRToHLS_8u_AC4P4R(pSrc, srcStep,pDst, dstStep, roiSize);
        }
        #endregion

        #region HLSToBGR_8u_P3C3R 、HLSToBGR_8u_AP4C4R
        /// <summary>
        /// Converts pixel values from HLS to BGR24 and performs in place image processing operations.
        /// 将像素值从HLS转换为BGR24，并执行位处理操作
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="srcStep"></param>
        /// <param name="pDst"></param>
        /// <param name="dstStep"></param>
        /// <param name="roiSize"></param>
        /// <returns></returns>
        public IppStatus HLSToBGR_8u_P3C3R(IntPtr[] pSrc, int srcStep,
            IntPtr pDst,
            int dstStep,
            IppiSize roiSize)
        {
            return Alsaren.ipp.ippcc.ippiHLSToBGR_8u_P3C3R(pSrc,srcStep,pDst, dstStep,roiSize);
        }
        /// <summary>
        /// Converts pixel values from HLS to BGR24 and performs in place image processing operations.
        /// 将像素值从HLS转换为BGR24，并执行位处理操作
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="srcStep"></param>
        /// <param name="pDst"></param>
        /// <param name="dstStep"></param>
        /// <param name="roiSize"></param>
        /// <returns></returns>
        public IppStatus HLSToBGR_8u_AP4C4R(IntPtr[] pSrc, int srcStep,
            IntPtr pDst,
            int dstStep,
            IppiSize roiSize)
        {
            return Alsaren.ipp.ippcc.ippiHLSToBGR_8u_AP4C4R(pSrc, srcStep, pDst, dstStep, roiSize);
        }
        #endregion

        #region RGBToGray_8u_C3AC4R
        /// <summary>
        /// Converts pixel values from RGB to grayscale.
        /// RGBToGray_8u_AC4C1R 转换像素值从RGB到灰度
        /// AC4：4通道第四通道保持不变
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="srcStep"></param>
        /// <param name="pDst"></param>
        /// <param name="dstStep"></param>
        /// <param name="roiSize"></param>
        /// <returns></returns>
        public IppStatus RGBToGray_8u_AC4C1R(System.IntPtr pSrc, int srcStep,
            System.IntPtr pDst,
            int dstStep,
            IppiSize roiSize)
        {
            return Alsaren.ipp.ippcc.ippiRGBToGray_8u_AC4C1R(pSrc, srcStep, pDst, dstStep, roiSize);
        }
        #endregion

        #region ippiConv_32f_C1R
        /// <summary>
        /// 获取指定类型和目标类型，大小为源图像和内核的操作的临时缓冲区的大小
        /// </summary>
        /// <param name="src1Size">源图片ROI大小</param>
        /// <param name="src2Size">源图像ROI内核的大小</param>
        /// <param name="dataType">源1和源2和缓冲区的数据类型，可选ipp16s ipp16u ipp32s ipp32f ipp64f</param>
        /// <param name="numChannels">num通道数</param>
        /// <param name="algType">通过算法的类型完成计算 (fft stand Conv)</param>
        /// <param name="pBufferSize">用于存储图像处理功能中间结果输出的缓冲区size</param>
        /// <returns></returns>
        public IppStatus ConvGetBufferSize(IppiSize src1Size, IppiSize src2Size, IppDataType dataType, int numChannels , IppEnum algType, out int pBufferSize)
        {
            return ippi.ippiConvGetBufferSize(src1Size, src2Size, dataType, numChannels, algType, out pBufferSize);
        }
        /// <summary>
        /// 计算图像之间的32f 卷积运算
        /// </summary>
        /// <param name="pSrc1">指向源图像的指针</param>
        /// <param name="src1Step">第一个源图像的步幅（字节）</param>
        /// <param name="src1Size">源图像ROI的大小 （默认为 maskSize）</param>
        /// <param name="pSrc2">指向第二个源图像的指针</param>
        /// <param name="src2Step">第二源图像的步幅（字节）</param>
        /// <param name="src2Size">源图像ROI的大小 （默认为 maskSize）</param>
        /// <param name="pDst">指向目标图像的指针</param>
        /// <param name="dstStep">目标图像的步幅（字节）</param>
        /// <param name="algType">通过算法的类型完成计算 (fft stand Conv)</param>
        /// <param name="pBuffer">指向用于计算的临时内存的指针</param>
        /// <returns></returns>
        public unsafe IppStatus Conv_32f_C1R(IntPtr pSrc1, int src1Step, IppiSize src1Size, IntPtr pSrc2, int src2Step, IppiSize src2Size, IntPtr pDst, int dstStep, IppEnum algType, IntPtr pBuffer)
        {
            return ippi.ippiConv_32f_C1R((Ipp32f*)pSrc1, src1Step, src1Size, (Ipp32f*)pSrc2, src2Step, src2Size, (Ipp32f*)pDst, dstStep, algType, (Ipp8u*)pBuffer);
        }

        #endregion

        #region ippiTranspose_32f_C1R
        /// <summary>
        /// (转置)颠倒图像中线性数据的顺序
        /// </summary>
        /// <param name="pSrc">指向源图像的指针</param>
        /// <param name="srcStep">源图像中的阶跃值（以字节为单位）</param>
        /// <param name="pDst">指向目标图像的指针</param>
        /// <param name="dstStep">目标图像中的阶跃值（以字节为单位）</param>
        /// <param name="roiSize">矩阵的尺寸</param>
        /// <returns></returns>
        public unsafe IppStatus Transpose_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            return ippi.ippiTranspose_32f_C1R((Ipp32f*)pSrc, srcStep, (Ipp32f*)pDst, dstStep, roiSize);
        }
        /// <summary>
        /// (转置)颠倒图像中线性数据的顺序
        /// </summary>
        /// <param name="pSrc">指向源图像的指针</param>
        /// <param name="srcStep">源图像中的阶跃值（以字节为单位）</param>
        /// <param name="pDst">指向目标图像的指针</param>
        /// <param name="dstStep">目标图像中的阶跃值（以字节为单位）</param>
        /// <param name="roiSize">矩阵的尺寸；从目标矩阵转换到目标矩阵具有交换行列位置的关系</param>
        /// <returns></returns>
        public unsafe IppStatus Transpose_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            return ippi.ippiTranspose_8u_C1R((Ipp8u*)pSrc, srcStep, (Ipp8u*)pDst, dstStep, roiSize);
        }
        #endregion


        #region 均值滤波
        /// <summary>
        /// 均值滤波：卷积核元素全为1，结果除以核元素个数
        /// </summary>
        /// <param name="pDepth"></param>
        /// <param name="imgSize"></param>
        /// <param name="kerSize"></param>
        /// <returns></returns>
        public unsafe IppStatus MeanFilter_16u_3D(IntPtr pDepth, IppiSize imgSize, IppiSize kerSize )
        {
            // Two bytes per 16-bit pixel. The row step below is imgSize.width * step, so the
            // caller's buffer must have no row padding.
            int step = 2;

            int specSize, bufferSize;
            ushort[] border = new ushort[1] {
                0
            };

            // The kernel holds only ones. The divisor passed to init is the element count, so each
            // output is the neighbourhood mean. A 3x3 kernel divides the sum by 9.
            Ipp16s* kernel = ipps.ippsMalloc_16s(kerSize.width * kerSize.height);
            ipps.ippsSet_16s(1, kernel, kerSize.width * kerSize.height);
            // The size query must use the same kernel size, image size, data types and channel
            // count as the init and filter calls below. Otherwise the spec or buffer may be too
            // small.
            ippi.ippiFilterBorderGetSize(kerSize, imgSize,
                IppDataType.ipp16u,       //源矩阵数据类型
                IppDataType.ipp16s,       //内核矩阵数据类型
                1,                        //通道数
                &specSize, &bufferSize);  //返回缓冲区大小

            byte* buffer = ipps.ippsMalloc_8u(bufferSize);
            IppiFilterBorderSpec* pSpec = (IppiFilterBorderSpec*)ipps.ippsMalloc_8u(specSize);
            // The divisor is kerSize.height * kerSize.width, matching the all-ones kernel.
            // Rounding to nearest keeps results in the 16-bit unsigned range without bias from
            // truncation.
            ippi.ippiFilterBorderInit_16s(kernel, kerSize, 
                (int)(kerSize.height * kerSize.width),
                IppDataType.ipp16u, //源矩阵数据类型
                1,                  //通道数
                IppRoundMode.ippRndNear,//四舍五入
                pSpec);

            // Source and destination are the same pointer with the same step, so the depth image
            // is overwritten with its filtered version. The border mode is replicate, so the
            // border array's value is not used for the edge pixels.
            ippi.ippiFilterBorder_16u_C1R((Ipp16u*)pDepth, imgSize.width * step, 
                                     (Ipp16u*)pDepth, imgSize.width * step,
                                      imgSize, IppiBorderType.ippBorderRepl, 
                                      border, pSpec, buffer);

            // The buffer, kernel and spec all come from ippsMalloc and are freed here in any
            // order. The returned status is always ippStsNoErr regardless of the inner calls.
            ipps.ippsFree(buffer);
            ipps.ippsFree(kernel);
            ipps.ippsFree(pSpec);
            return IppStatus.ippStsNoErr;
        }

        #endregion

        #region 中值滤波：邻域越大，耗时越大。
        /// <summary>
        /// 中值滤波：邻域越大，耗时越大。
        /// </summary>
        /// <param name="pDepth"></param>
        /// <param name="imgSize"></param>
        /// <param name="kerSize"></param>
        /// <returns></returns>
        public unsafe IppStatus MeidanFilter_16u_3D(IntPtr pDepth, IppiSize imgSize, IppiSize kerSize)
        {
            // Each pixel is a 16-bit value, so a row of the caller's image is step * imgSize.width
            // bytes, e.g. 2 * 640 = 1280 bytes. The image must be tightly packed with no row
            // padding.
            int step = 2;
            // Half the kernel size, rounded down, is the border to pad on each side. A width of 5
            // or 4 gives 2 either way.
            int xOffset = kerSize.width >> 1;
            int yOffset = kerSize.height >> 1;
            // The mask is forced to an odd size so it has a centre pixel. An even request grows by
            // one: 4x6 becomes 5x7.
            IppiSize maskSize = new IppiSize((xOffset << 1) + 1, (yOffset << 1) + 1);
            // The padded copy is larger by one border on every side. For example, 640x480 with a
            // 5x5 mask gives 644x484.
            IppiSize roisize = new IppiSize(imgSize.width + xOffset * 2, imgSize.height + yOffset * 2);
            // ippsMalloc_16u counts elements, not bytes, so the size here is width * height of the
            // padded image.
            Ipp16u* roiDepth = ipps.ippsMalloc_16u(roisize.width * roisize.height);
            // The top and left border widths are passed as (yOffset, xOffset). This centres the
            // original image inside the padded copy and fills the margin by repeating edge pixels.
            ippi.ippiCopyReplicateBorder_16u_C1R((Ipp16u*)pDepth, step * imgSize.width, imgSize, roiDepth, step * roisize.width, roisize, yOffset, xOffset);

            int bufferSize = 0;
            // The buffer size is queried for the unpadded image size and the odd mask. These must
            // match the sizes passed to the median call below.
            ippi.ippiFilterMedianBorderGetBufferSize(imgSize, maskSize, IppDataType.ipp16u, 1, &bufferSize);
            byte* buffer = ipps.ippsMalloc_8u(bufferSize);
            // roiDepth is a typed 16-bit pointer, so this offset is in pixels, not bytes. It
            // points at the first real pixel inside the replicated margin. The result is written
            // back over pDepth, so the filter works in place from the caller's view.
            ippi.ippiFilterMedianBorder_16u_C1R(roiDepth + roisize.width * yOffset + xOffset, step * roisize.width, (Ipp16u*)pDepth, step * imgSize.width, imgSize, maskSize,IppiBorderType.ippBorderConst,0,buffer);
            // Both native blocks are released before returning. The method reports ippStsNoErr
            // whatever the inner calls returned.
            ipps.ippsFree(buffer);
            ipps.ippsFree(roiDepth);
            return IppStatus.ippStsNoErr;
        }

        #endregion

        #region 框型滤波器：卷积滤波器，核取值为1/n， 获取临时缓冲区大小
        /// <summary>
        /// 框型滤波器：卷积滤波器，核取值为1/n， 获取临时缓冲区大小
        /// </summary>
        /// <param name="roiSize">ROI大小目标图像</param>
        /// <param name="maskSize">掩膜大小邻域，指定为1x1，3x3，5x5，7x7，9x9或11x11。</param>
        /// <param name="dataType">图像数据类型</param>
        /// <param name="numChannels">图像通道数</param>
        /// <param name="pBufferSize">返回响应所需的缓冲区的大小。字节</param>
        /// <returns></returns>
        public IppStatus FilterBoxBorderGetBufferSize(IppiSize roiSize, IppiSize maskSize, IppDataType dataType, int numChannels, out int pBufferSize)
        {
            return ippi.ippiFilterBoxBorderGetBufferSize(roiSize, maskSize, dataType, numChannels, out pBufferSize);
        }
        /// <summary>
        /// 框型滤波器：卷积滤波器，核取值为1/n， 进行计算 
        /// </summary>
        /// <param name="pSrc">指向源图像的指针</param>
        /// <param name="srcStep">源图像中的阶跃值（以字节为单位）</param>
        /// <param name="pDst">指向目标图像的指针</param>
        /// <param name="dstStep">目标图像中的阶跃值（以字节为单位）</param>
        /// <param name="roiSize">ROI大小目标图像</param>
        /// <param name="maskSize">掩膜大小邻域，1x1，3x3，5x5，7x7，9x9或11x11。</param>
        /// <param name="border">参数borderType指定要使用的边框模式类型。</param>
        /// <param name="borderValue">边界像素值</param>
        /// <param name="pBuffer">用于计算的临时缓冲区</param>
        /// <returns></returns>
        public unsafe IppStatus   FilterBoxBorder_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, IppiSize  maskSize, IppiBorderType border, IntPtr borderValue, IntPtr  pBuffer)
        {
            return ippi.ippiFilterBoxBorder_32f_C1R((Ipp32f*)pSrc, srcStep, (Ipp32f*)pDst, dstStep, roiSize, maskSize, border, (Ipp32f*)borderValue, (Ipp8u*)pBuffer);
        }
        /// <summary>
        /// 框型滤波器：卷积滤波器，核取值为1/n， 获取临时缓冲区大小 
        /// </summary>
        /// <param name="pSrc">指向源图像的指针</param>
        /// <param name="srcStep">源图像中的阶跃值（以字节为单位）</param>
        /// <param name="pDst">指向目标图像的指针</param>
        /// <param name="dstStep">目标图像中的阶跃值（以字节为单位）</param>
        /// <param name="roiSize">ROI大小目标图像</param>
        /// <param name="maskSize">掩膜大小邻域，1x1，3x3，5x5，7x7，9x9或11x11。</param>
        /// <param name="border">参数borderType指定要使用的边框模式类型。</param>
        /// <param name="borderValue">边界像素值</param>
        /// <param name="pBuffer">用于计算的临时缓冲区</param>
        /// <returns></returns>
        public unsafe IppStatus FilterBoxBorder_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, IppiSize maskSize, IppiBorderType border, IntPtr borderValue, IntPtr pBuffer)
        {
            return ippi.ippiFilterBoxBorder_8u_C1R((Ipp8u*)pSrc, srcStep, (Ipp8u*)pDst, dstStep, roiSize, maskSize, border, (Ipp8u*)borderValue, (Ipp8u*)pBuffer);
        }
        /// <summary>
        /// 框型滤波器：卷积滤波器，核取值为1/n 
        /// 前置函数ippiFilterBoxBorderGetBufferSize
        /// 复合函数 ippiSet_32f_C1R ippiMalloc_32f_C1
        /// 后置函数 ippiFree
        /// </summary>
        /// <param name="pSrc">指向源图像的指针</param>
        /// <param name="srcStep">源图像中的阶跃值（以字节为单位）</param>
        /// <param name="pDst">指向目标图像的指针</param>
        /// <param name="dstStep">目标图像中的阶跃值（以字节为单位）</param>
        /// <param name="roiSize">ROI大小目标图像</param>
        /// <param name="maskSize">掩膜大小邻域，1x1，3x3，5x5，7x7，9x9或11x11。</param>
        /// <param name="border">参数borderType指定要使用的边框模式类型。</param>
        /// <returns></returns>
        public unsafe IppStatus  FilterBoxBorder_32f_C1R_3D(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, IppiSize  maskSize , IppiBorderType border)
        {
            IppStatus res = IppStatus.ippStsNoErr;
            int bufferSize;
            float bordValue = 0;
            // The buffer is sized for one 32-bit float channel, matching the filter call below.
            res = ippi.ippiFilterBoxBorderGetBufferSize(roiSize, maskSize, IppDataType.ipp32f, 1, out bufferSize);
            if (res == IppStatus.ippStsNoErr)
            {
                // The buffer lives only for this call, and bordValue is a local whose address
                // stays valid until the filter returns.
                byte* buffer = ipps.ippsMalloc_8u((int)bufferSize);
                res = ippi.ippiFilterBoxBorder_32f_C1R((Ipp32f*)pSrc, srcStep, (Ipp32f*)pDst, dstStep, roiSize, maskSize, border, &bordValue, buffer);
                ipps.ippsFree(buffer);
            }
            return res;
        }
        #endregion

        #region 高斯滤波器 -：高斯滤波器通过计算与模板的卷积对图像进行模糊处理
        /// <summary>
        /// 高斯滤波器 -：高斯滤波器通过计算与模板的卷积对图像进行模糊处理：用图像的邻域平均像素值取代图像中每个像素的值
        /// 备注：高斯核函数使用归一化的高斯函数的离散化版本。在模板中心对称；锚点是高斯函数的峰。按照高斯函数的分布系数，
        /// 离中心越近，卷积核取值越大。 计算均值和标准差，返回均值标准差
        /// 5*5 Max deviation = 0.000168622 The average absolute deviation = -2.9906e-005
        /// 7*7 Max deviation = 6.47399e-005 The average absolute deviation = 4.46524e-006 
        /// </summary>
        /// <param name="pSrc">输入信息流</param>
        /// <param name="srcStep">矩阵行所带有字节数，矩阵对齐之后</param>
        /// <param name="pDst">输入信息流</param>
        /// <param name="dstStep">矩阵行所带有字节数，矩阵对齐之后</param>
        /// <param name="imgSize">图像大小</param>
        /// <param name="fSigma">标准偏差系数</param>
        /// <param name="kerSize">核大小</param>
        /// <param name="borderValue">填充值</param>
        /// <returns></returns>
        public unsafe IppStatus FilterGaussianBorder_32f_C1R_3D(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize imgSize, float fSigma,int kerSize, float borderValue)
        {
            IppStatus res = IppStatus.ippStsNoErr;
            // The row step is computed as width * 4 bytes, one float per pixel. srcStep and
            // dstStep are not used, so both images must be unpadded: width 512 gives 2048 bytes.
            int step = imgSize.width * 4;
            byte* buffer;
            int bufferSize;
            IntPtr filterKernel;
            int filterKernelSize;
            // The spec size and work buffer size come from the same query. The kernel size, data
            // type and channel count must match the init call.
            res = Alsaren.ipp.ippcv.ippiFilterGaussianGetBufferSize(imgSize, kerSize, IppDataType.ipp32f, 1, &filterKernelSize, &bufferSize);
            if (res == IppStatus.ippStsNoErr)
            {
                buffer = ipps.ippsMalloc_8u((int)bufferSize);
                filterKernel = (IntPtr)ipps.ippsMalloc_8u((int)filterKernelSize);
                // Init fills filterKernel and may use buffer as scratch. The same buffer is then
                // reused as the filter's work buffer.
                res = Alsaren.ipp.ippcv.ippiFilterGaussianInit(imgSize, kerSize, fSigma, IppiBorderType.ippBorderRepl, IppDataType.ipp32f, 1, filterKernel, buffer);
                if (res == IppStatus.ippStsNoErr)
                {
                    // The filter runs only if init succeeded. Both blocks are freed below in
                    // either case.
                    res = Alsaren.ipp.ippcv.ippiFilterGaussianBorder_32f_C1R(pSrc, step, pDst, step, imgSize, borderValue, filterKernel, buffer);
                }
                ipps.ippsFree(filterKernel);
                ipps.ippsFree(buffer);
            }

            return res;
        }
        #endregion

        #region 索贝尔滤波器  Sobel算子 是一个离散性差分算子，用来运算图像亮度函数的梯度之近似值
        #region Horiz͙ontal具有平滑和差分作用，因此其结果对噪声具有一定的抑制能力，但是也正因为有平滑作用，提取的边缘会有宽度为2个像素

        /// <summary>
        /// filterSobel索贝尔滤波器
        /// 备注: Sobel算子 是一个离散性差分算子，用来运算图像亮度函数的梯度之近似值。
        ///  它是先对图像高斯滤波(平滑)然后再求导数。除了具有平滑和差分作用其结果对噪声具有一定的抑制能力，
        ///  但是也正因为有平滑作用，提取的边缘会有宽度为2个像素)，不太符合真实。事实证明只能粗略判断边界的位置。
        /// 垂直方向: |Gy|= |( Z8 + 2Z9 +  Z2 ) -( Z4 + 2Z5 +  Z6 )| ; 水平方向: |Gx|=|( Z6 + 2Z7 +  Z8 ) - ( Z2 + 2Z3 + Z4 )|; Sobel边缘幅度近似: | f| ≈ |Gx| + |Gy|';          
        /// </summary>
        /// <param name="pSrc">输入图像</param>
        /// <param name="srcStep">输入图像矩阵每行图像的字节数</param>
        /// <param name="pDst">输出图像</param>
        /// <param name="dstStep">输出图像矩阵每行图像的字节数</param>
        /// <param name="imgSize">图像的大小（宽度和高度）</param>
        /// <param name="borderValue">	padding值</param>
        /// <returns></returns>
        public unsafe IppStatus FilterSobelHorizBorder_32f_C1R_3D(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize imgSize, float borderValue)
        {
            IppStatus res = IppStatus.ippStsNoErr;
            // As above, the step is width * 4 bytes. The caller's srcStep and dstStep are not
            // consulted, so images must be tightly packed.
            int step = imgSize.width * 4;
            byte* buffer;
            int bufferSize;
            // The mask is fixed at 3x3 for both the size query and the filter. These must agree.
            res = ippi.ippiFilterSobelHorizBorderGetBufferSize(imgSize, IppiMaskSize.ippMskSize3x3, IppDataType.ipp32f, IppDataType.ipp32f, 1, &bufferSize);
            if (res == IppStatus.ippStsNoErr)
            {
                buffer = ipps.ippsMalloc_8u((int)bufferSize);
                // The border is replicate, so borderValue is passed but does not affect edge
                // pixels in this mode.
                res = ippi.ippiFilterSobelHorizBorder_32f_C1R((Ipp32f*)pSrc, step, (Ipp32f*)pDst, step, imgSize, IppiMaskSize.ippMskSize3x3, IppiBorderType.ippBorderRepl, borderValue, buffer);
                ipps.ippsFree(buffer);
            }
            return res;
        }
        #endregion

        #region Vertical

        /// <summary>
        /// filterSobel索贝尔滤波器
        /// 备注: Sobel算子 是一个离散性差分算子，用来运算图像亮度函数的梯度之近似值。
        ///  它是先对图像高斯滤波(平滑)然后再求导数。除了具有平滑和差分作用其结果对噪声具有一定的抑制能力，
        ///  但是也正因为有平滑作用，提取的边缘会有宽度为2个像素)，不太符合真实。事实证明只能粗略判断边界的位置。
        /// 垂直方向: |Gy|= |( Z8 + 2Z9 +  Z2 ) -( Z4 + 2Z5 +  Z6 )| ; 水平方向: |Gx|=|( Z6 + 2Z7 +  Z8 ) - ( Z2 + 2Z3 + Z4 )|; Sobel边缘幅度近似: | f| ≈ |Gx| + |Gy|';          
        /// </summary>
        /// <param name="pSrc">输入图像</param>
        /// <param name="srcStep">输入图像矩阵每行图像的字节数</param>
        /// <param name="pDst">输出图像</param>
        /// <param name="dstStep">输出图像矩阵每行图像的字节数</param>
        /// <param name="imgSize">图像的大小（宽度和高度）</param>
        /// <param name="borderValue">	padding值</param>
        /// <returns></returns>
        public unsafe IppStatus  FilterSobelVertBorder_32f_C1R_3D(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize imgSize, float borderValue)
        {
            IppStatus res = IppStatus.ippStsNoErr;
            // The step is width * 4 bytes, with tightly packed 32-bit float rows required.
            int step = imgSize.width * 4;
            byte* buffer;
            int bufferSize;                                                                                                                           //获取src矩阵的缓冲区大小
            res = ippi.ippiFilterSobelVertBorderGetBufferSize(imgSize, IppiMaskSize.ippMskSize3x3, IppDataType.ipp32f, IppDataType.ipp32f, 1, &bufferSize);
            if (res == IppStatus.ippStsNoErr)
            {
                buffer = ipps.ippsMalloc_8u((int)bufferSize);                                                                 //分配缓冲区大小
                res = ippi.ippiFilterSobelVertBorder_32f_C1R((Ipp32f*)pSrc, step, (Ipp32f*)pDst, step, imgSize, IppiMaskSize.ippMskSize3x3, IppiBorderType.ippBorderRepl, borderValue, buffer);
                ipps.ippsFree(buffer);
            }
            return res;
        }
        #endregion

        #endregion

        #region 空域缩放:FFT变换则是基于有限深度计算的逼近，得到的结果是近似逼近。

        #region Lll 

        /// <summary>
        /// 缩放图像,使用Lanczos插值插值:FFT变换则是基于有限深度计算的逼近，得到的结果是近似逼近。
        /// Lanczos变换采用Sinc函数对实际的缩放函数进行逼近，调整带限滤波器截断前的宽度影响恢复的图像效果;
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="srcSize"></param>
        /// <param name="pDst"></param>
        /// <param name="dstSize"></param>
        /// <returns></returns>
        public unsafe IppStatus ResizeLanczos_32f_C1R_3D(IntPtr pSrc, IppiSize srcSize, IntPtr pDst, IppiSize dstSize)
        {
            IppStatus res = IppStatus.ippStsNoErr;
            int specSize;
            int initBufSize;
            float borderValue = 0;
            IppiPoint point = new IppiPoint(0, 0);
            // The spec size and init buffer size are queried for Lanczos with antialiasing off
            // (0). They must match the Lanczos init call.
            res = ippi.ippiResizeGetSize_32f(srcSize, dstSize, IppiInterpolationType.ippLanczos, 0, &specSize, &initBufSize);
            if (res == IppStatus.ippStsNoErr)
            {
                byte* initBuf = ipps.ippsMalloc_8u(initBufSize);
                IppiResizeSpec_32f* spec = (IppiResizeSpec_32f*)ipps.ippsMalloc_8u(specSize);
                // 3 is the lobe count for the Lanczos kernel. The init buffer is needed only
                // during this call and is freed right after.
                ippi.ippiResizeLanczosInit_32f(srcSize, dstSize, 3, spec, initBuf);
                ipps.ippsFree(initBuf);

                // initBufSize and initBuf are reused for the work buffer of the resize. Its size
                // depends on the spec, the destination size and one channel.
                ippi.ippiResizeGetBufferSize_32f(spec, dstSize, 1, &initBufSize);
                initBuf = ipps.ippsMalloc_8u(initBufSize);
                // Steps are width * 4 bytes for both images, which must be packed floats. The
                // destination offset (0, 0) means the whole dstSize is produced.
                res = ippi.ippiResizeLanczos_32f_C1R((Ipp32f*)pSrc, srcSize.width * 4, (Ipp32f*)pDst, dstSize.width * 4, point, dstSize, IppiBorderType.ippBorderRepl, &borderValue, spec, initBuf);

                ipps.ippsFree(spec);
                ipps.ippsFree(initBuf);
            }
            return res;
        }
        #endregion

        #endregion

        #region 图像锐化
        #region 高斯滤波器 - 3*3 rough(粗糙)
        /// <summary>
        /// 高斯滤波器 - 3*3 
        /// 访问方式:
        /// </summary>
        /// <param name="dst"></param>
        /// <param name="src"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="depth"></param>
        /// <returns></returns>
        public unsafe IppStatus filter_gaussian_coronal_3x3_3D(IntPtr dst, IntPtr src, int width, int height, int depth)
        {
            IppStatus res = IppStatus.ippStsNoErr;
            // In this method roiSize holds the kernel dimensions and maskSize holds the region
            // filtered, despite the names. The calls below pass them in that order.
            IppiSize roiSize = new IppiSize(3, 3);
            // The filtered region leaves a one-pixel frame on each side, so a 100x80 slice filters
            // 98x78 pixels.
            IppiSize maskSize = new IppiSize(width - 2, height - 2);
            byte[] borderValue = new Byte[1];
            // The 3x3 weights sum to 16, which is the divisor passed to init. A flat area
            // therefore keeps its value: 16 * v / 16 = v.
            short[] mKernel ={ 1, 2, 1,
                               2, 4, 2,
                               1, 2, 1 };
            IppiFilterBorderSpec* pSpec;
            byte* pBuffer;
            int specSize, initBufSize;

            res = ippi.ippiFilterBorderGetSize(roiSize, maskSize, IppDataType.ipp8u, IppDataType.ipp16s, 1, &specSize, &initBufSize);
            pSpec = (IppiFilterBorderSpec*)ipps.ippsMalloc_8u((int)specSize);
            pBuffer = ipps.ippsMalloc_8u((int)initBufSize);
            // The managed kernel array is pinned only for the init call. The spec is built before
            // the handle is freed, and the array is not used after that.
            GCHandle p = GCHandle.Alloc(mKernel, GCHandleType.Pinned);
            // 16 is the kernel sum and the divisor, giving unit gain.
            res = ippi.ippiFilterBorderInit_16s((Ipp16s*)p.AddrOfPinnedObject(), roiSize, 16, IppDataType.ipp8u, 1, IppRoundMode.ippRndNear, pSpec);
            p.Free();
            byte* pSrcChannel = (byte*)src;
            byte* pDstChannel = (byte*)dst;
            // Slices are stored back to back, width * height bytes each. Slice i starts at i *
            // width * height.
            for (int i = 0; i < depth; i++)
            {
                //确定原始数据帧，以便MaskSize重新设置
                ipps.ippsCopy_8u(pSrcChannel + width * height * i, pDstChannel + width * height * i, width * height);
                // This offset skips one row and one column (width + 1), pointing at the first
                // interior pixel.
                byte* pSrcTemp = pSrcChannel + width * height * i + width + 1;
                byte* pDstTemp = pDstChannel + width * height * i + width + 1;
                // ippBorderInMem makes the filter read neighbours from the real memory around the
                // region. This is valid only because the start pointer leaves a full kernel radius
                // of pixels on every side. The row step equals width because each pixel is one
                // byte.
                ippi.ippiFilterBorder_8u_C1R(pSrcTemp, width, pDstTemp, width, maskSize, IppiBorderType.ippBorderInMem, borderValue, pSpec, pBuffer);
            }

            ipps.ippsFree(pSpec);
            ipps.ippsFree(pBuffer);

            return res;
        }
        #endregion



        /// <summary>
        /// 高斯滤波器 - 5*5  smooth(光滑)
        /// </summary>
        /// <param name="dst"></param>
        /// <param name="src"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="depth"></param>
        /// <returns></returns>
        public unsafe IppStatus filter_gaussian_coronal_5x5_3D(IntPtr dst, IntPtr src, int width, int height, int depth)
        {
            IppStatus res = IppStatus.ippStsNoErr;
            IppiSize roiSize = new IppiSize(5, 5);
            // A 5x5 kernel needs a two-pixel frame, so the filtered region is (width - 4) x
            // (height - 4). The slice must be at least 5x5.
            IppiSize maskSize = new IppiSize(width - 4, height - 4);
            byte[] borderValue = new Byte[1];
            // The 5x5 weights sum to 571: rows 30 + 128 + 255 + 128 + 30. That is why 571 is the
            // divisor in the init call.
            short[] mKernel ={ 2, 7, 12, 7, 2,
                               7, 31, 52, 31, 7,
                              12, 52, 127, 52, 12,
                               7, 31, 52, 31, 7,
                               2, 7, 12, 7, 2};
            IppiFilterBorderSpec* pSpec;
            byte* pBuffer;
            int specSize, initBufSize;

            res = ippi.ippiFilterBorderGetSize(roiSize, maskSize, IppDataType.ipp8u, IppDataType.ipp16s, 1, &specSize, &initBufSize);
            pSpec = (IppiFilterBorderSpec*)ipps.ippsMalloc_8u((int)specSize);
            pBuffer = ipps.ippsMalloc_8u((int)initBufSize);
            GCHandle p = GCHandle.Alloc(mKernel, GCHandleType.Pinned);
            // The divisor must equal the kernel sum. If a weight changes, this value must change
            // too or overall brightness shifts.
            res = ippi.ippiFilterBorderInit_16s((Ipp16s*)p.AddrOfPinnedObject(), roiSize, 571, IppDataType.ipp8u, 1, IppRoundMode.ippRndNear, pSpec);
            p.Free();
            for (int i = 0; i < depth; i++)
            {
                ipps.ippsCopy_8u(((byte*)src) + width * height * i, ((byte*)dst) + width * height * i, width * height);
                // Two rows and two columns in (2 * width + 2) is the first pixel with a full 5x5
                // neighbourhood inside the slice.
                byte* pSrcTemp = ((byte*)src) + width * height * i + (2 * width + 2);
                byte* pDstTemp = ((byte*)dst) + width * height * i + (2 * width + 2);
                ippi.ippiFilterBorder_8u_C1R(pSrcTemp, width, pDstTemp, width, maskSize, IppiBorderType.ippBorderInMem, borderValue, pSpec, pBuffer);
            }

            ipps.ippsFree(pSpec);
            ipps.ippsFree(pBuffer);

            return res;
        }
        #region 高斯滤波器 - 7*7 sharper(清晰) detailer(细致)
        /// <summary>
        /// 高斯滤波器 - 7*7 sharper(清晰) detailer(细致)
        /// </summary>
        /// <param name="dst"></param>
        /// <param name="src"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="depth"></param>
        /// <returns></returns>
        public unsafe IppStatus filter_gaussian_coronal_7x7_3D(IntPtr dst, IntPtr src, int width, int height, int depth)
        {
            IppStatus res = IppStatus.ippStsNoErr;
            IppiSize roiSize = new IppiSize(7, 7);
            // A 7x7 kernel needs a three-pixel frame, so the filtered region is (width - 6) x
            // (height - 6).
            IppiSize maskSize = new IppiSize(width - 6, height - 6);
            byte[] borderValue = new Byte[1];
            // The 7x7 weights sum to 140: rows 10 + 14 + 24 + 44 + 24 + 14 + 10. This matches the
            // divisor in the init call.
            short[] mKernel ={ 1, 1, 2, 2, 2, 1, 1,
                               1, 2, 2, 4, 2, 2, 1,
                               2, 2, 4, 8, 4, 2, 2,
                               2, 4, 8, 16, 8, 4, 2,
                               2, 2, 4, 8, 4, 2, 2,
                               1, 2, 2, 4, 2, 2, 1,
                               1, 1, 2, 2, 2, 1, 1};
            IppiFilterBorderSpec* pSpec;
            byte* pBuffer;
            int specSize, initBufSize;

            res = ippi.ippiFilterBorderGetSize(roiSize, maskSize, IppDataType.ipp8u, IppDataType.ipp16s, 1, &specSize, &initBufSize);
            pSpec = (IppiFilterBorderSpec*)ipps.ippsMalloc_8u((int)specSize);
            pBuffer = ipps.ippsMalloc_8u((int)initBufSize);
            GCHandle p = GCHandle.Alloc(mKernel, GCHandleType.Pinned);
            res = ippi.ippiFilterBorderInit_16s((Ipp16s*)p.AddrOfPinnedObject(), roiSize, 140, IppDataType.ipp8u, 1, IppRoundMode.ippRndNear, pSpec);
            p.Free();
            for (int i = 0; i < depth; i++)
            {
                ipps.ippsCopy_8u(((byte*)src) + width * height * i, ((byte*)dst) + width * height * i, width * height);
                // Three rows and three columns in (3 * width + 3) is the first pixel with a full
                // 7x7 neighbourhood.
                byte* pSrcTemp = ((byte*)src) + width * height * i + (3 * width + 3);
                byte* pDstTemp = ((byte*)dst) + width * height * i + (3 * width + 3);
                ippi.ippiFilterBorder_8u_C1R(pSrcTemp, width, pDstTemp, width, maskSize, IppiBorderType.ippBorderInMem, borderValue, pSpec, pBuffer);
            }

            ipps.ippsFree(pSpec);
            ipps.ippsFree(pBuffer);

            return res;
        }
        #endregion

        #region 高斯模板（1x3）
        public unsafe IppStatus filter_gaussian_transection_3x3_3D(IntPtr src_dst, IntPtr buf, int width, int height, int depth, int row)
        {
            IppStatus res = IppStatus.ippStsNoErr;
            //原理为按照图像深度为标准，转置矩阵，并进行横向扫描，横向扫描结果返回buf
            IppiSize kernelSize = new IppiSize(1, 3);
            // The kernel is 1 wide and 3 high, so it runs across the depth axis of the gathered
            // rows, not along a row.
            Ipp16s* kernel = ipps.ippsMalloc_16s(kernelSize.width * kernelSize.height);
            // Weights 1, 2, 1 sum to 4, which is the divisor passed to init.
            short[] test = { 1, 2, 1 };
            for (int i = 0; i < test.Length; i++)
            {
                // Each weight is written as a one-element set into the native kernel, one position
                // at a time.
                ipps.ippsSet_16s(test[i], kernel + i, 1);
            }
            //转换图像形状（转置），矩阵旋转，使之进行横向扫描，横向扫描结果返回buf
            byte* ptempBuf = (byte*)buf;
            // Row `row` of the first slice. The loop below takes the same row from each of `depth`
            // slices.
            byte* pImage = (byte*)src_dst + row * width;
            // buf receives one row of `width` bytes per slice, building a depth-by-width image.
            // buf must hold at least width * depth bytes.
            for (int i = 0; i < depth; i++)
            {
                ipps.ippsCopy_8u(pImage, ptempBuf, width);
                ptempBuf += width;
                pImage = pImage + width * height;
            }

            byte[] borderValue = new Byte[1];

            // The region filtered is (width - 2) columns by (depth - 2) gathered rows, leaving a
            // one-element frame for the 3-tap kernel.
            IppiSize maskSize = new IppiSize(width - 2, depth - 2);
            int specSize, initBufSize;
            ippi.ippiFilterBorderGetSize(kernelSize, maskSize, IppDataType.ipp8u, IppDataType.ipp16s, 1, &specSize, &initBufSize);
            IppiFilterBorderSpec* pSpec = (IppiFilterBorderSpec*)ipps.ippsMalloc_8u((int)specSize);
            byte* pBuffer = ipps.ippsMalloc_8u(initBufSize);

            // The divisor is 4, matching 1 + 2 + 1.
            ippi.ippiFilterBorderInit_16s(kernel, kernelSize, 4, IppDataType.ipp8u, 1, IppRoundMode.ippRndNear, pSpec);
            // The source starts one gathered row and one column into buf (width + 1). The
            // destination step is width * height, so each output row goes into the next slice. The
            // first output lands at slice 1, column 1 of row `row`.
            ippi.ippiFilterBorder_8u_C1R((byte*)buf + (width + 1), width, (byte*)src_dst + (width * height + row * width + 1), width * height, maskSize, IppiBorderType.ippBorderRepl, borderValue, pSpec, pBuffer);
            ipps.ippsFree(pBuffer);
            ipps.ippsFree(pSpec);
            ipps.ippsFree(kernel);
            return res;
        }
        #endregion


        #region 高斯模板（1x5）
        public unsafe IppStatus filter_gaussian_transection_5x5_3D(IntPtr src_dst, IntPtr buf, int width, int height, int depth, int row)
        {
            IppStatus res = IppStatus.ippStsNoErr;
            //原理为按照图像深度为标准，转置矩阵，并进行横向扫描，横向扫描结果返回buf
            IppiSize kernelSize = new IppiSize(1, 5);
            Ipp16s* kernel = ipps.ippsMalloc_16s(kernelSize.width * kernelSize.height);
            // Weights 1, 2, 4, 2, 1 sum to 10, the divisor used in init.
            short[] test = { 1, 2, 4, 2, 1 };
            for (int i = 0; i < test.Length; i++)
            {
                ipps.ippsSet_16s(test[i], kernel + i, 1);
            }
            //转换图像形状（转置），矩阵旋转，使之进行横向扫描，横向扫描结果返回buf
            byte* ptempBuf = (byte*)buf;
            byte* pImage = (byte*)src_dst + row * width;
            for (int i = 0; i < depth; i++)
            {
                ipps.ippsCopy_8u(pImage, ptempBuf, width);
                ptempBuf += width;
                pImage = pImage + width * height;
            }

            byte[] borderValue = new Byte[1];

            // A 5-tap kernel needs a two-element frame, so (width - 4) x (depth - 4) is filtered.
            IppiSize maskSize = new IppiSize(width - 4, depth - 4);
            int specSize, initBufSize;
            ippi.ippiFilterBorderGetSize(kernelSize, maskSize, IppDataType.ipp8u, IppDataType.ipp16s, 1, &specSize, &initBufSize);
            IppiFilterBorderSpec* pSpec = (IppiFilterBorderSpec*)ipps.ippsMalloc_8u((int)specSize);
            byte* pBuffer = ipps.ippsMalloc_8u(initBufSize);

            // The divisor is 10, matching the 5-tap weights.
            ippi.ippiFilterBorderInit_16s(kernel, kernelSize, 10, IppDataType.ipp8u, 1, IppRoundMode.ippRndNear, pSpec);
            // The source starts two gathered rows and two columns in. The destination advances
            // width * height per output row, starting at slice 2, column 2 of row `row`.
            ippi.ippiFilterBorder_8u_C1R((byte*)buf + (2 * width + 2), width, (byte*)src_dst + (2 * width * height + row * width + 2), width * height, maskSize, IppiBorderType.ippBorderRepl, borderValue, pSpec, pBuffer);
            ipps.ippsFree(pBuffer);
            ipps.ippsFree(pSpec);
            ipps.ippsFree(kernel);
            return res;
        }
        #endregion

        #region 高斯模板（1x7）
        public unsafe IppStatus filter_gaussian_transection_7x7_3D(IntPtr src_dst, IntPtr buf, int width, int height, int depth, int row)
        {
            IppStatus res = IppStatus.ippStsNoErr;
            //原理为按照图像深度为标准，转置矩阵，并进行横向扫描，横向扫描结果返回buf
            IppiSize kernelSize = new IppiSize(1, 7);
            Ipp16s* kernel = ipps.ippsMalloc_16s(kernelSize.width * kernelSize.height);
            // Weights 1, 2, 4, 8, 4, 2, 1 sum to 22, the divisor used in init.
            short[] test = { 1, 2, 4, 8, 4, 2, 1 };
            for (int i = 0; i < test.Length; i++)
            {
                ipps.ippsSet_16s(test[i], kernel + i, 1);
            }
            //转换图像形状（转置），矩阵旋转，使之进行横向扫描，横向扫描结果返回buf
            byte* ptempBuf = (byte*)buf;
            byte* pImage = (byte*)src_dst + row * width;
            for (int i = 0; i < depth; i++)
            {
                ipps.ippsCopy_8u(pImage, ptempBuf, width);
                ptempBuf += width;
                pImage = pImage + width * height;
            }

            byte[] borderValue = new Byte[1];

            // A 7-tap kernel needs a three-element frame, so (width - 6) x (depth - 6) is
            // filtered.
            IppiSize maskSize = new IppiSize(width - 6, depth - 6);
            int specSize, initBufSize;
            ippi.ippiFilterBorderGetSize(kernelSize, maskSize, IppDataType.ipp8u, IppDataType.ipp16s, 1, &specSize, &initBufSize);
            IppiFilterBorderSpec* pSpec = (IppiFilterBorderSpec*)ipps.ippsMalloc_8u((int)specSize);
            byte* pBuffer = ipps.ippsMalloc_8u(initBufSize);

            // The divisor is 22, matching the 7-tap weights.
            ippi.ippiFilterBorderInit_16s(kernel, kernelSize, 22, IppDataType.ipp8u, 1, IppRoundMode.ippRndNear, pSpec);
            // The source starts three gathered rows and three columns in. The destination advances
            // one slice per output row, starting at slice 3, column 3 of row `row`.
            ippi.ippiFilterBorder_8u_C1R((byte*)buf + (3 * width + 3), width, (byte*)src_dst + (3 * width * height + row * width + 3), width * height, maskSize, IppiBorderType.ippBorderRepl, borderValue, pSpec, pBuffer);
            ipps.ippsFree(pBuffer);
            ipps.ippsFree(pSpec);
            ipps.ippsFree(kernel);
            return res;
        }
        #endregion


        #endregion

        #endregion

        #region 卷积滤波器

        /// <summary>
        // 卷积滤波器
        // s[i,j]=sum(f[i-m,j-n]*w[j,n])  
        /// </summary>
        /// <param name="pSrc">原图(数据流)</param>
        /// <param name="srcStep">原图矩阵每行所占内存字节数</param>
        /// <param name="pKernel">卷积核</param>
        /// <param name="kernelStep">卷积核矩阵每行所占内存字节数</param>
        /// <param name="kernelSize">卷积核行列大小</param>
        /// <param name="pDst">目标数据池</param>
        /// <param name="dstStep">目标数据矩阵每行所占内存字节数</param>
        /// <param name="imgSize">原图行列大小</param>
        /// <param name="borderType">卷积核扫描方式</param>
        /// <returns></returns>
        public unsafe IppStatus FilterBorder_32f_C1R(
            IntPtr pSrc, int srcStep,
            IntPtr pKernel, int kernelStep, IppiSize kernelSize,
            IntPtr pDst, int dstStep, IppiSize imgSize, int borderType)
        {
            byte* pBuffer = null;
            IppiFilterBorderSpec* pSpec = null;
            int specSize = 0, iBufferSize = 0;
            // A one-element border value array of 0 is used for constant border modes.
            float[] bordValue = new float[1];
            bordValue[0] = 0;
            // The size query, init and filter all use 32-bit float for image and kernel, with one
            // channel.
            ippi.ippiFilterBorderGetSize(kernelSize, imgSize,
                IppDataType.ipp32f, IppDataType.ipp32f, 1, &specSize, &iBufferSize);
            pSpec = (IppiFilterBorderSpec*)ipps.ippsMalloc_8u(specSize);
            pBuffer = ipps.ippsMalloc_8u(iBufferSize);

            ippi.ippiFilterBorderInit_32f((Ipp32f*)pKernel, kernelSize, IppDataType.ipp32f, 1, IppRoundMode.ippRndNear, pSpec);
            // borderType is an int cast straight to IppiBorderType, so callers pass the enum's
            // numeric value.
            IppStatus res = ippi.ippiFilterBorder_32f_C1R((Ipp32f*)pSrc, srcStep, (Ipp32f*)pDst, dstStep,
                imgSize, (IppiBorderType)borderType, bordValue, pSpec, pBuffer);

            // The spec and buffer are freed after the call, and the filter status is returned.
            ipps.ippsFree(pSpec);
            ipps.ippsFree(pBuffer);
            return res;
        }


        #endregion

        #region 两幅图像之间的应用 3D
        /// <summary>
        /// 两幅图像之间的应用
        /// </summary>
        /// <param name="pSrc1">指向第一个源图像的指针</param>
        /// <param name="pSrc2">指向第二源图像的指针</param>
        /// <param name="srcROI">源图ROI宽度和高度与目标图像相匹配（目标图像矩阵的每一行的字节数）</param>
        /// <param name="pDst">指向目标矩阵数据流图像的指针</param>
        /// <param name="dstROI">目标ROI大小（目标矩阵的每一行字节数）</param>
        /// <returns></returns>
        public unsafe IppStatus AlphaComp_8u_AC4R_3D(IntPtr pSrc1, IntPtr pSrc2, IppiRect srcROI, IntPtr pDst, IppiRect dstROI)
        {
            // AC4 pixels are four bytes, so each step is width * 4. Both sources use srcROI.width,
            // so they must share row length. Rectangle x and y are not used, and compositing
            // always starts at the buffer start.
            int step = 4;
            IppiSize dstSize = new IppiSize(dstROI.width, dstROI.height);
            return ippi.ippiAlphaComp_8u_AC4R((Ipp8u*)pSrc1, srcROI.width * step, (Ipp8u*)pSrc2, srcROI.width * step,
                                    (Ipp8u*)pDst, dstROI.width * step, dstSize, IppiAlphaType.ippAlphaOver);
        }

        #endregion

        #region IppiFFT-

        #region Image版本


        /// <summary>
        /// 前馈傅里叶变换 Rect->DFT –> Fwd
        /// </summary>
        /// <param name="pSrc">矩阵指针A，做变换输入</param>
        /// <param name="srcSize">矩阵A行列大小</param>
        /// <param name="pDst">矩阵指针B，输出C(复数型，N*2，N=A*self.step)</param>
        /// <param name="dstSize">矩阵B行列大小</param>
        /// <returns></returns>
        public unsafe IppStatus FFTFwd_CToC_32fc_C1R_2D_Image(IntPtr pSrc, IppiSize srcSize, IntPtr pDst, IppiSize dstSize)
        {
            // The same value goes to both the size query and init. Changing one without the other
            // mismatches the spec size.
            int order = 2;
            int sizeSpec, sizeInit, sizeBuf;
            ippi.ippiDFTGetSize_C_32fc(srcSize, order,
                IppHintAlgorithm.ippAlgHintFast, &sizeSpec, &sizeInit, &sizeBuf);
            //获取内存，高速节约处理
            IppiDFTSpec_C_32fc* pSpec = (IppiDFTSpec_C_32fc*)ipps.ippsMalloc_8u(sizeSpec);
            byte* pInitBuf = ipps.ippsMalloc_8u(sizeInit);
            byte* buffer = ipps.ippsMalloc_8u(sizeBuf);
            //单通道平面转平面
            ippi.ippiDFTInit_C_32fc(srcSize, order,
                IppHintAlgorithm.ippAlgHintAccurate, pSpec, pInitBuf);

            // Each complex float is 8 bytes, so the step is width * sizeof(Ipp32fc). A width of
            // 256 gives 2048 bytes per row, with no padding allowed.
            IppStatus status = ippi.ippiDFTFwd_CToC_32fc_C1R((Ipp32fc*)pSrc, srcSize.width * sizeof(Ipp32fc),
                (Ipp32fc*)pDst, dstSize.width * sizeof(Ipp32fc), pSpec, buffer);
            //单通道平面转平面
            //添加内存回收
            ipps.ippsFree(pSpec);
            ipps.ippsFree(pInitBuf);
            ipps.ippsFree(buffer);
            return status;
        }


        /// <summary>
        /// 反傅里叶变换 DFT –> Inv –> Rect
        /// </summary>
        /// <param name="pSrc">矩阵指针A，做变换输入(复数型，N*2，N=A*self.step)</param>
        /// <param name="srcSize">矩阵A行列大小</param>
        /// <param name="pDst">矩阵指针B，输出</param>
        /// <param name="dstSize">矩阵B行列大小</param>
        /// <returns></returns>
        public unsafe IppStatus FFTInv_CToC_32fc_C1R_2D_Image(IntPtr pSrc, IppiSize srcSize, IntPtr pDst, IppiSize dstSize)
        {
            int order = 2;
            int sizeSpec, sizeInit, sizeBuf;
            //获取内存，高速节约处理
            ippi.ippiDFTGetSize_C_32fc(srcSize, order,
                IppHintAlgorithm.ippAlgHintFast, &sizeSpec, &sizeInit, &sizeBuf);
            IppiDFTSpec_C_32fc* pSpec = (IppiDFTSpec_C_32fc*)ipps.ippsMalloc_8u(sizeSpec);
            byte* pInitBuf = ipps.ippsMalloc_8u(sizeInit);
            byte* buffer = ipps.ippsMalloc_8u(sizeBuf);

            ippi.ippiDFTInit_C_32fc(srcSize, order,
                IppHintAlgorithm.ippAlgHintAccurate, pSpec, pInitBuf);
            //单通道平面转平面
            IppStatus status = ippi.ippiDFTInv_CToC_32fc_C1R((Ipp32fc*)pSrc, srcSize.width * sizeof(Ipp32fc),
                (Ipp32fc*)pDst, dstSize.width * sizeof(Ipp32fc), pSpec, buffer);
            //添加内存回收 
            ipps.ippsFree(pSpec);
            ipps.ippsFree(pInitBuf);
            ipps.ippsFree(buffer);  
            return status;
        }
     
        /// <summary>
        /// 前馈傅里叶变换 DFT –> Fwd –> Rect
        /// 备注 : 图像矩阵源图矩阵行数*(int)(步长2+1) = src图像矩阵行数*（int）步长
        /// 对应于ippsDFTFwd_RToPack_32f</summary>
        /// <param name="pSrc">矩阵指针A，做变换输入</param>
        /// <param name="srcSize">矩阵A行列大小</param>
        /// <param name="pDst">矩阵指针B，输出C(2*N.width,1)</param>
        /// <param name="dstSize">矩阵B行列大小</param>
        /// <returns></returns>
        public unsafe IppStatus DFTFwd_RToPack_32f_C1R_2D_Image(IntPtr pSrc, IppiSize srcSize, IntPtr pDst, IppiSize dstSize)
        {
            int order = 2;
            int sizeSpec, sizeInit, sizeBuf;
            ippi.ippiDFTGetSize_R_32f(srcSize, order, IppHintAlgorithm.ippAlgHintFast, &sizeSpec, &sizeInit, &sizeBuf);
            //获取内存，高速节约处理
            IppiDFTSpec_R_32f* pSpec = (IppiDFTSpec_R_32f*)ipps.ippsMalloc_8u(sizeSpec);
            byte* pInitBuf = ipps.ippsMalloc_8u(sizeInit);
            byte* buffer = ipps.ippsMalloc_8u(sizeBuf);
            //单通道平面转平面
            ippi.ippiDFTInit_R_32f(srcSize, order, IppHintAlgorithm.ippAlgHintAccurate, pSpec, pInitBuf);
            //步长为矩阵行列数 
            IppStatus status = ippi.ippiDFTFwd_RToPack_32f_C1R((Ipp32f*)pSrc, srcSize.width * 4,
                (Ipp32f*)pDst, dstSize.width * 4, pSpec, buffer);

            //添加内存回收，内存清除
            ipps.ippsFree(pSpec);
            ipps.ippsFree(pInitBuf);
            ipps.ippsFree(buffer);
            return status;
        }

        /// <summary>
        /// 反傅里叶变换 DFT –> Inv –> Pack2Rect
        /// </summary>
        /// <param name="pSrc">矩阵指针A，做变换输入(2*N.width,1)</param>
        /// <param name="srcSize">矩阵A行列大小</param>
        /// <param name="pDst">矩阵指针B，输出</param>
        /// <param name="dstSize">矩阵B行列大小</param>
        /// <returns></returns>
        public unsafe IppStatus DFTInv_PackToR_32f_C1R_2D_Image(IntPtr pSrc, IppiSize srcSize, IntPtr pDst, IppiSize dstSize)
        {
            int order = 2;
            int sizeSpec, sizeInit, sizeBuf;
            //获取内存，高速节约处理
            ippi.ippiDFTGetSize_R_32f(srcSize, order, IppHintAlgorithm.ippAlgHintFast, &sizeSpec, &sizeInit, &sizeBuf);
            IppiDFTSpec_R_32f* pSpec = (IppiDFTSpec_R_32f*)ipps.ippsMalloc_8u(sizeSpec);
            byte* pInitBuf = ipps.ippsMalloc_8u(sizeInit);
            byte* buffer = ipps.ippsMalloc_8u(sizeBuf);

            ippi.ippiDFTInit_R_32f(srcSize, order, IppHintAlgorithm.ippAlgHintAccurate, pSpec, pInitBuf);
            //单通道平面转平面
            IppStatus status = ippi.ippiDFTInv_PackToR_32f_C1R((Ipp32f*)pSrc, srcSize.width * 4,
                (Ipp32f*)pDst, dstSize.width * 4, pSpec, buffer);
            //添加内存回收
            ipps.ippsFree(pSpec);
            ipps.ippsFree(pInitBuf);
            ipps.ippsFree(buffer);
            return status;
        }
        #endregion
        #endregion

        #endregion

        #region ipps

        #region ippsMalloc_8u 8u [0,255] 255用int替代更耗费空间，byte格式下在后续函数调用应该更加流畅

        /// <summary>
        /// 分配 8u mem
        /// </summary>
        /// <para name="len">ALIGN to next 32-byte boundary</para>
        /// <returns></returns>
        public unsafe BytePtr Malloc_8u(int len)
        {
            return new BytePtr(ipps.ippsMalloc_8u(len));
        }

        #endregion

        #region ippsMalloc_32f

        /// <summary>
        /// 分配 32f mem
        /// </summary>
        /// <para name="len">ALIGN to next 32-byte boundary</para>
        /// <returns></returns>
        public unsafe FloatPtr Malloc_32f(int len)
        {
            return new FloatPtr(ipps.ippsMalloc_32f(len));
        }

        #endregion

        #region ippsMalloc_32s

        /// <summary>
        /// 分配 32s mem
        /// </summary>
        /// <para name="len">ALIGN to next 32-byte boundary</para>
        /// <returns></returns>
        public unsafe VIntPtr Malloc_32s(int len)
        {
            return new VIntPtr(ipps.ippsMalloc_32s(len));
        }

        #endregion

        #region ippsFree

        /// <summary>
        /// 释放内存
        /// </summary>
        /// <param name="ptr"></param>
        public unsafe void Free(IntPtr ptr)
        {
            // Only for memory from the ipps allocators. ippiMalloc blocks use ippiFree.
            ipps.ippsFree(ptr.ToPointer());
        }

        #endregion

        #region 加减乘除 32f_I::::::系数和向量：：：：：矩阵也适用
        /// <summary>
        /// 把Src1加到Src2上(pDst = pSrc + pDst)
        /// </summary>
        public void Add_32f_I(IntPtr pSrc, IntPtr pDst, int len) {
            unsafe {
                ipps.ippsAdd_32f_I((Ipp32f*)pSrc, (Ipp32f*)pDst, len);
            }
        }
        /// <summary>
        /// 从Src2减去Src1(pDst = pSrc - pDst)
        /// </summary>
        public void Sub_32f_I(IntPtr pSrc, IntPtr pDst, int len) {
            unsafe {
                ipps.ippsSub_32f_I((Ipp32f*)pSrc, (Ipp32f*)pDst, len);
            }
        }
        /// <summary>
        /// 顶上浮浮动除常数倍(pDst = pSrc / val)
        /// </summary>
        public void DivC_32f(IntPtr pSrc, float val, IntPtr pDst, int len) {
            unsafe {
                ipps.ippsDivC_32f((Ipp32f*)pSrc, val, (Ipp32f*)pDst, len);
            }
        }
        /// <summary>
        /// 矢量加法
        /// </summary>
        public void Add_32f(IntPtr pSrc1, IntPtr pSrc2, IntPtr pDst, int len) {
            unsafe {
                ipps.ippsAdd_32f((Ipp32f*)pSrc1, (Ipp32f*)pSrc2, (Ipp32f*)pDst, len);
            }
        }
        public void DivC_32f_I(float val, IntPtr pSrcDst, int len) {
            unsafe {
                ipps.ippsDivC_32f_I(val, (Ipp32f*)pSrcDst, len);
            }
        }

        /// <summary>
        /// 浮动元素乘法
        /// </summary>
        public void Mul_32f(IntPtr pSrc1, IntPtr pSrc2, IntPtr pDst, int len) {
            unsafe {
                ipps.ippsMul_32f((Ipp32f*)pSrc1, (Ipp32f*)pSrc2, (Ipp32f*)pDst, len);
            }
        }
        /// <summary>
        /// 浮动矢量平方就地操作
        /// </summary>
        public void Sqr_32f_I(IntPtr pSrcDst, int len) {
            unsafe {
                ipps.ippsSqr_32f_I((Ipp32f*)pSrcDst, len);
            }
        }

        /// <summary>
        /// 增加常数
        /// </summary>
        public void AddC_32f_I(float val, IntPtr pSrcDst, int len) {
            unsafe {
                ipps.ippsAddC_32f_I(val, (Ipp32f*)pSrcDst, len);
            }
        }
        /// <summary>
        /// 将Src1乘到Src2上(pDst = pSrc * pDst)
        /// </summary>
        public void Mul_32f_I(IntPtr pSrc, IntPtr pSrcDst, int len) {
            unsafe {
                ipps.ippsMul_32f_I((Ipp32f*)pSrc, (Ipp32f*)pSrcDst, len);
            }
        }
        /// <summary>
        /// 减少常数
        /// </summary>
        public void SubC_32f_I(float val, IntPtr pSrcDst, int len) {
            unsafe {
                ipps.ippsSubC_32f_I(val, (Ipp32f*)pSrcDst, len);
            }
        }
        /// <summary>
        /// 平方根操作符，循环在矢量元素上
        /// </summary>
        public void Sqrt_32f(IntPtr pSrc, IntPtr pDst, int len) {
            unsafe {
                ipps.ippsSqrt_32f((Ipp32f*)pSrc, (Ipp32f*)pDst, len);
            }
        }
        /// <summary>
        /// 除Src2以Src1(pDst = pSrc / pDst)
        /// </summary>
        public void Div_32f_I(IntPtr pSrc, IntPtr pSrcDst, int len) {
            unsafe {
                ipps.ippsDiv_32f_I((Ipp32f*)pSrc, (Ipp32f*)pSrcDst, len);
            }
        }
        /// <summary>
        /// 浮动矢量乘常数(pDst = pSrc * val), (pSrcDst = pSrcDst * val)
        /// </summary>
        public void MulC_32f_I(float val, IntPtr pSrcDst, int len) {
            unsafe {
                ipps.ippsMulC_32f_I(val, (Ipp32f*)pSrcDst, len);
            }
        }
        #endregion

        #region Copy_32f

        /// <summary>
        /// 复制 mem
        /// </summary>
        /// <para name="pSrc">Pointer to copy from</para>
        /// <para name="pDst">Pointer to copy to</para>
        /// <para name="len">数组长度</para>
        /// <returns></returns>
        public unsafe void Copy_32f(IntPtr pSrc, IntPtr pDst, int len)
        {
            ipps.ippsCopy_32f((Ipp32f*)pSrc, (Ipp32f*)pDst, len);
        }

        #endregion

        #region ippsCopy_64f
        /// <summary>
        /// 复制双精度型实数序列
        /// </summary>
        /// <param name="pSrc">指向源矢量的指针</param>
        /// <param name="pDst">指向目标向量的指针</param>
        /// <param name="len">数组长度</param>
        /// <returns></returns>
        public unsafe IppStatus Copy_64f(IntPtr pSrc, IntPtr pDst, int len)
        {
            return ipps.ippsCopy_64f((double*)pSrc, (double*)pDst, len);
        }
        #endregion

        #region Set_32f
        /// <summary>
        ///将常量赋给矢量
        /// </summary>
        /// <param name="val">要设置矢量元素的常数值</param>
        /// <param name="pDst">指向目标向量的指针</param>
        /// <param name="len">向量长度</param>
        public unsafe void Set_32f(float val, IntPtr pDst, int len)
        {
            ipps.ippsSet_32f(val, (Ipp32f*)pDst, len);
        }

        #endregion

        #region Zero_32f

        /// <summary>
        /// 将矢量的所有元素赋值为零
        /// </summary>
        /// <para name="pDst">Pointer to vector.</para>
        /// <para name="len">数组长度.</para>
        /// <returns></returns>
        public unsafe void Zero_32f(IntPtr pDst, int len)
        {
            ipps.ippsZero_32f((Ipp32f*)pDst, len);
        }

        #endregion

        #region ippsVectorRamp_32f

        /// <summary>
        /// 初始化向量范围 pDst[n] = offset + slope * n
        /// </summary>
        /// <para name="pDst">Pointer to vector.</para>
        /// <para name="len">向量长度.</para>
        /// <para name="offset">Offset value.</para>
        /// <para name="slope">Slope coefficient.</para>
        /// <returns></returns>
        public unsafe void VectorRamp_32f(IntPtr pDst, int len, float offset, float slope)
        {
            ipps.ippsVectorRamp_32f((Ipp32f*)pDst, len, offset, slope);
        }

        #endregion

        #region 求和算子ippsSum_32f
        /// <summary>
        /// Compute the sum of vector elements.
        /// << 计算矢量元素的总和。
        /// </summary>
        /// <param name="pSrc">浮点32位精度指向源矢量的指针．</param>
        /// <param name="len">向量长度．</param>
        /// <param name="pSum">浮点32位精度指向总和算子的指针．.</param>
        /// <param name="hint">算法首选项．</param>
        public unsafe void Sum_32f(IntPtr pSrc, int len, out float pSum,  IppHintAlgorithm hint)
        {
            ipps.ippsSum_32f((Ipp32f*)pSrc, len, out pSum, hint);
        }
        #endregion

        #region Set_32s
        /// <summary>
        /// 将常量赋给矢量
        /// </summary>
        /// <param name="val">要设置矢量元素的常数值</param>
        /// <param name="pDst">指向目标向量的指针</param>
        /// <param name="len">向量长度</param>
        public unsafe void Set_32s(int val, IntPtr pDst, int len)
        {
            ipps.ippsSet_32s(val, (int*)pDst, len);
        }
        #endregion

        #region mulc_32f

        /// <summary>
        /// 浮动矢量乘常数: pDst[n] = pSrc[n] * val
        /// </summary>
        /// <para name="pSrc">Pointer to source vector.</para>
        /// <para name="val">Const factor.</para>
        /// <para name="pDst">Pointer to destination vector.</para>
        /// <para name="len">向量长度.</para>
        public unsafe void MulC_32f(IntPtr pSrc, float val, IntPtr pDst, int len)
        {
            ipps.ippsMulC_32f((Ipp32f*)pSrc, val, (Ipp32f*)pDst, len);
        }

        #endregion

        #region Zero_8u

        /// <summary>
        /// 将8-bit矢量的所有元素赋值为零
        /// </summary>
        /// <para name="pDst">Pointer to vector.</para>
        /// <para name="len">向量长度.</para>
        /// <returns></returns>
        public unsafe void Zero_8u(IntPtr pDst, int len)
        {
            ipps.ippsZero_8u((byte*)pDst, len);
        }

        #endregion

        #region 描述实数或复数序列时使用
        #region ippsMalloc_64f

        /// <summary>
        /// 分配64f mem
        /// </summary>
        /// <para name="len">ALIGN to next 32-byte boundary</para>
        /// <returns></returns>
        public unsafe DoublePtr Malloc_64f(int len)
        {
            return new DoublePtr(ipps.ippsMalloc_64f(len));
        }

        #endregion

        #region 分配
        /// <summary>
        /// 用双精度型初始化阶梯信号
        /// </summary>
        /// <param name="pDst">亦准确指向复数矢量元素序列的指针</param>
        /// <param name="len">行列的个数</param>
        /// <param name="offset">定义第一行开始的偏移量</param>
        /// <param name="slope">定义每行增加的斜坡系数</param>
        /// <returns></returns>
        public unsafe IppStatus VectorRamp_64f(IntPtr pDst, int len, float offset, float slope)
        {
            // offset and slope are float and are widened to double for the 64-bit ramp.
            return ipps.ippsVectorRamp_64f((double*)pDst, len, offset, slope);
        }
        #endregion
        #endregion


        #region 32fc

        #region  Mul
        /// <summary>
        /// 将两个复数矢量的元素相乘
        /// </summary>
        /// <param name="pSrc1">指向第一源矢量</param>
        /// <param name="pSrc2">指向第二源矢量</param>
        /// <param name="pDst">指针矢量</param>
        /// <param name="len">向量长度</param>
        /// <returns></returns>
        public unsafe IppStatus Mul_32fc(IntPtr pSrc1, IntPtr pSrc2, IntPtr pDst, int len)
        {
            return ipps.ippsMul_32fc((Ipp32fc*)pSrc1, (Ipp32fc*)pSrc2, (Ipp32fc*)pDst, len);
        }

        /// <summary>
        /// 将两个复数矢量的元素相乘
        /// </summary>
        /// <param name="pSrc">指向第一源矢量</param>
        /// <param name="pSrcDst">指向第二源矢量和目标向量的指针</param>
        /// <param name="len">向量长度</param>
        /// <returns></returns>
        public unsafe IppStatus Mul_32fc_I(IntPtr pSrc, IntPtr pSrcDst, int len)
        {
            return ipps.ippsMul_32fc_I((Ipp32fc*)pSrc, (Ipp32fc*)pSrcDst, len);
        }
        #endregion

        #region ippsWinHann
        /// <summary>
        /// Hann窗口实数序列过滤窗函数
        /// 进行Hann窗口实数矢量过滤处理
        /// </summary>
        /// <param name="pSrcDst">指向源和目标矢量的指针</param>
        /// <param name="len">向量长度</param>
        /// <returns></returns>
        public unsafe IppStatus WinHann_32f_I(IntPtr pSrcDst, int len)
        {
            return ipps.ippsWinHann_32f_I((Ipp32f*)pSrcDst, len);
        }

        /// <summary>
        /// 将两个序列的元素相乘
        /// </summary>
        /// <param name="pSrc">指向源矢量的指针</param>
        /// <param name="pSrcDst">指向目标矢量的指针</param>
        /// <param name="len">向量长度</param>
        /// <returns></returns>
        public unsafe IppStatus Mul_32f32fc_I(IntPtr pSrc, IntPtr pSrcDst, int len)
        {
            return ipps.ippsMul_32f32fc_I((float*)pSrc, (Ipp32fc*)pSrcDst, len);
        }

        /// <summary>
        /// Hamming窗口实数序列过滤窗函数
        /// 进行Hamming窗口实数矢量过滤处理
        /// </summary>
        /// <param name="pSrcDst">指向源和目标矢量的指针</param>
        /// <param name="len">向量长度</param>
        /// <returns></returns>
        public unsafe IppStatus WinHamming_32f_I(IntPtr pSrcDst, int len)
        {
            return ipps.ippsWinHamming_32f_I((float*)pSrcDst, len);
        }
        #endregion

        #endregion

        #region 64fc

        #region 判断

        /// <summary>
        /// 复数矢量的复共轭
        /// </summary>
        /// <param name="pSrcDst">指向源矢量的指针</param>
        /// <param name="len">向量长度</param>
        /// <returns></returns>
        public unsafe IppStatus Conj_64fc_I(IntPtr pSrcDst, int len)
        {
            return ipps.ippsConj_64fc_I((Ipp64fc*)pSrcDst, len);
        }

        #endregion

        #endregion

        #region Tone_Direct_32fc：生成实数或复杂的数字音调算法1

        /// <summary>
        /// <<生成实数或复杂的数字音调。
        /// </summary>
        /// <param name="pDst">指向所产生的信号（样本）的指针</param>
        /// <param name="len">generated signal (samples) </param>
        /// <param name="magn">Tone magnitude. </param>
        /// <param name="rFreq">Normalized frequency of the tone</param>
        /// <param name="pPhase">Starting phase.</param>
        /// <param name="hint">算法首选项.</param>
        /// <returns></returns>
        public IppStatus Tone_Direct_32fc(IntPtr pDst, int len, float magn, float rFreq, float pPhase, IppHintAlgorithm hint)
        {
            // pPhase is a by-value parameter passed by ref, so the updated phase stays local and
            // is not returned to the caller.
            return ipps.ippsTone_Direct_32fc(pDst, len, magn, rFreq, ref pPhase, hint);
        }

        #endregion

        #region DotProd_32f：Dot-产品算法2
        /// <summary>
        /// << Dot-产品
        /// </summary>
        /// <param name="pSrc1">指向第一源矢量</param>
        /// <param name="pSrc2">指向第二源矢量</param>
        /// <param name="len">向量长度</param>
        /// <param name="pDp">计算产品指针</param>
        /// <returns></returns>
        public IppStatus DotProd_32f(IntPtr pSrc1, IntPtr pSrc2, int len, out float pDp)
        {
            return ipps.ippsDotProd_32f(pSrc1, pSrc2, len, out pDp);
        }
        /// <summary>
        /// << Dot-产品
        /// </summary>
        /// <param name="pSrc1">指向第一源矢量</param>
        /// <param name="pSrc2">指向第二源矢量</param>
        /// <param name="len">向量长度</param>
        /// <param name="pDp">计算产品指针</param>
        /// <returns></returns>
        public IppStatus DotProd_32fc(IntPtr pSrc1, IntPtr pSrc2, int len, out Ipp32fc pDp)
        {
            return ipps.ippsDotProd_32fc(pSrc1, pSrc2, len, out pDp);
        }
        #endregion

        #region ippsFilterMedian_32f
        /// <summary>
        /// Median filter
        /// </summary>
        /// <param name="pSrc">Pointer to the input vector.</param>
        /// <param name="pDst">Pointer to the output vector.</param>
        /// <param name="len">Number of elements in the input vector.</param>
        /// <param name="maskSize">Size of the filter mask.</param>
        /// <returns></returns>
        public unsafe IppStatus FilterMedian_32f(IntPtr pSrc, IntPtr pDst, int len, int maskSize)
        {
            return ipps.ippsFilterMedian_32f((float*)pSrc, (float*)pDst, len, maskSize);
        }
        #endregion

        #region ippsVectorSlope_64f

        /// <summary>
        /// Initialize the vector to the slope or line: pDst[n] = offset + slope*n
        /// </summary>
        /// <param name="pDst">指向矢量的指针.</param>
        /// <param name="len">向量长度.</param>
        /// <param name="offset">偏移量.</param>
        /// <param name="slope">斜率系数.</param>
        /// <returns></returns>
        public unsafe IppStatus ippsVectorSlope_64f(IntPtr pDst, int len, double offset, double slope)
        {
            return ipps.ippsVectorSlope_64f((double*)pDst, len, offset, slope);
        }
        #endregion


        #region Gets buffer size for filtering Function
        /// <summary>
        /// Computes the size of the external work buffer for all types of the convolution.
        /// </summary>
        /// <param name="src1Len">Length of the source vector pSvc1</param>
        /// <param name="src2Len">Length of the source vector pSrc2, it should be  src1Len >= src2Len</param>
        /// <param name="dataType">Data type of the part of FIR state and buffers</param>
        /// <param name="algType">Algorithm type of the convolution, is an independent enumerated type that is used to point out the required algorithm for computation.(fft/Conv)</param>
        /// <param name="bufferSize">Pointer to size of the external work buffer in bytes.</param>
        /// <returns></returns>
        public IppStatus ConvolveGetBufferSize(int src1Len, int src2Len, IppDataType dataType, IppEnum algType, out int bufferSize)
        {
            return ipps.ippsConvolveGetBufferSize(src1Len, src2Len, dataType, algType, out bufferSize);
        }

        #endregion

        #region 计算两个矢量的卷积
        /// <summary>
        /// 计算两个矢量的卷积
        /// </summary>
        /// <param name="pSrc1">指向第一源矢量</param>
        /// <param name="src1Len">第一个源矢量长度</param>
        /// <param name="pSrc2">指向第二个源矢量</param>
        /// <param name="src2Len">第二个源矢量长度</param>
        /// <param name="pDst">存储卷积结果</param>
        /// <param name="algType">通过算法的类型完成计算 (fft stand Conv)</param>
        /// <param name="pBuffer">卷积过程临时缓存内存</param>
        /// <returns></returns>
        public unsafe IppStatus Convolve_32f(IntPtr pSrc1, int src1Len, IntPtr pSrc2, int src2Len, IntPtr pDst, IppEnum algType, IntPtr pBuffer)
        {
            return ipps.ippsConvolve_32f((float*)pSrc1, src1Len, (float*)pSrc2, src2Len, (float*)pDst, algType, (Ipp8u*)pBuffer);
        }
        #endregion


        #endregion
    }
}
