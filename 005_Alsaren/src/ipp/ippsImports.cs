/*
 * Declares the raw IPP signal-processing calls: vector arithmetic, real and complex conversion,
 * FFT, FIR and IIR filtering, statistics, windows and the library's aligned allocator. Each
 * returns an IppStatus, zero meaning success, which the caller must check, and lengths count
 * elements, not bytes. Pointer parameters need memory that stays put during the call, either from
 * ippsMalloc_* or a managed array pinned with fixed; the IntPtr forms leave that to the caller.
 * Filters and FFTs follow a get-size, allocate, init, run order, with the spec or state living in
 * memory the caller owns.
 */
using System;
using System.Runtime.InteropServices;
using Alsaren.MathLib;

namespace ipp
{
    /// <summary>
    /// The native ipps entry points that the managed overloads in ipps.cs and the image process
    /// implementation call, declared with the argument types they pass.
    /// </summary>
    internal unsafe partial class ipps
    {
        /// <summary>
        /// Every entry below binds to this name, which is resolved when a method is first called,
        /// so a missing DLL surfaces then as DllNotFoundException rather than when the class loads.
        /// </summary>
        internal const string libname = "ipps-8.0.dll";

        [DllImport(libname, EntryPoint = "ippsAbs_64f")]
        public static extern IppStatus ippsAbs_64f(double* p0, double* p1, int p2);

        /// <summary>
        /// The _I forms work in place: p1 is both read and overwritten, here with p0 added to each
        /// of its first p2 elements.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsAddC_32f_I")]
        public static extern IppStatus ippsAddC_32f_I(float p0, float* p1, int p2);

        /// <summary>
        /// Element by element p2[i] = p0[i] + p1[i], so all three buffers need p3 elements.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsAdd_32f")]
        public static extern IppStatus ippsAdd_32f(float* p0, float* p1, float* p2, int p3);

        [DllImport(libname, EntryPoint = "ippsAdd_32f_I")]
        public static extern IppStatus ippsAdd_32f_I(float* p0, float* p1, int p2);

        [DllImport(libname, EntryPoint = "ippsAdd_64f")]
        public static extern IppStatus ippsAdd_64f(double* p0, double* p1, double* p2, int p3);

        [DllImport(libname, EntryPoint = "ippsAdd_64fc")]
        public static extern IppStatus ippsAdd_64fc(Ipp64fc* p0, Ipp64fc* p1, Ipp64fc* p2, int p3);

        /// <summary>
        /// Expands a real FFT result held in Pack layout in p0 into the full conjugate-symmetric
        /// spectrum of p2 complex points in p1.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsConjPack_64fc")]
        public static extern IppStatus ippsConjPack_64fc(double* p0, Ipp64fc* p1, int p2);

        /// <summary>
        /// Expands, in place, a Perm-layout spectrum at the start of p0 into the full spectrum of
        /// p1 complex points, so p0 needs room for p1 complex values.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsConjPerm_32fc_I")]
        public static extern IppStatus ippsConjPerm_32fc_I(Ipp32fc* p0, int p1);

        [DllImport(libname, EntryPoint = "ippsConjPerm_64fc_I")]
        public static extern IppStatus ippsConjPerm_64fc_I(Ipp64fc* p0, int p1);

        [DllImport(libname, EntryPoint = "ippsConj_64fc")]
        public static extern IppStatus ippsConj_64fc(Ipp64fc* p0, Ipp64fc* p1, int p2);

        [DllImport(libname, EntryPoint = "ippsConj_64fc_I")]
        public static extern IppStatus ippsConj_64fc_I(Ipp64fc* p0, int p1);

        /// <summary>
        /// Full linear convolution: p4 receives p1 + p3 - 1 values, so inputs of 4 and 3 samples
        /// give 6.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsConv_64f")]
        public static extern IppStatus ippsConv_64f(double* p0, int p1, double* p2, int p3, double* p4);

        /// <summary>
        /// Reports in p4 the scratch bytes ippsConvolve_32f needs; that call must then get the same
        /// lengths and algorithm p3, and a buffer at least that large.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsConvolveGetBufferSize")]
        public static extern IppStatus ippsConvolveGetBufferSize(int p0, int p1, IppDataType p2, IppEnum p3, out int p4);

