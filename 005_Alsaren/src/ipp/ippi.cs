#define HALCONcs

using System;
using System.Runtime.InteropServices;
using Alsaren.MathLib;

namespace ipp {
    /// <summary>
    /// The native ippi entry points the image process implementation calls, declared with the
    /// argument types it passes.
    /// </summary>
    internal unsafe partial class ippi
    {
        internal const string libname = "ippi-8.0.dll";

        [DllImport(libname, EntryPoint = "ippiAddC_32f_C1IR")]
        public static extern IppStatus ippiAddC_32f_C1IR(float p0, float* p1, int p2, IppiSize p3);

        [DllImport(libname, EntryPoint = "ippiAdd_32f_C1IR")]
        public static extern IppStatus ippiAdd_32f_C1IR(float* p0, int p1, float* p2, int p3, IppiSize p4);

        [DllImport(libname, EntryPoint = "ippiAdd_32f_C1R")]
        public static extern IppStatus ippiAdd_32f_C1R(float* p0, int p1, float* p2, int p3, float* p4, int p5, IppiSize p6);

        [DllImport(libname, EntryPoint = "ippiAlphaComp_8u_AC4R")]
        public static extern IppStatus ippiAlphaComp_8u_AC4R(byte* p0, int p1, byte* p2, int p3, byte* p4, int p5, IppiSize p6, IppiAlphaType p7);

        [DllImport(libname, EntryPoint = "ippiConvGetBufferSize")]
        public static extern IppStatus ippiConvGetBufferSize(IppiSize p0, IppiSize p1, IppDataType p2, int p3, IppEnum p4, out int p5);

        [DllImport(libname, EntryPoint = "ippiConv_32f_C1R")]
        public static extern IppStatus ippiConv_32f_C1R(float* p0, int p1, IppiSize p2, float* p3, int p4, IppiSize p5, float* p6, int p7, IppEnum p8, byte* p9);

        [DllImport(libname, EntryPoint = "ippiConvert_32f8u_C1R")]
        public static extern IppStatus ippiConvert_32f8u_C1R(float* p0, int p1, byte* p2, int p3, IppiSize p4, IppRoundMode p5);

        [DllImport(libname, EntryPoint = "ippiConvert_8u32f_C1R")]
        public static extern IppStatus ippiConvert_8u32f_C1R(byte* p0, int p1, float* p2, int p3, IppiSize p4);

        [DllImport(libname, EntryPoint = "ippiCopyConstBorder_32f_C1R")]
        public static extern IppStatus ippiCopyConstBorder_32f_C1R(float* p0, int p1, IppiSize p2, float* p3, int p4, IppiSize p5, int p6, int p7, int p8);

        [DllImport(libname, EntryPoint = "ippiCopyReplicateBorder_16u_C1R")]
        public static extern IppStatus ippiCopyReplicateBorder_16u_C1R(ushort* p0, int p1, IppiSize p2, ushort* p3, int p4, IppiSize p5, int p6, int p7);

        [DllImport(libname, EntryPoint = "ippiCopyReplicateBorder_32f_C1R")]
        public static extern IppStatus ippiCopyReplicateBorder_32f_C1R(float* p0, int p1, IppiSize p2, float* p3, int p4, IppiSize p5, int p6, int p7);

        [DllImport(libname, EntryPoint = "ippiCopyWrapBorder_32s_C1R")]
        public static extern IppStatus ippiCopyWrapBorder_32s_C1R(int* p0, int p1, IppiSize p2, int* p3, int p4, IppiSize p5, int p6, int p7);

        [DllImport(libname, EntryPoint = "ippiCopy_32f_C1R")]
        public static extern IppStatus ippiCopy_32f_C1R(float* p0, int p1, float* p2, int p3, IppiSize p4);

        [DllImport(libname, EntryPoint = "ippiCopy_8u_C1R")]
        public static extern IppStatus ippiCopy_8u_C1R(byte* p0, int p1, byte* p2, int p3, IppiSize p4);

