/*
 * Declares P/Invoke entry points into the native ippcv library for single-channel 32-bit float
 * images. They cover Gaussian filtering, mean and standard deviation, and in-place accumulation of
 * squares and products. Pointer arguments must address pinned or native memory covering the whole
 * region at the given row steps.
 */
using System;
using System.Runtime.InteropServices;
using Alsaren.MathLib;

namespace Alsaren.ipp
{
    public class ippcv
    {
        internal const string libname = "ippcv.dll";

        /// <summary>
        /// Reports the scratch size ippiFilterGaussBorder_32f_C1R needs for this region and kernel;
        /// the caller allocates it and passes it as pBuffer.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippiFilterGaussGetBufferSize_32f_C1R")]
        public static extern IppStatus ippiFilterGaussGetBufferSize_32f_C1R(IppiSize roiSize, int KernelSize, out int pBufferSize);

        [DllImport(libname, EntryPoint = "ippiFilterGaussBorder_32f_C1R")]
        public static extern unsafe IppStatus ippiFilterGaussBorder_32f_C1R(
            float* pSrc, int srcStep, float* pDst, int dstStep, IppiSize roiSize, int KernelSize,
            float sigma, IppiBorderType borderType, float borderValue, byte* pBuffer);

        [DllImport(libname, EntryPoint = "ippiMean_StdDev_32f_C1R")]
        public static extern unsafe IppStatus ippiMean_StdDev_32f_C1R(float* pSrc, int srcStep,
            IppiSize roiSize, out Double pMean, out Double pStdDev);

        /// <summary>
        /// Accumulates into pSrcDst in place, so that buffer must already hold the running sum.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippiAddSquare_32f_C1IR")]
        public static extern unsafe IppStatus ippiAddSquare_32f_C1IR(float* pSrc,
            int srcStep, float* pSrcDst, int srcDstStep, IppiSize roiSize);

        [DllImport(libname, EntryPoint = "ippiAddProduct_32f_C1IR")]
        public static extern unsafe IppStatus ippiAddProduct_32f_C1IR(float* pSrc1, int src1Step, float* pSrc2, int src2Step,
            float* pSrcDst, int srcDstStep, IppiSize roiSize);

        /// <summary>
        /// The newer Gaussian path starts here. This query gives the spec and buffer sizes;
        /// ippiFilterGaussianInit then fills a spec of that size, and
        /// ippiFilterGaussianBorder_32f_C1R filters with it.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippiFilterGaussianGetBufferSize")]
        public static extern unsafe IppStatus ippiFilterGaussianGetBufferSize(IppiSize maxRoiSize, int kernelSize, IppDataType dataType, int numChannels,
                                                                        int* pSpecSize, int* pBufferSize);

        [DllImport(libname, EntryPoint = "ippiFilterGaussianInit")]
        public static extern unsafe IppStatus ippiFilterGaussianInit(IppiSize roiSize, int kernelSize, float sigma, IppiBorderType borderType,
                                                                    IppDataType dataType, int numChannels, IntPtr pSpec, byte* pBuffer);

        [DllImport(libname, EntryPoint = "ippiFilterGaussianBorder_32f_C1R")]
        public static extern unsafe IppStatus ippiFilterGaussianBorder_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize,
                                                                                    float borderValue, IntPtr pSpec, byte* pBuffer);
    }
}