        [DllImport(libname, EntryPoint = "ippsConvolve_32f")]
        public static extern IppStatus ippsConvolve_32f(float* p0, int p1, float* p2, int p3, float* p4, IppEnum p5, byte* p6);

        [DllImport(libname, EntryPoint = "ippsCopy_32f")]
        public static extern IppStatus ippsCopy_32f(float* p0, float* p1, int p2);

        [DllImport(libname, EntryPoint = "ippsCopy_64f")]
        public static extern IppStatus ippsCopy_64f(double* p0, double* p1, int p2);

        [DllImport(libname, EntryPoint = "ippsCopy_8u")]
        public static extern IppStatus ippsCopy_8u(byte* p0, byte* p1, int p2);

        /// <summary>
        /// The DivC forms divide every element by one constant; a zero divisor comes back as a
        /// status, not an exception.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsDivC_32f")]
        public static extern IppStatus ippsDivC_32f(float* p0, float p1, float* p2, int p3);

        [DllImport(libname, EntryPoint = "ippsDivC_32f_I")]
        public static extern IppStatus ippsDivC_32f_I(float p0, float* p1, int p2);

        [DllImport(libname, EntryPoint = "ippsDivC_64f")]
        public static extern IppStatus ippsDivC_64f(double* p0, double p1, double* p2, int p3);

        [DllImport(libname, EntryPoint = "ippsDivC_64f_I")]
        public static extern IppStatus ippsDivC_64f_I(double p0, double* p1, int p2);

        [DllImport(libname, EntryPoint = "ippsDivC_64fc")]
        public static extern IppStatus ippsDivC_64fc(Ipp64fc* p0, Ipp64fc p1, Ipp64fc* p2, int p3);

        /// <summary>
        /// In place p1[i] = p1[i] / p0[i]: the first argument is the divisor.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsDiv_32f_I")]
        public static extern IppStatus ippsDiv_32f_I(float* p0, float* p1, int p2);

        /// <summary>
        /// The addresses must stay pinned or unmanaged for the call; the product returns through
        /// the out parameter.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsDotProd_32f")]
        public static extern IppStatus ippsDotProd_32f(IntPtr p0, IntPtr p1, int p2, out float p3);

        [DllImport(libname, EntryPoint = "ippsDotProd_32fc")]
        public static extern IppStatus ippsDotProd_32fc(IntPtr p0, IntPtr p1, int p2, out Ipp32fc p3);

        [DllImport(libname, EntryPoint = "ippsExp_64f")]
        public static extern IppStatus ippsExp_64f(double* p0, double* p1, int p2);

        /// <summary>
        /// Transforms 2^order points using a spec from the matching ippsFFTInit call, with p3 as
        /// the work buffer sized by the matching GetSize call.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsFFTFwd_CToC_32fc")]
        public static extern IppStatus ippsFFTFwd_CToC_32fc(Ipp32fc* p0, Ipp32fc* p1, IppsFFTSpec_C_32fc* p2, byte* p3);

        [DllImport(libname, EntryPoint = "ippsFFTFwd_CToC_64fc")]
        public static extern IppStatus ippsFFTFwd_CToC_64fc(Ipp64fc* p0, Ipp64fc* p1, IppsFFTSpec_C_64fc* p2, byte* p3);

        /// <summary>
        /// The CCS layout needs n + 2 floats for n real inputs, while the Pack and Perm layouts
        /// below fit in n values.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsFFTFwd_RToCCS_32f")]
        public static extern IppStatus ippsFFTFwd_RToCCS_32f(float* p0, float* p1, IppsFFTSpec_R_32f* p2, byte* p3);

        [DllImport(libname, EntryPoint = "ippsFFTFwd_RToPack_64f")]
        public static extern IppStatus ippsFFTFwd_RToPack_64f(double* p0, double* p1, IppsFFTSpec_R_64f* p2, byte* p3);

        [DllImport(libname, EntryPoint = "ippsFFTFwd_RToPerm_32f")]
        public static extern IppStatus ippsFFTFwd_RToPerm_32f(float* p0, float* p1, IppsFFTSpec_R_32f* p2, byte* p3);

        [DllImport(libname, EntryPoint = "ippsFFTFwd_RToPerm_64f")]
        public static extern IppStatus ippsFFTFwd_RToPerm_64f(double* p0, double* p1, IppsFFTSpec_R_64f* p2, byte* p3);