        [DllImport(libname, EntryPoint = "ippiCopy_8u_C4R")]
        public static extern IppStatus ippiCopy_8u_C4R(byte* p0, int p1, byte* p2, int p3, IppiSize p4);

        [DllImport(libname, EntryPoint = "ippiDFTFwd_CToC_32fc_C1R")]
        public static extern IppStatus ippiDFTFwd_CToC_32fc_C1R(Ipp32fc* p0, int p1, Ipp32fc* p2, int p3, IppiDFTSpec_C_32fc* p4, byte* p5);

        [DllImport(libname, EntryPoint = "ippiDFTFwd_RToPack_32f_C1R")]
        public static extern IppStatus ippiDFTFwd_RToPack_32f_C1R(float* p0, int p1, float* p2, int p3, IppiDFTSpec_R_32f* p4, byte* p5);

        [DllImport(libname, EntryPoint = "ippiDFTGetSize_C_32fc")]
        public static extern IppStatus ippiDFTGetSize_C_32fc(IppiSize p0, int p1, IppHintAlgorithm p2, int* p3, int* p4, int* p5);

        [DllImport(libname, EntryPoint = "ippiDFTGetSize_R_32f")]
        public static extern IppStatus ippiDFTGetSize_R_32f(IppiSize p0, int p1, IppHintAlgorithm p2, int* p3, int* p4, int* p5);

        [DllImport(libname, EntryPoint = "ippiDFTInit_C_32fc")]
        public static extern IppStatus ippiDFTInit_C_32fc(IppiSize p0, int p1, IppHintAlgorithm p2, IppiDFTSpec_C_32fc* p3, byte* p4);

        [DllImport(libname, EntryPoint = "ippiDFTInit_R_32f")]
        public static extern IppStatus ippiDFTInit_R_32f(IppiSize p0, int p1, IppHintAlgorithm p2, IppiDFTSpec_R_32f* p3, byte* p4);

        [DllImport(libname, EntryPoint = "ippiDFTInv_CToC_32fc_C1R")]
        public static extern IppStatus ippiDFTInv_CToC_32fc_C1R(Ipp32fc* p0, int p1, Ipp32fc* p2, int p3, IppiDFTSpec_C_32fc* p4, byte* p5);

        [DllImport(libname, EntryPoint = "ippiDFTInv_PackToR_32f_C1R")]
        public static extern IppStatus ippiDFTInv_PackToR_32f_C1R(float* p0, int p1, float* p2, int p3, IppiDFTSpec_R_32f* p4, byte* p5);

        [DllImport(libname, EntryPoint = "ippiDivC_32f_C1IR")]
        public static extern IppStatus ippiDivC_32f_C1IR(float p0, float* p1, int p2, IppiSize p3);

        [DllImport(libname, EntryPoint = "ippiDiv_32f_C1IR")]
        public static extern IppStatus ippiDiv_32f_C1IR(float* p0, int p1, float* p2, int p3, IppiSize p4);

        [DllImport(libname, EntryPoint = "ippiDiv_32f_C1R")]
        public static extern IppStatus ippiDiv_32f_C1R(float* p0, int p1, float* p2, int p3, float* p4, int p5, IppiSize p6);

        [DllImport(libname, EntryPoint = "ippiFilterBilateralGetBufSize_8u_C1R")]
        public static extern IppStatus ippiFilterBilateralGetBufSize_8u_C1R(IppiFilterBilateralType p0, IppiSize p1, IppiSize p2, out int p3);

        [DllImport(libname, EntryPoint = "ippiFilterBilateralInit_8u_C1R")]
        public static extern IppStatus ippiFilterBilateralInit_8u_C1R(IppiFilterBilateralType p0, IppiSize p1, float p2, float p3, int p4, IntPtr p5);

        [DllImport(libname, EntryPoint = "ippiFilterBilateral_8u_C1R")]
        public static extern IppStatus ippiFilterBilateral_8u_C1R(byte* p0, int p1, byte* p2, int p3, IppiSize p4, IppiSize p5, IntPtr p6);

