using System;

namespace Alsaren.MathLib
{
    /// <summary>
    /// In the vector routines len counts elements, not bytes, while image and matrix routines take
    /// separate Step or Stride values; a wrong value in either reads or writes past the buffer
    /// given.
    /// </summary>
    public interface IVip
    {
        IppStatus Abs_64f(double[] pSrc, double[] pDst, int len);

        IppStatus Add_64f(double[] pSrc1, double[] pSrc2, double[] pDst, int len);

        IppStatus Add_64fc(Ipp64fc[] pSrc1, Ipp64fc[] pSrc2, Ipp64fc[] pDst, int len);

        IppStatus Conj_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, int len);

        /// <summary>
        /// The source is a double[] but the destination is a raw IntPtr, so the caller owns that
        /// memory and must size it for len results before the call.
        /// </summary>
        IppStatus ConjPack_64fc(double[] pSrc, IntPtr pDst, int len);

        /// <summary>
        /// Source data and result share pSrcDst, so the array must already be large enough to hold
        /// lenDst complex elements.
        /// </summary>
        IppStatus ConjPerm_32fc_I(Ipp32fc[] pSrcDst, int lenDst);

        IppStatus ConjPerm_64fc_I(Ipp64fc[] pSrcDst, int lenDst);

        /// <summary>
        /// Each source carries its own length but pDst has none, so it must already hold the full
        /// linear convolution: sources of 5 and 3 elements give 5 + 3 - 1 = 7 outputs.
        /// </summary>
        IppStatus Conv_64f(double[] pSrc1, int lenSrc1, double[] pSrc2, int lenSrc2, double[] pDst);

        IppStatus DivC_64f(double[] pSrc, double val, double[] pDst, int len);

        IppStatus DivC_64f_I(double val, double[] pSrcDst, int len);

        IppStatus DivC_64fc(Ipp64fc[] pSrc, Ipp64fc val, Ipp64fc[] pDst, int len);

        IppStatus Exp_64f(double[] pSrc, double[] pDst, int len);

        /// <summary>
        /// Each FFTFree_* call releases a state made by the FFTInitAlloc_* call with the same
        /// suffix, and the state must not be passed to any transform afterwards.
        /// </summary>
        IppStatus FFTFree_C_32fc(FFTState pFFTSpec);

        IppStatus FFTFree_C_64fc(FFTState pFFTSpec);

        IppStatus FFTFree_R_32f(FFTState pFFTSpec);

        IppStatus FFTFree_R_64f(FFTState pFFTSpec);

        /// <summary>
        /// Forward and inverse transforms read the FFTState from the matching FFTInitAlloc_* call,
        /// so the element type and transform size fixed at init must agree with the arrays passed
        /// here.
        /// </summary>
        IppStatus FFTFwd_CToC_32fc(Ipp32fc[] pSrc, Ipp32fc[] pDst, FFTState pFFTSpec);