        /// <summary>
        /// p0 is the order, so 10 means 1024 points, and p1 the normalization flag; the spec,
        /// init-buffer and work-buffer sizes in bytes come back in p3, p4 and p5.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsFFTGetSize_C_32fc")]
        public static extern IppStatus ippsFFTGetSize_C_32fc(int p0, int p1, IppHintAlgorithm p2, out int p3, out int p4, out int p5);

        [DllImport(libname, EntryPoint = "ippsFFTGetSize_C_64fc")]
        public static extern IppStatus ippsFFTGetSize_C_64fc(int p0, int p1, IppHintAlgorithm p2, out int p3, out int p4, out int p5);

        [DllImport(libname, EntryPoint = "ippsFFTGetSize_R_32f")]
        public static extern IppStatus ippsFFTGetSize_R_32f(int p0, int p1, IppHintAlgorithm p2, out int p3, out int p4, out int p5);

        [DllImport(libname, EntryPoint = "ippsFFTGetSize_R_64f")]
        public static extern IppStatus ippsFFTGetSize_R_64f(int p0, int p1, IppHintAlgorithm p2, out int p3, out int p4, out int p5);

        /// <summary>
        /// Builds the spec inside p4, which needs at least the spec size, using p5 as temporary
        /// memory, and returns its address in p0; p4 must stay allocated and unmoved while
        /// transforms use the spec, and the order, flag and hint must match the GetSize call.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsFFTInit_C_32fc")]
        public static extern IppStatus ippsFFTInit_C_32fc(out IntPtr p0, int p1, int p2, IppHintAlgorithm p3, byte* p4, byte* p5);

        [DllImport(libname, EntryPoint = "ippsFFTInit_C_64fc")]
        public static extern IppStatus ippsFFTInit_C_64fc(out IntPtr p0, int p1, int p2, IppHintAlgorithm p3, byte* p4, byte* p5);

        [DllImport(libname, EntryPoint = "ippsFFTInit_R_32f")]
        public static extern IppStatus ippsFFTInit_R_32f(out IntPtr p0, int p1, int p2, IppHintAlgorithm p3, byte* p4, byte* p5);

        [DllImport(libname, EntryPoint = "ippsFFTInit_R_64f")]
        public static extern IppStatus ippsFFTInit_R_64f(out IntPtr p0, int p1, int p2, IppHintAlgorithm p3, byte* p4, byte* p5);

        /// <summary>
        /// Inverts ippsFFTFwd_RToCCS_32f, reading the n + 2 floats of CCS data and writing n real
        /// values.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsFFTInv_CCSToR_32f")]
        public static extern IppStatus ippsFFTInv_CCSToR_32f(float* p0, float* p1, IppsFFTSpec_R_32f* p2, byte* p3);

        [DllImport(libname, EntryPoint = "ippsFFTInv_CToC_32fc")]
        public static extern IppStatus ippsFFTInv_CToC_32fc(Ipp32fc* p0, Ipp32fc* p1, IppsFFTSpec_C_32fc* p2, byte* p3);

        [DllImport(libname, EntryPoint = "ippsFFTInv_CToC_64fc")]
        public static extern IppStatus ippsFFTInv_CToC_64fc(Ipp64fc* p0, Ipp64fc* p1, IppsFFTSpec_C_64fc* p2, byte* p3);

        /// <summary>
        /// Releases a state made by ippsFIRInitAlloc_64fc; such a state goes here, not to ippsFree.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsFIRFree_64fc")]
        public static extern IppStatus ippsFIRFree_64fc(IntPtr p0);

        /// <summary>
        /// Allocates a FIR state from p2 complex taps in p1 and the delay line p3, writing its
        /// address through p0; the caller owns it until ippsFIRFree_64fc.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsFIRInitAlloc_64fc")]
        public static extern IppStatus ippsFIRInitAlloc_64fc(IppsFIRState_64fc** p0, Ipp64fc* p1, int p2, Ipp64fc* p3);

        /// <summary>
        /// The single-rate FIR sequence is this size query, then ippsFIRSRInit_64fc into a spec of
        /// at least p2 bytes, then ippsFIRSR_64fc with a work buffer of p3 bytes.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsFIRSRGetSize")]
        public static extern IppStatus ippsFIRSRGetSize(int p0, IppDataType p1, out int p2, out int p3);