        [DllImport(libname, EntryPoint = "ippiFilterBorderGetSize")]
        public static extern IppStatus ippiFilterBorderGetSize(IppiSize p0, IppiSize p1, IppDataType p2, IppDataType p3, int p4, int* p5, int* p6);

        [DllImport(libname, EntryPoint = "ippiFilterBorderInit_16s")]
        public static extern IppStatus ippiFilterBorderInit_16s(short* p0, IppiSize p1, int p2, IppDataType p3, int p4, IppRoundMode p5, IppiFilterBorderSpec* p6);

        [DllImport(libname, EntryPoint = "ippiFilterBorderInit_32f")]
        public static extern IppStatus ippiFilterBorderInit_32f(float* p0, IppiSize p1, IppDataType p2, int p3, IppRoundMode p4, IppiFilterBorderSpec* p5);

        [DllImport(libname, EntryPoint = "ippiFilterBorder_16u_C1R")]
        public static extern IppStatus ippiFilterBorder_16u_C1R(ushort* p0, int p1, ushort* p2, int p3, IppiSize p4, IppiBorderType p5, ushort[] p6, IppiFilterBorderSpec* p7, byte* p8);

        [DllImport(libname, EntryPoint = "ippiFilterBorder_32f_C1R")]
        public static extern IppStatus ippiFilterBorder_32f_C1R(float* p0, int p1, float* p2, int p3, IppiSize p4, IppiBorderType p5, float[] p6, IppiFilterBorderSpec* p7, byte* p8);

        [DllImport(libname, EntryPoint = "ippiFilterBorder_8u_C1R")]
        public static extern IppStatus ippiFilterBorder_8u_C1R(byte* p0, int p1, byte* p2, int p3, IppiSize p4, IppiBorderType p5, byte[] p6, IppiFilterBorderSpec* p7, byte* p8);

        [DllImport(libname, EntryPoint = "ippiFilterBoxBorderGetBufferSize")]
        public static extern IppStatus ippiFilterBoxBorderGetBufferSize(IppiSize p0, IppiSize p1, IppDataType p2, int p3, out int p4);

        [DllImport(libname, EntryPoint = "ippiFilterBoxBorder_32f_C1R")]
        public static extern IppStatus ippiFilterBoxBorder_32f_C1R(float* p0, int p1, float* p2, int p3, IppiSize p4, IppiSize p5, IppiBorderType p6, float* p7, byte* p8);

        [DllImport(libname, EntryPoint = "ippiFilterBoxBorder_8u_C1R")]
        public static extern IppStatus ippiFilterBoxBorder_8u_C1R(byte* p0, int p1, byte* p2, int p3, IppiSize p4, IppiSize p5, IppiBorderType p6, byte* p7, byte* p8);

        [DllImport(libname, EntryPoint = "ippiFilterGauss_32f_C1R")]
        public static extern IppStatus ippiFilterGauss_32f_C1R(float* p0, int p1, float* p2, int p3, IppiSize p4, IppiMaskSize p5);

        [DllImport(libname, EntryPoint = "ippiFilterMedianBorderGetBufferSize")]
        public static extern IppStatus ippiFilterMedianBorderGetBufferSize(IppiSize p0, IppiSize p1, IppDataType p2, int p3, int* p4);

        [DllImport(libname, EntryPoint = "ippiFilterMedianBorder_16u_C1R")]
        public static extern IppStatus ippiFilterMedianBorder_16u_C1R(ushort* p0, int p1, ushort* p2, int p3, IppiSize p4, IppiSize p5, IppiBorderType p6, int p7, byte* p8);

        [DllImport(libname, EntryPoint = "ippiFilterSobelHorizBorderGetBufferSize")]
        public static extern IppStatus ippiFilterSobelHorizBorderGetBufferSize(IppiSize p0, IppiMaskSize p1, IppDataType p2, IppDataType p3, int p4, int* p5);