        IppStatus FFTFwd_CToC_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, FFTState pFFTSpec);

        IppStatus FFTFwd_RToPack_64f(double[] pSrc, double[] pDst, FFTState pFFTSpec);

        IppStatus FFTFwd_RToPerm_32f(float[] pSrc, float[] pDst, FFTState pFFTSpec);
        /// <summary>
        /// This overload differs from the one above only in the destination type, which lets the
        /// same call fill an Ipp32fc[] instead of a float[].
        /// </summary>
        IppStatus FFTFwd_RToPerm_32f(float[] pSrc, Ipp32fc[] pDst, FFTState pFFTSpec);
        /// <summary>
        /// FFTFwd_RToCCS_32f and FFTInv_CCSToR_32f form a round trip in one packed layout, so a
        /// Perm or Pack result from the other forward calls should not be fed to this inverse.
        /// </summary>
        IppStatus FFTFwd_RToCCS_32f(float[] pSrc, float[] pDst, FFTState pFFTSpec);

        IppStatus FFTInv_CCSToR_32f(float[] pSrc, float[] pDst, FFTState pFFTSpec);

        IppStatus FFTFwd_RToPerm_64f(double[] pSrc, double[] pDst, FFTState pFFTSpec);

        /// <summary>
        /// The order, flag and hint are fixed here, and the out state carries them into every later
        /// transform; check the returned status before using ppFFTSpec.
        /// </summary>
        IppStatus FFTInitAlloc_C_32fc(out FFTState ppFFTSpec, int order, int flag, IppHintAlgorithm hint);

        IppStatus FFTInitAlloc_C_64fc(out FFTState ppFFTSpec, int order, int flag, IppHintAlgorithm hint);

        IppStatus FFTInitAlloc_R_32f(out FFTState ppFFTSpec, int order, int flag, IppHintAlgorithm hint);

        IppStatus FFTInitAlloc_R_64f(out FFTState ppFFTSpec, int order, int flag, IppHintAlgorithm hint);

        IppStatus FFTInv_CToC_32fc(Ipp32fc[] pSrc, Ipp32fc[] pDst, FFTState pFFTSpec);

        IppStatus FFTInv_CToC_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, FFTState pFFTSpec);

        /// <summary>
        /// Filters numIters samples of pSrcDst in place with the taps and delay line held in
        /// pState, so successive calls continue the same filter history.
        /// </summary>
        IppStatus FIR_64fc_I(Ipp64fc[] pSrcDst, int numIters, FIRState pState);

        IppStatus FIRSRInitAlloc_64fc(out FIRState pState, Ipp64fc[] pTaps, int tapsLen, Ipp64fc[] pDlyLine);

        /// <summary>
        /// The delay line enters through pDlySrc and the updated one leaves through pDlyDst, so
        /// passing one call's pDlyDst as the next call's pDlySrc keeps a stream continuous across
        /// blocks.
        /// </summary>
        IppStatus FIRSR_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, int numIters, FIRState pState, Ipp64fc[] pDlySrc, Ipp64fc[] pDlyDst);

        /// <summary>
        /// FIRFree_64fc pairs with FIRInitAlloc_64fc and FIRSRFree_64fc with FIRSRInitAlloc_64fc;
        /// both take the same FIRState type, so the compiler will not catch a mismatched pair.
        /// </summary>
        IppStatus FIRFree_64fc(FIRState pState);

        IppStatus FIRSRFree_64fc(FIRState pState);

        IppStatus FIRInitAlloc_64fc(out FIRState pState, Ipp64fc[] pTaps, int tapsLen, Ipp64fc[] pDlyLine);

        IppStatus IIR_64f_I(double[] pSrcDst, int len, IIRState pState);

        IppStatus IIRFree_64f(IIRState pState);

        /// <summary>
        /// Builds the state from pTaps sized by order and from pDlyLine, after which IIR_64f_I
        /// filters len values in place and IIRFree_64f releases the state.
        /// </summary>
        IppStatus IIRInitAlloc_64f(out IIRState ppState, double[] pTaps, int order, double[] pDlyLine);

        IppStatus Imag_64fc(Ipp64fc[] pSrc, double[] pDstIm, int len);

        /// <summary>
        /// Unlike the other _64fc methods, the source here is a raw IntPtr, so it must point at len
        /// complex values that stay valid for the whole call.
        /// </summary>
        IppStatus Magnitude_64fc(IntPtr pSrc, double[] pDst, int len);
        IppStatus Max_64f(double[] pSrc, int len, out double pMax);

        /// <summary>
        /// Both the maximum and its position come back through out parameters rather than a
        /// destination array.
        /// </summary>
        IppStatus MaxIndx_64f(double[] pSrc, int len, out double pMax, out int pIndx);

        IppStatus MaxIndx_32f(IntPtr pSrc, int len, out float pMax, out int pIndx);

        IppStatus Mul_64f(double[] pSrc1, double[] pSrc2, double[] pDst, int len);

        /// <summary>
        /// The IntPtr overload accepts native memory in place of managed arrays; the caller must
        /// keep all three blocks allocated and sized for len doubles during the call.
        /// </summary>
        IppStatus Mul_64f(IntPtr pSrc1, IntPtr pSrc2, IntPtr pDst, int len);

        IppStatus Mul_64fc(Ipp64fc[] pSrc1, Ipp64fc[] pSrc2, Ipp64fc[] pDst, int len);

        /// <summary>
        /// pSrc is multiplied into pSrcDst, which is overwritten, while pSrc itself is left as
        /// passed.
        /// </summary>
        IppStatus Mul_64fc_I(Ipp64fc[] pSrc, Ipp64fc[] pSrcDst, int len);

        IppStatus MulC_64f(double[] pSrc, double val, double[] pDst, int len);

        IppStatus MulC_64f(IntPtr pSrc, double val, IntPtr pDst, int len);

        IppStatus MulC_64fc(Ipp64fc[] pSrc, Ipp64fc val, Ipp64fc[] pDst, int len);

        /// <summary>
        /// Operates on arrays in the Pack layout produced by FFTFwd_RToPack_64f, so both inputs
        /// must come from that layout with the same length.
        /// </summary>
        IppStatus MulPack_64f(double[] pSrc1, double[] pSrc2, double[] pDst, int length);

        IppStatus Norm_L2_64fc64f(Ipp64fc[] pSrc, int len, out double pNorm);

        IppStatus Real_64fc(Ipp64fc[] pSrc, double[] pDstRe, int len);

        /// <summary>
        /// Combines two real arrays of len elements into complex values; Real_64fc and Imag_64fc
        /// above split them back apart.
        /// </summary>
        IppStatus RealToCplx_64f(double[] pSrcRe, double[] pSrcIm, Ipp64fc[] pDst, int len);

        /// <summary>
        /// dstLen and phase are passed by ref, so their updated values return to the caller, and
        /// carrying phase into the next call lets a long stream be split into blocks.
        /// </summary>
        IppStatus SampleDown_64fc(Ipp64fc[] pSrc, int srcLen, Ipp64fc[] pDst, ref int dstLen, int factor, ref int phase);

        IppStatus Sub_64f(double[] pSrc1, double[] pSrc2, double[] pDst, int len);

        IppStatus Sub_64fc(Ipp64fc[] pSrc1, Ipp64fc[] pSrc2, Ipp64fc[] pDst, int len);

        IppStatus SubC_64f_I(double val, double[] pSrcDst, int len);

        IppStatus Sum_64f(double[] pSrc, int len, out double pSum);
        /// <summary>
        /// The level is a real number while the elements and the replacement value are complex; the
        /// GT and LT forms differ only in the direction of the test.
        /// </summary>
        IppStatus Threshold_GTVal_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, int len, double level, Ipp64fc value);

        IppStatus Threshold_LTVal_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, int len, double level, Ipp64fc value);
        /// <summary>
        /// One input array a yields two output arrays r1 and r2, each holding n elements.
        /// </summary>
        IppStatus SinCos_64f_A53(double[] a, double[] r1, double[] r2, int n);
        /// <summary>
        /// Returns void, so no status reports failure; pBuffer is caller scratch and widthHeight is
        /// the side of the square input.
        /// </summary>
        void EigenValuesVectorsSym_m_32f(float[] pSrc, int srcStride1, int srcStride2, float[] pBuffer, float[] pDstVectors, int dstStride1, int dstStride2, float[] pDstValues, int widthHeight);

        IppStatus Pow_32f_A21(IntPtr a, IntPtr b, IntPtr r, int n);

        IppStatus Ln_32f_A21(IntPtr a, IntPtr r, int n);

        IppStatus Log10_32f_A21(IntPtr a, IntPtr r, int n);

        IppStatus Copy_va_32f_SS(IntPtr pSrc, int srcStride0, int srcStride2, IntPtr pDst, int dstStride0, int dstStride2, int len, int count);

        IppStatus Sub_vc_32f(IntPtr pSrc, int srcStride, float sumI, IntPtr pDst, int dstStride, int len);

        IppStatus Mul_mv_32f(IntPtr pSrc1, int src1Stride1, int src1Stride2, int len1, int len2, IntPtr pDst1, int dstSff1, int dstLen1, IntPtr pDst2, int dstSff2);

        /// <summary>
        /// The dot product returns through the out Amplitude argument, not through a destination
        /// pointer.
        /// </summary>
        IppStatus DotProduct_vv_64f(IntPtr pSrc1, int sfd1, IntPtr pSrc2, int sfd2, out double Amplitude, int len);

        IppStatus Mul_mc_64f(IntPtr pSrc, int srcStride1, int srcStride2, double dpValue, IntPtr pSrcDst, int srcDstStride1, int srcDstStride2, int len, int count);

        /// <summary>
        /// Both operands give their width and height, which must agree on the shared dimension: a
        /// 3x4 matrix times a 4x2 matrix gives a 3x2 result.
        /// </summary>
        IppStatus Mul_mm_64f(IntPtr pSrc1, int src1Stride1, int src1Stride2, int src1Width, int src1Height, IntPtr pSrc2, int src2Stride1, int src2Stride2, int src2Width, int src2Height, IntPtr pDst, int dstStride1, int dstStride2);

        IppStatus Mul_mt_64f(IntPtr pSrc1, int src1Stride1, int src1Stride2, int src1Width, int src1Height, IntPtr pSrc2, int src2Stride1, int src2Stride2, int src2Width, int src2Height, IntPtr pDst, int dstStride1, int dstStride2);

        IppStatus Mul_mc_32f(IntPtr pSrc, int srcStride1, int srcStride2, float dpValue, IntPtr pSrcDst, int srcDstStride1, int srcDstStride2, int len, int count);

        IppStatus Mul_tm_32f(IntPtr pSrc1, int src1Stride1, int src1Stride2, int len1, int height1, IntPtr pSrc2, int src2Stride1, int src2Stride2, int len2, int height2, IntPtr pDst, int dstStride1, int dstStride2);

        IppStatus Mul_tm_64f(IntPtr pSrc1, int src1Stride1, int src1Stride2, int len1, int height1, IntPtr pSrc2, int src2Stride1, int src2Stride2, int len2, int height2, IntPtr pDst, int dstStride1, int dstStride2);

        /// <summary>
        /// Needs caller-provided pBuffer scratch, and widthHeight is the side of the square matrix
        /// being inverted.
        /// </summary>
        IppStatus Invert_m_64f(IntPtr pSrc, int srcStride1, int srcStride2, IntPtr pBuffer, IntPtr pDst, int dstStride1, int dstStride2, int widthHeight);

        IppStatus Add_mm_64f(IntPtr pSrc1, int src1Stride1, int src1Stride2, IntPtr pSrc2, int src2Stride1, int src2Stride2, IntPtr pDst, int dstStride1, int dstStride2, int len, int diff);

        IppStatus Add_mm_32f(IntPtr pSrc1, int src1Stride1, int src1Stride2, IntPtr pSrc2, int src2Stride1, int src2Stride2, IntPtr pDst, int dstStride1, int dstStride2, int len, int diff);

        IppStatus Sub_mm_64f(IntPtr pSrc1, int src1Stride1, int src1Stride2, IntPtr pSrc2, int src2Stride1, int src2Stride2, IntPtr pDst, int dstStride1, int dstStride2, int len, int diff);

        IppStatus Sub_mm_32f(IntPtr pSrc1, int src1Stride1, int src1Stride2, IntPtr pSrc2, int src2Stride1, int src2Stride2, IntPtr pDst, int dstStride1, int dstStride2, int len, int diff);

        IppStatus LoadIdentity_ma_32f(IntPtr pMatrix, int matrixSize, int src1Stride1, int src1Stride2, int len, int diff, int count);

        IppStatus LoadIdentity_ma_64f(IntPtr pMatrix, int matrixSize, int src1Stride1, int src1Stride2, int len, int diff, int count);

        IppStatus DotProduct_vava_32f(IntPtr pSrc1, int src1Stride0, int src1Stride2, IntPtr pSrc2, int src2Stride0, int src2Stride2, IntPtr pDst, int len, int count);

        void Convert_8u32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize);

        void Copy_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize);

        /// <summary>
        /// The reverse of Convert_8u32f_C1R takes a rounding mode because float values must be
        /// reduced to whole bytes, and unlike that method it returns a status.
        /// </summary>
        IppStatus Convert_32f8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, IppRoundMode roundMode);

        /// <summary>
        /// The size reported here is for the pBuffer passed to FilterGaussBorder_32f_C1R, so the
        /// roi and kernel sizes must match those used in that call.
        /// </summary>
        void FilterGaussGetBufferSize_32f_C1R(IppiSize roiSize, int kernalSize, out int pBufferSize);
        /// <summary>
        /// topBorderHeight and leftBorderWidth place the source inside the destination: a 100x80
        /// source in a 104x84 destination with top and left borders of 2 also leaves 2 pixels on
        /// the right and bottom.
        /// </summary>
        void CopyWrapBorder_32s_C1R(IntPtr pSrc, int srcStep, IppiSize srcRoiSize, IntPtr pDst, int dstStep, IppiSize dstRoiSize, int topBorderHeight, int leftBorderWidth);
        /// <summary>
        /// Inverse wavelet setup: build pSpec from the low and high pass taps, size scratch with
        /// WTInvGetBufSize_C1R, run WTInv_32f_C1R, then release with WTInvFree_32f_C1R.
        /// </summary>
        void WTInvInitAlloc_32f_C1R(out IntPtr pSpec, float[] pTapsLow, int lenLow, int anchorLow, float[] pTapsHigh, int lenHigh, int anchorHigh);

        void WTInvInitAlloc_32f_C1R(out IntPtr pSpec, IntPtr pTapsLow, int lenLow, int anchorLow, IntPtr pTapsHigh, int lenHigh, int anchorHigh);

        void WTInvGetBufSize_C1R(IntPtr pSpec, out int pSize);

        /// <summary>
        /// Rebuilds one image from four source planes, one approximation and three detail planes,
        /// each with its own step.
        /// </summary>
        void WTInv_32f_C1R(IntPtr pApproxSrc, int approxStep, IntPtr pDetailXSrc, int detailXStep, IntPtr pDetailYSrc, int detailYStep, IntPtr pDetailXYSrc, int detailXYStep, IppiSize srcRoiSize, IntPtr pDst, int dstStep, IntPtr pSpec, IntPtr pBuffer);
        void WTInvFree_32f_C1R(IntPtr pSpecInv);
        /// <summary>
        /// The forward wavelet follows the same order as the inverse: WTFwdInitAlloc, then
        /// WTFwdGetBufSize_C1R, then WTFwd_32f_C1R, then WTFwdFree_32f_C1R.
        /// </summary>
        void WTFwdInitAlloc_32f_C1R(out IntPtr pSpec, float[] pTapsLow, int lenLow, int anchorLow, float[] pTapsHigh, int lenHigh, int anchorHigh);

        void WTFwdInitAlloc_32f_C1R(out IntPtr pSpec, IntPtr pTapsLow, int lenLow, int anchorLow, IntPtr pTapsHigh, int lenHigh, int anchorHigh);

        void WTFwdGetBufSize_C1R(IntPtr pSpec, out int pSize);

        void WTFwd_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pApproxDst, int approxStep, IntPtr pDetailXDst, int detailXStep, IntPtr pDetailYDst, int detailYStep, IntPtr pDetailXYDst, int detailXyStep, IppiSize dstRoiSize, IntPtr pSpec, IntPtr pBuffer);

        /// <summary>
        /// The fill value is an int even though the image holds floats.
        /// </summary>
        void CopyConstBorder_32f_C1R(IntPtr pSrc, int srcStep, IppiSize srcRoiSize, IntPtr pDst, int dstStep, IppiSize dstRoiSize, int topBorderHeight, int leftBorderWidth, int value);

        void FilterGaussBorder_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, int KernelSize, float sigma, IppiBorderType borderType, float borderValue, IntPtr pBuffer);

        void CopyReplicateBorder_32f_C1R(IntPtr pSrc, int srcStep, IppiSize srcRoiSize, IntPtr pDst, int dstStep, IppiSize dstRoiSize, int topBorderHeight, int leftBorderWidth);

        void WTFwdFree_32f_C1R(IntPtr pSpec);
        void FilterGauss_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, IppiMaskSize mask);
        /// <summary>
        /// This C1IR form edits pSrcDst in place, while the C1R form further down writes to a
        /// separate pDst.
        /// </summary>
        IppStatus Threshold_LTValGTVal_32f_C1IR(IntPtr pSrcDst, int srcDstStep, IppiSize roiSize, float thresholdLT, float valueLT, float thresholdGT, float valueGT);

        /// <summary>
        /// Bilateral filtering runs in three steps: this call sizes the spec for the maximum sizes,
        /// FilterBilateralInit_8u_C1R fills caller memory at pSpec, and FilterBilateral_8u_C1R uses
        /// it with sizes that must not exceed those maxima.
        /// </summary>
        void FilterBilateralGetBufSize_8u_C1R(IppiFilterBilateralType filter, IppiSize maxDstRoiSize, IppiSize maxKernelSize, out int pBufferSize);
        void FilterBilateralInit_8u_C1R(IppiFilterBilateralType filter, IppiSize maxKernelSize, float valSquareSigma, float posSquareSigma, int stepInKernel, IntPtr pSpec);
        void FilterBilateral_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize dstRoiSize, IppiSize kernelSize, IntPtr pSpec);
        void NormRel_L1_8u_C1R(IntPtr pSrcDst, int src1Step, IntPtr pSrc2, int src2Step, IppiSize roiSize, out double pValue);
        /// <summary>
        /// The row step comes back in bytes and separately from the pointer, so later C1R calls
        /// should get that value rather than one computed from the width; a 100-pixel float row
        /// needs at least 400 bytes.
        /// </summary>
        FloatPtr Malloc_32f_C1(int widthPixels, int heightPixels, out int pStepBytes);
        void Mean_StdDev_32f_C1R(IntPtr pSrc, int srcStep, IppiSize roiSize, out double pMean, out double pStdDev);

        void Add_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize);

        void DivC_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize);

        void Threshold_LT_32f_C1IR(IntPtr pSrcDst, int srcDstStep, IppiSize roiSize, float threshold);

        void Div_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, IppiSize roiSize);

        IppStatus Set_32f_C1R(float value, IntPtr pDst, int dstStep, IppiSize roiSize);

        IppStatus Sub_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, IppiSize roiSize);

        void SubC_32f_C1R(IntPtr pSrc, int srcStep, float value, IntPtr pDst, int dstStep, IppiSize roiSize);
        void AddSquare_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize);
        IppStatus MulC_32f_C1R(float value, IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize);
        IppStatus MulC_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize);

        IppStatus AddC_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize);

        IppStatus SubC_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize);

        IppStatus Threshold_LTValGTVal_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep,
             IppiSize roiSize, float thresholdLT, float valueLT, float thresholdGT, float valueGT);

        IppStatus Mul_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, IppiSize roiSize);

        IppStatus Mul_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDest, int srcDestStep, IppiSize roiSize);

        IppStatus Add_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, IppiSize roiSize);

        IppStatus Sub_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize);

        IppStatus Div_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize);

        IppStatus Copy_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize);

        IppStatus Copy_8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize);

        IppStatus AddProduct_32f_C1IR(IntPtr pSrc1, int src1Step, IntPtr pSrc2,
                                             int src2Step, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize);

        BytePtr Malloc_8u_C1(int widthPixels, int heightPixels, out int pStepBytes);

        IppStatus Sqrt_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize);

        /// <summary>
        /// Planar output takes one pointer per plane in pDst, three for the P3 form and four for
        /// the AP4 form, while the packed side uses a single pointer.
        /// </summary>
        IppStatus BGRToHLS_8u_C3P3R(IntPtr pSrc, int srcStep, IntPtr[] pDst, int dstStep, IppiSize roiSize);

        IppStatus BGRToHLS_8u_AC4P4R(IntPtr pSrc, int srcStep, IntPtr[] pDst, int dstStep, IppiSize roiSize);

        IppStatus HLSToBGR_8u_P3C3R(IntPtr[] pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize);

        IppStatus HLSToBGR_8u_AP4C4R(IntPtr[] pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize);

        IppStatus RGBToGray_8u_AC4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize);

        /// <summary>
        /// The buffer size depends on both image sizes, the data type, the channel count and
        /// algType, so Conv_32f_C1R must be called with the same values and a buffer at least that
        /// large.
        /// </summary>
        IppStatus ConvGetBufferSize(IppiSize src1Size, IppiSize src2Size,
                                                   IppDataType dataType, int numChannels,
                                                   IppEnum algType, out int pBufferSize);

        IppStatus Conv_32f_C1R(IntPtr pSrc1, int src1Step, IppiSize src1Size,
                                           IntPtr pSrc2, int src2Step, IppiSize src2Size,
                                           IntPtr pDst, int dstStep, IppEnum algType, IntPtr pBuffer);

        IppStatus Transpose_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize);

        IppStatus Transpose_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize);

        /// <summary>
        /// These 3D routines take a single pointer and no step, with the image and kernel sizes
        /// describing the whole block.
        /// </summary>
        IppStatus MeanFilter_16u_3D(IntPtr pDepth, IppiSize imgSize, IppiSize kerSize);

        IppStatus MeidanFilter_16u_3D(IntPtr pDepth, IppiSize imgSize, IppiSize kerSize);

        IppStatus FilterBoxBorder_32f_C1R_3D(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, IppiSize maskSize, IppiBorderType border);

        IppStatus FilterGaussianBorder_32f_C1R_3D(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize imgSize, float fSigma, int kerSize, float borderValue);

        IppStatus FilterSobelHorizBorder_32f_C1R_3D(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize imgSize, float borderValue);

        IppStatus FilterSobelVertBorder_32f_C1R_3D(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize imgSize, float borderValue);

        IppStatus ResizeLanczos_32f_C1R_3D(IntPtr pSrc, IppiSize srcSize, IntPtr pDst, IppiSize dstSize);

        IppStatus AlphaComp_8u_AC4R_3D(IntPtr pSrc1, IntPtr pSrc2, IppiRect srcROI, IntPtr pDst, IppiRect dstROI);

        /// <summary>
        /// These 2D transforms take only pointers and sizes, with no spec argument and no separate
        /// init or free call.
        /// </summary>
        IppStatus FFTFwd_CToC_32fc_C1R_2D_Image(IntPtr pSrc, IppiSize srcSize, IntPtr pDst, IppiSize dstSize);

        IppStatus FFTInv_CToC_32fc_C1R_2D_Image(IntPtr pSrc, IppiSize srcSize, IntPtr pDst, IppiSize dstSize);

        IppStatus DFTFwd_RToPack_32f_C1R_2D_Image(IntPtr pSrc, IppiSize srcSize, IntPtr pDst, IppiSize dstSize);

        IppStatus DFTInv_PackToR_32f_C1R_2D_Image(IntPtr pSrc, IppiSize srcSize, IntPtr pDst, IppiSize dstSize);

        IppStatus FilterBoxBorderGetBufferSize(IppiSize roiSize, IppiSize maskSize, IppDataType dataType, int numChannels, out int pBufferSize);

        /// <summary>
        /// Needs scratch sized by FilterBoxBorderGetBufferSize with the same roi, mask, type and
        /// channel count, and the border value is passed as a pointer.
        /// </summary>
        IppStatus FilterBoxBorder_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, IppiSize maskSize, IppiBorderType border, IntPtr borderValue, IntPtr pBuffer);

        IppStatus FilterBoxBorder_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, IppiSize maskSize, IppiBorderType border, IntPtr borderValue, IntPtr pBuffer);

        /// <summary>
        /// The argument order here puts the destination first and the source second, the reverse of
        /// most methods above.
        /// </summary>
        IppStatus filter_gaussian_coronal_3x3_3D(IntPtr dst, IntPtr src, int width, int height, int depth);

        IppStatus filter_gaussian_coronal_5x5_3D(IntPtr dst, IntPtr src, int width, int height, int depth);

        IppStatus filter_gaussian_coronal_7x7_3D(IntPtr dst, IntPtr src, int width, int height, int depth);

        /// <summary>
        /// Works in place on src_dst using buf as scratch, with row selecting the slice to process.
        /// </summary>
        IppStatus filter_gaussian_transection_3x3_3D(IntPtr src_dst, IntPtr buf, int width, int height, int depth, int row);

        IppStatus filter_gaussian_transection_5x5_3D(IntPtr src_dst, IntPtr buf, int width, int height, int depth, int row);

        IppStatus filter_gaussian_transection_7x7_3D(IntPtr src_dst, IntPtr buf, int width, int height, int depth, int row);

        /// <summary>
        /// The border type is a plain int here, not the IppiBorderType enum used elsewhere.
        /// </summary>
        IppStatus FilterBorder_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pKernel, int kernelStep,
       IppiSize kernelSize, IntPtr pDst, int dstStep, IppiSize imgSize, int borderType);
        /// <summary>
        /// Two release methods take a raw IntPtr, so the pointer behind a wrapper from the Malloc
        /// methods must be kept until it is freed.
        /// </summary>
        void ippiFree(IntPtr ptr);
        BytePtr Malloc_8u(int len);

        FloatPtr Malloc_32f(int len);

        VIntPtr Malloc_32s(int len);

        void Free(IntPtr ptr);

        void Add_32f_I(IntPtr pSrc, IntPtr pDst, int len);
        void Sub_32f_I(IntPtr pSrc, IntPtr pDst, int len);
        void DivC_32f(IntPtr pSrc, float val, IntPtr pDst, int len);
        void Add_32f(IntPtr pSrc1, IntPtr pSrc2, IntPtr pDst, int len);
        void DivC_32f_I(float val, IntPtr pSrcDst, int len);
        void Mul_32f(IntPtr pSrc1, IntPtr pSrc2, IntPtr pDst, int len);
        void Sqr_32f_I(IntPtr pSrcDst, int len);
        void AddC_32f_I(float val, IntPtr pSrcDst, int len);

        void Mul_32f_I(IntPtr pSrc, IntPtr pSrcDst, int len);

        void SubC_32f_I(float val, IntPtr pSrcDst, int len);
        void Sqrt_32f(IntPtr pSrc, IntPtr pDst, int len);
        void Div_32f_I(IntPtr pSrc, IntPtr pSrcDst, int len);
        void MulC_32f_I(float val, IntPtr pSrcDst, int len);
        void Copy_32f(IntPtr pSrc, IntPtr pDst, int len);
        void Set_32f(float val, IntPtr pDst, int len);
        void Zero_32f(IntPtr pDst, int len);
        void VectorRamp_32f(IntPtr pDst, int len, float offset, float slope);
        void Sum_32f(IntPtr pSrc, int len, out float pSum, IppHintAlgorithm hint);
        void Set_32s(int val, IntPtr pDst, int len);
        void MulC_32f(IntPtr pSrc, float val, IntPtr pDst, int len);
        void Zero_8u(IntPtr pDst, int len);
        DoublePtr Malloc_64f(int len);

        /// <summary>
        /// Takes float offset and slope even though it fills doubles, while ippsVectorSlope_64f
        /// below takes doubles for both.
        /// </summary>
        IppStatus VectorRamp_64f(IntPtr pDst, int len, float offset, float slope);

        IppStatus Copy_64f(IntPtr pSrc, IntPtr pDst, int len);

        IppStatus Mul_32fc(IntPtr pSrc1, IntPtr pSrc2, IntPtr pDst, int len);

        IppStatus Mul_32fc_I(IntPtr pSrc, IntPtr pSrcDst, int len);

        IppStatus WinHann_32f_I(IntPtr pSrcDst, int len);

        IppStatus Mul_32f32fc_I(IntPtr pSrc, IntPtr pSrcDst, int len);

        IppStatus WinHamming_32f_I(IntPtr pSrcDst, int len);

        IppStatus Conj_64fc_I(IntPtr pSrcDst, int len);

        /// <summary>
        /// Fills pDst with len complex samples built from magn, rFreq and pPhase.
        /// </summary>
        IppStatus Tone_Direct_32fc(IntPtr pDst, int len, float magn, float rFreq, float pPhase, IppHintAlgorithm hint);

        IppStatus DotProd_32f(IntPtr pSrc1, IntPtr pSrc2, int len, out float pDp);

        IppStatus DotProd_32fc(IntPtr pSrc1, IntPtr pSrc2, int len, out Ipp32fc pDp);

        IppStatus FilterMedian_32f(IntPtr pSrc, IntPtr pDst, int len, int maskSize);

        IppStatus ippsVectorSlope_64f(IntPtr pDst, int len, double offset, double slope);

        /// <summary>
        /// The size reported here is for the pBuffer of Convolve_32f, so both lengths, the data
        /// type and algType must match in that call.
        /// </summary>
        IppStatus ConvolveGetBufferSize(int src1Len, int src2Len, IppDataType dataType, IppEnum algType, out int bufferSize);

        IppStatus Convolve_32f(IntPtr pSrc1, int src1Len, IntPtr pSrc2, int src2Len, IntPtr pDst, IppEnum algType, IntPtr pBuffer);
    }
}