        [DllImport(libname, EntryPoint = "ippsFIRSRInit_64fc")]
        public static extern IppStatus ippsFIRSRInit_64fc(Ipp64fc* p0, int p1, IppAlgType p2, IppsFIRSpec_64fc* p3);

        /// <summary>
        /// Filters p2 samples; p4 supplies the delay line carried in from the previous block and p5
        /// receives the one to hand to the next, so consecutive blocks join without a seam.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsFIRSR_64fc")]
        public static extern IppStatus ippsFIRSR_64fc(Ipp64fc* p0, Ipp64fc* p1, int p2, IppsFIRSpec_64fc* p3, Ipp64fc* p4, Ipp64fc* p5, byte* p6);

        /// <summary>
        /// Filters p1 samples in place; the delay line stays inside the state, so successive calls
        /// continue one signal.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsFIR_64fc_I")]
        public static extern IppStatus ippsFIR_64fc_I(Ipp64fc* p0, int p1, IppsFIRState_64fc* p2);

        [DllImport(libname, EntryPoint = "ippsFilterMedian_32f")]
        public static extern IppStatus ippsFilterMedian_32f(float* p0, float* p1, int p2, int p3);

        /// <summary>
        /// Releases only memory from the ippsMalloc_* calls; a managed array or memory from another
        /// allocator must not be passed.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsFree")]
        public static extern void ippsFree(void* p0);

        /// <summary>
        /// p0 is the filter order; the state size in bytes returned in p1 sizes the p4 buffer of
        /// ippsIIRInit_64f.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsIIRGetStateSize_64f")]
        public static extern IppStatus ippsIIRGetStateSize_64f(int p0, out int p1);

        /// <summary>
        /// p1 holds 2 * (order + 1) taps, the feed-forward coefficients then the feedback ones, so
        /// order 2 needs 6; p3 is the delay line. The state is built in p4 and its address returned
        /// in p0, so p4 must outlive every filter call.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsIIRInit_64f")]
        public static extern IppStatus ippsIIRInit_64f(out IntPtr p0, double* p1, int p2, double* p3, byte* p4);

        /// <summary>
        /// Each call advances the delay line kept in the state, so a later call carries on from the
        /// last sample filtered.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsIIR_64f")]
        public static extern IppStatus ippsIIR_64f(double* p0, double* p1, int p2, IppsIIRState_64f* p3);

        [DllImport(libname, EntryPoint = "ippsIIR_64f_I")]
        public static extern IppStatus ippsIIR_64f_I(double* p0, int p1, IppsIIRState_64f* p2);

        [DllImport(libname, EntryPoint = "ippsImag_64fc")]
        public static extern IppStatus ippsImag_64fc(Ipp64fc* p0, double* p1, int p2);

        [DllImport(libname, EntryPoint = "ippsMagnitude_64fc")]
        public static extern IppStatus ippsMagnitude_64fc(Ipp64fc* p0, double* p1, int p2);

        /// <summary>
        /// Counts are elements, not bytes: ippsMalloc_16s(100) gives room for 100 shorts. A null
        /// result means the allocation failed, and the memory must be released with ippsFree.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsMalloc_16s")]
        public static extern short* ippsMalloc_16s(int p0);

        [DllImport(libname, EntryPoint = "ippsMalloc_16u")]
        public static extern ushort* ippsMalloc_16u(int p0);

        [DllImport(libname, EntryPoint = "ippsMalloc_32f")]
        public static extern float* ippsMalloc_32f(int p0);

        [DllImport(libname, EntryPoint = "ippsMalloc_32s")]
        public static extern int* ippsMalloc_32s(int p0);

        [DllImport(libname, EntryPoint = "ippsMalloc_64f")]
        public static extern double* ippsMalloc_64f(int p0);

        [DllImport(libname, EntryPoint = "ippsMalloc_8u")]
        public static extern byte* ippsMalloc_8u(int p0);

        /// <summary>
        /// The largest value is written through p2 and its position through p3.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsMaxIndx_32f")]
        public static extern IppStatus ippsMaxIndx_32f(float* p0, int p1, float* p2, int* p3);

        [DllImport(libname, EntryPoint = "ippsMaxIndx_64f")]
        public static extern IppStatus ippsMaxIndx_64f(double* p0, int p1, double* p2, int* p3);

        [DllImport(libname, EntryPoint = "ippsMax_64f")]
        public static extern IppStatus ippsMax_64f(double* p0, int p1, double* p2);