        [DllImport(libname, EntryPoint = "ippiFilterSobelHorizBorder_32f_C1R")]
        public static extern IppStatus ippiFilterSobelHorizBorder_32f_C1R(float* p0, int p1, float* p2, int p3, IppiSize p4, IppiMaskSize p5, IppiBorderType p6, float p7, byte* p8);

        [DllImport(libname, EntryPoint = "ippiFilterSobelVertBorderGetBufferSize")]
        public static extern IppStatus ippiFilterSobelVertBorderGetBufferSize(IppiSize p0, IppiMaskSize p1, IppDataType p2, IppDataType p3, int p4, int* p5);

        [DllImport(libname, EntryPoint = "ippiFilterSobelVertBorder_32f_C1R")]
        public static extern IppStatus ippiFilterSobelVertBorder_32f_C1R(float* p0, int p1, float* p2, int p3, IppiSize p4, IppiMaskSize p5, IppiBorderType p6, float p7, byte* p8);

        [DllImport(libname, EntryPoint = "ippiFree")]
        public static extern void ippiFree(void* p0);

        [DllImport(libname, EntryPoint = "ippiMalloc_32f_C1")]
        public static extern float* ippiMalloc_32f_C1(int p0, int p1, out int p2);

        [DllImport(libname, EntryPoint = "ippiMalloc_8u_C1")]
        public static extern byte* ippiMalloc_8u_C1(int p0, int p1, out int p2);

        [DllImport(libname, EntryPoint = "ippiMulC_32f_C1IR")]
        public static extern IppStatus ippiMulC_32f_C1IR(float p0, float* p1, int p2, IppiSize p3);

        [DllImport(libname, EntryPoint = "ippiMulC_32f_C1R")]
        public static extern IppStatus ippiMulC_32f_C1R(float* p0, int p1, float p2, float* p3, int p4, IppiSize p5);

        [DllImport(libname, EntryPoint = "ippiMul_32f_C1IR")]
        public static extern IppStatus ippiMul_32f_C1IR(float* p0, int p1, float* p2, int p3, IppiSize p4);

        [DllImport(libname, EntryPoint = "ippiMul_32f_C1R")]
        public static extern IppStatus ippiMul_32f_C1R(float* p0, int p1, float* p2, int p3, float* p4, int p5, IppiSize p6);

        [DllImport(libname, EntryPoint = "ippiNormRel_L1_8u_C1R")]
        public static extern IppStatus ippiNormRel_L1_8u_C1R(byte* p0, int p1, byte* p2, int p3, IppiSize p4, out double p5);

        [DllImport(libname, EntryPoint = "ippiResizeGetBufferSize_32f")]
        public static extern IppStatus ippiResizeGetBufferSize_32f(IppiResizeSpec_32f* p0, IppiSize p1, int p2, int* p3);

        [DllImport(libname, EntryPoint = "ippiResizeGetSize_32f")]
        public static extern IppStatus ippiResizeGetSize_32f(IppiSize p0, IppiSize p1, IppiInterpolationType p2, int p3, int* p4, int* p5);

        [DllImport(libname, EntryPoint = "ippiResizeLanczosInit_32f")]
        public static extern IppStatus ippiResizeLanczosInit_32f(IppiSize p0, IppiSize p1, int p2, IppiResizeSpec_32f* p3, byte* p4);

        [DllImport(libname, EntryPoint = "ippiResizeLanczos_32f_C1R")]
        public static extern IppStatus ippiResizeLanczos_32f_C1R(float* p0, int p1, float* p2, int p3, IppiPoint p4, IppiSize p5, IppiBorderType p6, float* p7, IppiResizeSpec_32f* p8, byte* p9);

        [DllImport(libname, EntryPoint = "ippiSet_32f_C1R")]
        public static extern IppStatus ippiSet_32f_C1R(float p0, float* p1, int p2, IppiSize p3);

        [DllImport(libname, EntryPoint = "ippiSqrt_32f_C1R")]
        public static extern IppStatus ippiSqrt_32f_C1R(float* p0, int p1, float* p2, int p3, IppiSize p4);