        [DllImport(libname, EntryPoint = "ippsMulC_32f")]
        public static extern IppStatus ippsMulC_32f(float* p0, float p1, float* p2, int p3);

        [DllImport(libname, EntryPoint = "ippsMulC_32f_I")]
        public static extern IppStatus ippsMulC_32f_I(float p0, float* p1, int p2);

        [DllImport(libname, EntryPoint = "ippsMulC_64f")]
        public static extern IppStatus ippsMulC_64f(double* p0, double p1, double* p2, int p3);

        [DllImport(libname, EntryPoint = "ippsMulC_64fc")]
        public static extern IppStatus ippsMulC_64fc(Ipp64fc* p0, Ipp64fc p1, Ipp64fc* p2, int p3);

        /// <summary>
        /// Multiplies two spectra in Pack layout as complex values pair by pair, the
        /// frequency-domain step of convolving two ippsFFTFwd_RToPack_64f results; each buffer
        /// holds p3 doubles.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsMulPack_64f")]
        public static extern IppStatus ippsMulPack_64f(double* p0, double* p1, double* p2, int p3);

        [DllImport(libname, EntryPoint = "ippsMul_32f")]
        public static extern IppStatus ippsMul_32f(float* p0, float* p1, float* p2, int p3);

        /// <summary>
        /// Scales each complex p1[i] by the real p0[i], in place.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsMul_32f32fc_I")]
        public static extern IppStatus ippsMul_32f32fc_I(float* p0, Ipp32fc* p1, int p2);

        [DllImport(libname, EntryPoint = "ippsMul_32f_I")]
        public static extern IppStatus ippsMul_32f_I(float* p0, float* p1, int p2);

        [DllImport(libname, EntryPoint = "ippsMul_32fc")]
        public static extern IppStatus ippsMul_32fc(Ipp32fc* p0, Ipp32fc* p1, Ipp32fc* p2, int p3);

        [DllImport(libname, EntryPoint = "ippsMul_32fc_I")]
        public static extern IppStatus ippsMul_32fc_I(Ipp32fc* p0, Ipp32fc* p1, int p2);

        [DllImport(libname, EntryPoint = "ippsMul_64f")]
        public static extern IppStatus ippsMul_64f(double* p0, double* p1, double* p2, int p3);

        [DllImport(libname, EntryPoint = "ippsMul_64fc")]
        public static extern IppStatus ippsMul_64fc(Ipp64fc* p0, Ipp64fc* p1, Ipp64fc* p2, int p3);

        [DllImport(libname, EntryPoint = "ippsMul_64fc_I")]
        public static extern IppStatus ippsMul_64fc_I(Ipp64fc* p0, Ipp64fc* p1, int p2);

        /// <summary>
        /// Writes to p2 the square root of the summed squared magnitudes of p1 complex values; a
        /// single 3+4i gives 5.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsNorm_L2_64fc64f")]
        public static extern IppStatus ippsNorm_L2_64fc64f(Ipp64fc* p0, int p1, double* p2);

        /// <summary>
        /// Pairs the real parts in p0 with the imaginary parts in p1 into p3 complex values at p2.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsRealToCplx_64f")]
        public static extern IppStatus ippsRealToCplx_64f(double* p0, double* p1, Ipp64fc* p2, int p3);

        [DllImport(libname, EntryPoint = "ippsReal_64fc")]
        public static extern IppStatus ippsReal_64fc(Ipp64fc* p0, double* p1, int p2);

        /// <summary>
        /// Keeps every p4-th sample starting at the phase *p5, which must lie from 0 to p4 - 1 and
        /// is both read and written, and writes the output count to *p3; 10 samples, factor 3,
        /// phase 0 keep indexes 0, 3, 6 and 9, giving 4.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsSampleDown_64fc")]
        public static extern IppStatus ippsSampleDown_64fc(Ipp64fc* p0, int p1, Ipp64fc* p2, int* p3, int p4, int* p5);

        [DllImport(libname, EntryPoint = "ippsSet_16s")]
        public static extern IppStatus ippsSet_16s(short p0, short* p1, int p2);

        [DllImport(libname, EntryPoint = "ippsSet_32f")]
        public static extern IppStatus ippsSet_32f(float p0, float* p1, int p2);

        [DllImport(libname, EntryPoint = "ippsSet_32s")]
        public static extern IppStatus ippsSet_32s(int p0, int* p1, int p2);

        [DllImport(libname, EntryPoint = "ippsSqr_32f_I")]
        public static extern IppStatus ippsSqr_32f_I(float* p0, int p1);

        [DllImport(libname, EntryPoint = "ippsSqrt_32f")]
        public static extern IppStatus ippsSqrt_32f(float* p0, float* p1, int p2);

        [DllImport(libname, EntryPoint = "ippsSubC_32f_I")]
        public static extern IppStatus ippsSubC_32f_I(float p0, float* p1, int p2);

        [DllImport(libname, EntryPoint = "ippsSubC_64f_I")]
        public static extern IppStatus ippsSubC_64f_I(double p0, double* p1, int p2);

        /// <summary>
        /// In place p1[i] = p1[i] - p0[i]; the other Sub forms also take the subtrahend first,
        /// writing p1[i] - p0[i] to p2.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsSub_32f_I")]
        public static extern IppStatus ippsSub_32f_I(float* p0, float* p1, int p2);

        [DllImport(libname, EntryPoint = "ippsSub_64f")]
        public static extern IppStatus ippsSub_64f(double* p0, double* p1, double* p2, int p3);

        [DllImport(libname, EntryPoint = "ippsSub_64fc")]
        public static extern IppStatus ippsSub_64fc(Ipp64fc* p0, Ipp64fc* p1, Ipp64fc* p2, int p3);

        /// <summary>
        /// p3 chooses between speed and accuracy of the float sum; the double form takes no hint.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsSum_32f")]
        public static extern IppStatus ippsSum_32f(float* p0, int p1, out float p2, IppHintAlgorithm p3);

        [DllImport(libname, EntryPoint = "ippsSum_64f")]
        public static extern IppStatus ippsSum_64f(double* p0, int p1, double* p2);

        /// <summary>
        /// Complex values whose magnitude is above p3 become p4, the rest are copied to p1; the
        /// LTVal form below replaces those under p3 instead.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsThreshold_GTVal_64fc")]
        public static extern IppStatus ippsThreshold_GTVal_64fc(Ipp64fc* p0, Ipp64fc* p1, int p2, double p3, Ipp64fc p4);

        [DllImport(libname, EntryPoint = "ippsThreshold_LTVal_64fc")]
        public static extern IppStatus ippsThreshold_LTVal_64fc(Ipp64fc* p0, Ipp64fc* p1, int p2, double p3, Ipp64fc p4);

        /// <summary>
        /// Writes p1 samples of a complex tone of magnitude p2 at p3 cycles per sample, in [0, 1);
        /// p4 is the start phase in radians, in [0, 2π), and is overwritten with the phase after
        /// the last sample so a following call continues without a jump.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsTone_Direct_32fc")]
        public static extern IppStatus ippsTone_Direct_32fc(IntPtr p0, int p1, float p2, float p3, ref float p4, IppHintAlgorithm p5);

        /// <summary>
        /// Writes p0[n] = p2 + p3 * n; 4 elements with offset 1 and slope 0.5 give 1, 1.5, 2, 2.5.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsVectorRamp_32f")]
        public static extern IppStatus ippsVectorRamp_32f(float* p0, int p1, float p2, float p3);

        /// <summary>
        /// The double ramp still takes a float offset and slope, so they carry only float
        /// precision; ippsVectorSlope_64f takes doubles.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsVectorRamp_64f")]
        public static extern IppStatus ippsVectorRamp_64f(double* p0, int p1, float p2, float p3);

        [DllImport(libname, EntryPoint = "ippsVectorSlope_64f")]
        public static extern IppStatus ippsVectorSlope_64f(double* p0, int p1, double p2, double p3);

        /// <summary>
        /// Multiplies the p1 samples in place by the window, so the original data is overwritten.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippsWinHamming_32f_I")]
        public static extern IppStatus ippsWinHamming_32f_I(float* p0, int p1);

        [DllImport(libname, EntryPoint = "ippsWinHann_32f_I")]
        public static extern IppStatus ippsWinHann_32f_I(float* p0, int p1);

        [DllImport(libname, EntryPoint = "ippsZero_32f")]
        public static extern IppStatus ippsZero_32f(float* p0, int p1);

        [DllImport(libname, EntryPoint = "ippsZero_8u")]
        public static extern IppStatus ippsZero_8u(byte* p0, int p1);
    }
}