        [DllImport(libname, EntryPoint = "ippiSubC_32f_C1IR")]
        public static extern IppStatus ippiSubC_32f_C1IR(float p0, float* p1, int p2, IppiSize p3);

        [DllImport(libname, EntryPoint = "ippiSubC_32f_C1R")]
        public static extern IppStatus ippiSubC_32f_C1R(float* p0, int p1, float p2, float* p3, int p4, IppiSize p5);

        [DllImport(libname, EntryPoint = "ippiSub_32f_C1IR")]
        public static extern IppStatus ippiSub_32f_C1IR(float* p0, int p1, float* p2, int p3, IppiSize p4);

        [DllImport(libname, EntryPoint = "ippiSub_32f_C1R")]
        public static extern IppStatus ippiSub_32f_C1R(float* p0, int p1, float* p2, int p3, float* p4, int p5, IppiSize p6);

        [DllImport(libname, EntryPoint = "ippiThreshold_LTValGTVal_32f_C1IR")]
        public static extern IppStatus ippiThreshold_LTValGTVal_32f_C1IR(float* p0, int p1, IppiSize p2, float p3, float p4, float p5, float p6);

        [DllImport(libname, EntryPoint = "ippiThreshold_LTValGTVal_32f_C1R")]
        public static extern IppStatus ippiThreshold_LTValGTVal_32f_C1R(float* p0, int p1, float* p2, int p3, IppiSize p4, float p5, float p6, float p7, float p8);

        [DllImport(libname, EntryPoint = "ippiThreshold_LT_32f_C1IR")]
        public static extern IppStatus ippiThreshold_LT_32f_C1IR(float* p0, int p1, IppiSize p2, float p3);

        [DllImport(libname, EntryPoint = "ippiTranspose_32f_C1R")]
        public static extern IppStatus ippiTranspose_32f_C1R(float* p0, int p1, float* p2, int p3, IppiSize p4);

        [DllImport(libname, EntryPoint = "ippiTranspose_8u_C1R")]
        public static extern IppStatus ippiTranspose_8u_C1R(byte* p0, int p1, byte* p2, int p3, IppiSize p4);

        [DllImport(libname, EntryPoint = "ippiWTFwdFree_32f_C1R")]
        public static extern IppStatus ippiWTFwdFree_32f_C1R(IntPtr p0);

        [DllImport(libname, EntryPoint = "ippiWTFwdGetBufSize_C1R")]
        public static extern IppStatus ippiWTFwdGetBufSize_C1R(IntPtr p0, out int p1);

        [DllImport(libname, EntryPoint = "ippiWTFwdInitAlloc_32f_C1R")]
        public static extern IppStatus ippiWTFwdInitAlloc_32f_C1R(out IntPtr p0, float* p1, int p2, int p3, float* p4, int p5, int p6);

        [DllImport(libname, EntryPoint = "ippiWTFwd_32f_C1R")]
        public static extern IppStatus ippiWTFwd_32f_C1R(IntPtr p0, int p1, float* p2, int p3, float* p4, int p5, float* p6, int p7, float* p8, int p9, IppiSize p10, IntPtr p11, byte* p12);

        [DllImport(libname, EntryPoint = "ippiWTInvFree_32f_C1R")]
        public static extern IppStatus ippiWTInvFree_32f_C1R(IntPtr p0);

        [DllImport(libname, EntryPoint = "ippiWTInvGetBufSize_C1R")]
        public static extern IppStatus ippiWTInvGetBufSize_C1R(IntPtr p0, out int p1);

        [DllImport(libname, EntryPoint = "ippiWTInvInitAlloc_32f_C1R")]
        public static extern IppStatus ippiWTInvInitAlloc_32f_C1R(out IntPtr p0, float* p1, int p2, int p3, float* p4, int p5, int p6);

        [DllImport(libname, EntryPoint = "ippiWTInv_32f_C1R")]
        public static extern IppStatus ippiWTInv_32f_C1R(float* p0, int p1, float* p2, int p3, float* p4, int p5, float* p6, int p7, IppiSize p8, float* p9, int p10, IntPtr p11, byte* p12);
    }
}
