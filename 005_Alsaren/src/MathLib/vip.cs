/*
 * Exposes a static facade of vector, signal, matrix and image routines in which each public method
 * hands its arguments unchanged to one shared IVip instance held in _impl and returns whatever
 * that instance returns. The static constructor picks that instance once, before first use of the
 * class: IntelImageProcessImpl when ServiceManager.Os.IsWin() reports Windows, OpenCV.OpenCVImpl
 * otherwise, so every caller in the process shares one backend. Many wrappers first pass
 * _dumpMethodName to Logger.ForceWriteLineIf with a fixed label, giving an optional call trace;
 * the others skip the logger entirely. FFT, FIR, IIR and wavelet states and Malloc buffers come
 * from the InitAlloc and Malloc wrappers and have matching Free wrappers, so callers pair each
 * creation with its release.
 */
using System;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.MathLib.ipp;

namespace Alsaren.MathLib
{
    /// <summary>
    /// Holds no instance state; all members are static and share the single _impl, so calls from
    /// any thread reach the same backend object.
    /// </summary>
    public class vip
    {
        /// <summary>
        /// Assigned only in the static constructor and dereferenced by every wrapper; if the chosen
        /// implementation's constructor throws, type initialization fails and every later use of
        /// vip raises TypeInitializationException.
        /// </summary>
        private static IVip _impl;
        /// <summary>
        /// Condition handed to Logger.ForceWriteLineIf before the traced wrappers delegate; as a
        /// static bool it starts false. Wrappers without a logger call, such as the strided matrix
        /// routines and most image routines, leave no trace whatever its value.
        /// </summary>
        private static bool _dumpMethodName;
        /// <summary>
        /// Runs once, before the first access to any vip member, so the backend is fixed for the
        /// life of the process and cannot change between calls.
        /// </summary>
        static vip()
        {
            // Windows selects IntelImageProcessImpl; any other result from IsWin falls through to
            // the else branch.
            if (ServiceManager.Os.IsWin())
            {
                _impl = new IntelImageProcessImpl();
            }
            else
            {
                // Non-Windows path: every wrapper below is then served by OpenCV.OpenCVImpl
                // instead.
                _impl = new OpenCV.OpenCVImpl();
            }
        }

        /// <summary>
        /// Absolute value. pDst[n] = (Ipp64f)fabs(pSrc[n])
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="pDst"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static IppStatus Abs_64f(double[] pSrc, double[] pDst, int len)
        {
            // Passes pSrc, pDst and len through untouched; this wrapper neither checks that both
            // arrays hold len elements nor catches anything, so problems show up as the returned
            // status or as an exception from the implementation.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Abs_64f");
            return _impl.Abs_64f(pSrc, pDst, len);
        }

        /// <summary>
        /// Adds two vectors.
        /// 二つのベクタを加える。
        /// </summary>
        /// <param name="pSrc1"></param>
        /// <param name="pSrc2"></param>
        /// <param name="pDst"></param>
        /// <param name="len"></param>
        public static IppStatus Add_64f(double[] pSrc1, double[] pSrc2, double[] pDst, int len){
            // The trace happens before delegation, so a call that throws inside the implementation
            // still leaves its label in the log when tracing is on.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Add_64f"); 
            return _impl.Add_64f(pSrc1, pSrc2, pDst, len);
        }

        public static IppStatus Add_64fc(Ipp64fc[] pSrc1, Ipp64fc[] pSrc2, Ipp64fc[] pDst, int len)
        {
            // Complex counterpart of Add_64f working on Ipp64fc arrays, with the same unchecked
            // pass-through of the three arrays and len.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Add_64fc");
            return _impl.Add_64fc(pSrc1, pSrc2, pDst, len);

        }

        /// <summary>
        /// Computes the complex conjugate of the elements of a complex vector.
        /// 複素共役。元の複素数のイマジナリを反対符号にした若い複素数
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="pDst"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static IppStatus Conj_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, int len)
        {
            // Per the summary only the imaginary sign flips, so (3,4) becomes (3,-4); source and
            // destination are separate managed arrays here, whereas Conj_64fc_I further down works
            // in place on unmanaged memory.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Conj_64fc");
            return _impl.Conj_64fc(pSrc, pDst, len);
        }

        /// <summary>
        /// Converts an array (vector) of Ipp64f into a CCS packed array.
        /// Only works for 2^n length
        /// for 2^n+1 index 0
        /// for 2^n+2 index 0,1
        /// FFT結果をマグニチュードにする時につかう
        /// (Re,0) (Re,Im) (Re,Im) ...
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="pDst"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static IppStatus ConjPack_64fc(double[] pSrc, IntPtr pDst, int len)
        {
            // The destination is a raw IntPtr, so the caller owns and sizes that unmanaged block;
            // Magnitude_64fc also reads its complex input from an IntPtr, so this output can be
            // handed to it without copying back into a managed array.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.ConjPack_64fc");
            return _impl.ConjPack_64fc(pSrc, pDst, len);
        }

        /// <summary>
        /// Converts a CCS packed complex vectors into a Ipp32fc complex vectors.
        /// (Re,0) (Re,Im) (Re,Im) ... (Re,0)
        /// (Re,0):skip
        /// </summary>
        /// <param name="pSrcDst"></param>
        /// <param name="lenDst"></param>
        /// <returns></returns>
        public static IppStatus ConjPerm_32fc_I(Ipp32fc[] pSrcDst, int lenDst)
        {
            // In place: pSrcDst is both input and output, so the caller's array is overwritten,
            // and lenDst is the only length passed for that one array.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.ConjPerm_32fc_I");
            return _impl.ConjPerm_32fc_I(pSrcDst, lenDst);
        }

        /// <summary>
        /// (Re,0) (Re,Im) (Re,Im) ... (Re,0)
        /// (Re,0)=skip
        /// </summary>
        /// <param name="pSrcDst"></param>
        /// <param name="lenDst"></param>
        /// <returns></returns>
        public static IppStatus ConjPerm_64fc_I(Ipp64fc[] pSrcDst, int lenDst)
        {
            // Double-precision twin of ConjPerm_32fc_I with the same in-place contract on pSrcDst
            // and lenDst.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.ConjPerm_64fc_I");
            return _impl.ConjPerm_64fc_I(pSrcDst, lenDst);
        }

        /// <summary>
        /// Convolves two vectors.
        /// </summary>
        /// <param name="pSrc1"></param>
        /// <param name="lenSrc1"></param>
        /// <param name="pSrc2"></param>
        /// <param name="lenSrc2"></param>
        /// <param name="pDst"></param>
        /// <returns></returns>
        public static IppStatus Conv_64f(double[] pSrc1, int lenSrc1, double[] pSrc2, int lenSrc2, double[] pDst)
        {
            // Each source carries its own length while pDst has none, so the caller must size
            // pDst; for a full linear convolution that is lenSrc1 + lenSrc2 - 1, e.g. 4 and 3
            // samples need 6 destination slots.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Conv_64f"); 
            return _impl.Conv_64f(pSrc1, lenSrc1, pSrc2, lenSrc2, pDst);
        }

        /// <summary>
        /// Divides each element of a vector by a constant.
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="val"></param>
        /// <param name="pDst"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static IppStatus DivC_64f(double[] pSrc, double val, double[] pDst, int len)
        {
            // No zero check on val here; what a divisor of 0 produces is decided entirely by the
            // implementation.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.DivC_64f");
            return _impl.DivC_64f(pSrc, val, pDst, len);
        }

        /// <summary>
        /// In-place form whose argument order is constant first, array second, the reverse of
        /// DivC_64f's pSrc, val order, so swapping call sites between the two needs care.
        /// </summary>
        public static IppStatus DivC_64f_I(double val, double[] pSrcDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.DivC_64f_I");
            return _impl.DivC_64f_I(val, pSrcDst, len);
        }

        /// <summary>
        /// A single complex divisor val is applied to the first len elements of pSrc, with results
        /// written to the separate pDst.
        /// </summary>
        public static IppStatus DivC_64fc(Ipp64fc[] pSrc, Ipp64fc val, Ipp64fc[] pDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.DivC_64fc");
            return _impl.DivC_64fc(pSrc, val, pDst, len);
        }

        /// <summary>
        /// No range check here, so handling of inputs whose exponential exceeds double range is
        /// left to the implementation.
        /// </summary>
        public static IppStatus Exp_64f(double[] pSrc, double[] pDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Exp_64f");
            return _impl.Exp_64f(pSrc, pDst, len);
        }

        /// <summary>
        /// Frees the memory pointed to by pFFTSpec.
        /// pFFTSpec = 0;
        /// </summary>
        /// <param name="pFFTSpec"></param>
        /// <returns></returns>
        public static IppStatus FFTFree_C_32fc(FFTState pFFTSpec)
        {
            // Releases a spec made by FFTInitAlloc_C_32fc; FFTState is passed without ref, so the
            // caller's variable still holds the released state afterwards and is not cleared by
            // this call.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FFTFree_C_32fc");
            return _impl.FFTFree_C_32fc(pFFTSpec);
        }

        /// <summary>
        /// Release counterpart of FFTInitAlloc_C_64fc, with the same by-value handling of the
        /// caller's FFTState.
        /// </summary>
        public static IppStatus FFTFree_C_64fc(FFTState pFFTSpec)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FFTFree_C_64fc");
            return _impl.FFTFree_C_64fc(pFFTSpec);
        }

        /// <summary>
        /// Release counterpart of FFTInitAlloc_R_32f; the spec used by the R_32f transforms below
        /// ends here.
        /// </summary>
        public static IppStatus FFTFree_R_32f(FFTState pFFTSpec)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FFTFree_R_32f");
            return _impl.FFTFree_R_32f(pFFTSpec);
        }

        /// <summary>
        /// Release counterpart of FFTInitAlloc_R_64f, used after FFTFwd_RToPack_64f or
        /// FFTFwd_RToPerm_64f work is done.
        /// </summary>
        public static IppStatus FFTFree_R_64f(FFTState pFFTSpec)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FFTFree_R_64f");
            return _impl.FFTFree_R_64f(pFFTSpec);
        }

        /// <summary>
        /// Performs forward CCS packed complex to perm complex FFT on a vector.
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="pDst"></param>
        /// <param name="pFFTSpec"></param>
        /// <returns></returns>
        public static IppStatus FFTFwd_CToC_32fc(Ipp32fc[] pSrc, Ipp32fc[] pDst, FFTState pFFTSpec)
        {
            // Needs a spec from FFTInitAlloc_C_32fc; the spec carries the transform length, which
            // is why neither array comes with a len argument.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FFTFwd_CToC_32fc");
            return _impl.FFTFwd_CToC_32fc(pSrc, pDst, pFFTSpec);
        }

        /// <summary>
        /// Performs forward CCS packed complex to perm complex FFT on a vector.
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="pDst"></param>
        /// <param name="pFFTSpec"></param>
        /// <returns></returns>
        public static IppStatus FFTFwd_CToC_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, FFTState pFFTSpec)
        {
            // Double-precision form; its spec comes from FFTInitAlloc_C_64fc and the arrays must
            // hold at least the spec's length.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FFTFwd_CToC_64fc");
            return _impl.FFTFwd_CToC_64fc(pSrc, pDst, pFFTSpec);
        }

        /// <summary>
        /// Performs forward CCS packed FFT on a vector.
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="pDst"></param>
        /// <param name="pFFTSpec"></param>
        /// <returns></returns>
        public static IppStatus FFTFwd_RToPack_64f(double[] pSrc, double[] pDst, FFTState pFFTSpec)
        {
            // Real input with a real-typed double[] output, so the complex spectrum comes back
            // packed into doubles rather than as Ipp64fc elements; MulPack_64f works on arrays of
            // this kind.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FFTFwd_RToPack_64f");
            return _impl.FFTFwd_RToPack_64f(pSrc, pDst, pFFTSpec);
        }

        /// <summary>
        /// Overload with a float[] destination; the next overload takes an Ipp32fc[] destination
        /// for the same transform and is selected purely by that argument type.
        /// </summary>
        public static IppStatus FFTFwd_RToPerm_32f(float[] pSrc, float[] pDst, FFTState pFFTSpec)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FFTFwd_RToPerm_32f");
            return _impl.FFTFwd_RToPerm_32f(pSrc, pDst, pFFTSpec);
        }

        /// <summary>
        /// Performs forward perm packed FFT on a vector.
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="pDst"></param>
        /// <param name="pFFTSpec"></param>
        /// <returns></returns>
        public static IppStatus FFTFwd_RToPerm_32f(float[] pSrc, Ipp32fc[] pDst, FFTState pFFTSpec)
        {
            // Logged with a _1 suffix so traces can tell this Ipp32fc[] overload apart from the
            // float[] one above.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FFTFwd_RToPerm_32f_1"); 
            return _impl.FFTFwd_RToPerm_32f(pSrc, pDst, pFFTSpec);
        }

        /// <summary>
        /// Float forward transform into a float[] CCS result; FFTInv_CCSToR_32f below runs the
        /// opposite direction.
        /// </summary>
        public static IppStatus FFTFwd_RToCCS_32f(float[] pSrc, float[] pDst, FFTState pFFTSpec)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FFTFwd_RToCCS_32f");
            return _impl.FFTFwd_RToCCS_32f(pSrc, pDst, pFFTSpec);
        }

        /// <summary>
        /// Inverse direction of FFTFwd_RToCCS_32f, turning a float[] CCS spectrum back into real
        /// samples in pDst.
        /// </summary>
        public static IppStatus FFTInv_CCSToR_32f(float[] pSrc, float[] pDst, FFTState pFFTSpec)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FFTInv_CCSToR_32f");
            return _impl.FFTInv_CCSToR_32f(pSrc, pDst, pFFTSpec);
        }

        /// <summary>
        /// Double-precision real transform with a double[] Perm output, using a spec from
        /// FFTInitAlloc_R_64f.
        /// </summary>
        public static IppStatus FFTFwd_RToPerm_64f(double[] pSrc, double[] pDst, FFTState pFFTSpec)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FFTFwd_RToPerm_64f");
            return _impl.FFTFwd_RToPerm_64f(pSrc, pDst, pFFTSpec);
        }

        /// <summary>
        ///   A FFT パラメータ設定し。 FFT.NET サイズ = 2^order
        /// </summary>
        /// <param name="ppFFTSpec">FFT state structure.</param>
        /// <param name="order">FFT order.</param>
        /// <param name="flag">Flag to choose the results of normalization 2^order.</param>
        /// <param name="hint">Option to select the algorithmic implementation of the transform function.</param>
        /// <returns></returns>
        public static IppStatus FFTInitAlloc_C_32fc(out FFTState ppFFTSpec, int order, int flag, IppHintAlgorithm hint)
        {
            // ppFFTSpec is out, so the implementation must assign it on every normal return; with
            // the summary's 2^order size, order 10 gives a 1024-point transform. The resulting
            // spec goes to FFTFree_C_32fc when no longer needed.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FFTInitAlloc_C_32fc"); 
            return _impl.FFTInitAlloc_C_32fc(out ppFFTSpec, order, flag, hint);
        }

        public static IppStatus FFTInitAlloc_C_64fc(out FFTState ppFFTSpec, int order, int flag, IppHintAlgorithm hint)
        {
            // Creates the spec consumed by FFTFwd_CToC_64fc and FFTInv_CToC_64fc; flag and hint
            // are forwarded untouched.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FFTInitAlloc_C_64fc");
            return _impl.FFTInitAlloc_C_64fc(out ppFFTSpec, order, flag, hint);
        }

        public static IppStatus FFTInitAlloc_R_32f(out FFTState ppFFTSpec, int order, int flag, IppHintAlgorithm hint)
        {
            // Creates the spec for the float real-input transforms such as FFTFwd_RToCCS_32f and
            // FFTInv_CCSToR_32f.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FFTInitAlloc_R_32f");
            return _impl.FFTInitAlloc_R_32f(out ppFFTSpec, order, flag, hint);
        }

        public static IppStatus FFTInitAlloc_R_64f(out FFTState ppFFTSpec, int order, int flag, IppHintAlgorithm hint)
        {
            // Creates the spec for FFTFwd_RToPack_64f and FFTFwd_RToPerm_64f; release it with
            // FFTFree_R_64f.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FFTInitAlloc_R_64f");
            return _impl.FFTInitAlloc_R_64f(out ppFFTSpec, order, flag, hint);
        }

        /// <summary>
        /// Performs inverse Perm packed complex to CCS complex FFT on a vector.
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="pDst"></param>
        /// <param name="pFFTSpec"></param>
        /// <returns></returns>
        public static IppStatus FFTInv_CToC_32fc(Ipp32fc[] pSrc, Ipp32fc[] pDst, FFTState pFFTSpec)
        {
            // Inverse of FFTFwd_CToC_32fc using the same kind of spec; whether a forward then
            // inverse round trip restores the original scale depends on the flag given at
            // FFTInitAlloc_C_32fc.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FFTInv_CToC_32fc");
            return _impl.FFTInv_CToC_32fc(pSrc, pDst, pFFTSpec);
        }

        /// <summary>
        /// Performs inverse Perm packed complex to CCS complex FFT on a vector.
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="pDst"></param>
        /// <param name="pFFTSpec"></param>
        /// <returns></returns>
        public static IppStatus FFTInv_CToC_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, FFTState pFFTSpec)
        {
            // Double-precision inverse with the same scaling dependence on the flag chosen at
            // FFTInitAlloc_C_64fc.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FFTInv_CToC_64fc");
            return _impl.FFTInv_CToC_64fc(pSrc, pDst, pFFTSpec);
        }

        /// <summary>
        /// Performs a finite impulse response (FIR) filter on a vector, converting an input vector to samples.
        /// </summary>
        /// <param name="pSrcDst"></param>
        /// <param name="numIters"></param>
        /// <param name="pState"></param>
        /// <returns></returns>
        public static IppStatus FIR_64fc_I(Ipp64fc[] pSrcDst, int numIters, FIRState pState)
        {
            // Filters numIters samples of pSrcDst in place through the state built by
            // FIRInitAlloc_64fc from taps and a delay line, so the original samples are
            // overwritten.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FIR_64fc_I");
            return _impl.FIR_64fc_I(pSrcDst, numIters, pState);
        }

        /// <summary>
        /// Performs an FIR filter on a vector with scaling.
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="pDst"></param>
        /// <param name="numIters"></param>
        /// <param name="pState"></param>
        /// <param name="pDlySrc"></param>
        /// <param name="pDlyDst"></param>
        /// <returns></returns>
        public static IppStatus FIRSR_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, int numIters, FIRState pState, Ipp64fc[] pDlySrc, Ipp64fc[] pDlyDst)
        {
            // Reads pSrc and writes pDst separately and also takes pDlySrc and pDlyDst arrays; its
            // state comes from FIRSRInitAlloc_64fc and is paired by name with FIRSRFree_64fc
            // rather than FIRFree_64fc.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FIRSR_64fc");
            return _impl.FIRSR_64fc(pSrc, pDst, numIters, pState, pDlySrc, pDlyDst);
        }

        /// <summary>
        /// Frees the memory created for the FIRState structure.
        /// </summary>
        /// <param name="pState"></param>
        /// <returns></returns>
        public static IppStatus FIRFree_64fc(FIRState pState)
        {
            // Releases a state from FIRInitAlloc_64fc; pState is passed by value, so the caller's
            // variable is not reset.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FIRFree_64fc");
            return _impl.FIRFree_64fc(pState);
        }

        public static IppStatus FIRSRFree_64fc(FIRState pState)
        {
            // Release counterpart for states made by FIRSRInitAlloc_64fc.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FIRSRFree_64fc");
            return _impl.FIRSRFree_64fc(pState);
        }

        /// <summary>
        /// Initializes and allocates memory for the FIRState structure.
        /// </summary>
        /// <param name="pState"></param>
        /// <param name="pTaps"></param>
        /// <param name="tapsLen"></param>
        /// <param name="pDlyLine"></param>
        /// <returns></returns>
        public static IppStatus FIRInitAlloc_64fc(out FIRState pState, Ipp64fc[] pTaps, int tapsLen, Ipp64fc[] pDlyLine)
        {
            // tapsLen tells the implementation how many pTaps entries to read, pDlyLine supplies
            // the starting delay values, and pState is assigned through out.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FIRInitAlloc_64fc");
            return _impl.FIRInitAlloc_64fc(out pState, pTaps, tapsLen, pDlyLine);
        }

        public static IppStatus FIRSRInitAlloc_64fc(out FIRState pState, Ipp64fc[] pTaps, int tapsLen, Ipp64fc[] pDlyLine)
        {
            // Builds the state used by FIRSR_64fc from the same taps, length and delay-line
            // arguments as FIRInitAlloc_64fc.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FIRInitAlloc_64fc");
            return _impl.FIRSRInitAlloc_64fc(out pState, pTaps, tapsLen, pDlyLine);
        }

        /// <summary>
        /// Performs an IIR filter on a vector.
        /// </summary>
        /// <param name="pSrcDst"></param>
        /// <param name="len"></param>
        /// <param name="pState"></param>
        /// <returns></returns>
        public static IppStatus IIR_64f_I(double[] pSrcDst, int len, IIRState pState)
        {
            // Filters len samples of pSrcDst in place with the state from IIRInitAlloc_64f; the
            // input values are gone once the call returns.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.IIR_64f_I");
            return _impl.IIR_64f_I(pSrcDst, len, pState);
        }

        /// <summary>
        /// Frees the memory space allocated for an IIR state structure. 
        /// A call with IIRState set to 0 is interpreted as a request to free the entire memory space that is currently allocated.
        /// </summary>
        /// <param name="pState"></param>
        /// <returns></returns>
        public static IppStatus IIRFree_64f(IIRState pState)
        {
            // Releases a state built by IIRInitAlloc_64f; the value is forwarded as-is, including
            // any empty state the summary describes.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.IIRFree_64f");
            return _impl.IIRFree_64f(pState);
        }

        /// <summary>
        /// Initializes the IIR state structure and allocates memory.
        /// IIR フィルタの係数と遅延線から IIR 構造体を初期化し、メモリーを割り当てます。
        /// TapsLen = iirOrder * 2 + 1
        /// </summary>
        /// <param name="ppState"></param>
        /// <param name="pTaps"></param>
        /// <param name="order"></param>
        /// <param name="pDlyLine"></param>
        /// <returns></returns>
        public static IppStatus IIRInitAlloc_64f(out IIRState ppState, double[] pTaps, int order, double[] pDlyLine)
        {
            // An order rather than a tap count is passed, so the implementation works out how many
            // pTaps entries to read; the new state is returned through ppState.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.IIRInitAlloc_64f"); 
            return _impl.IIRInitAlloc_64f(out ppState, pTaps, order, pDlyLine);
        }

        /// <summary>
        /// Extracts the imaginary part of the elements of a complex vector.
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="pDstIm"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static IppStatus Imag_64fc(Ipp64fc[] pSrc, double[] pDstIm, int len)
        {
            // Copies only the imaginary parts into the real-typed pDstIm; Real_64fc does the same
            // for real parts and RealToCplx_64f puts the two back together.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Imag_64fc");
            return _impl.Imag_64fc(pSrc, pDstIm, len);
        }

        public static IppStatus Magnitude_64fc(IntPtr pSrc, double[] pDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Magnitude_64fc");
            // Reads len complex values from unmanaged memory at pSrc and writes their magnitudes
            // into managed pDst; for example (3,4) gives sqrt(9+16) = 5.
            return _impl.Magnitude_64fc(pSrc, pDst, len);
        }

        /// <summary>
        /// Computes maximum of the vector
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="len"></param>
        /// <param name="pMax"></param>
        /// <returns></returns>
        public static IppStatus Max_64f(double[] pSrc, int len, out double pMax)
        {
            // C# requires the implementation to assign pMax on every normal return, so a value
            // exists even when the status reports an error, such as for len 0; check the status
            // before using it.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Max_64f");
            return _impl.Max_64f(pSrc, len, out pMax);
        }

        /// <summary>
        /// Computes maximum and the first index of maximum element values for the vector
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="len"></param>
        /// <param name="pMax"></param>
        /// <param name="pIndx"></param>
        /// <returns></returns>
        public static IppStatus MaxIndx_64f(double[] pSrc, int len, out double pMax, out int pIndx)
        {
            // Per the summary ties resolve to the first index, so {2,7,7} gives pMax 7 and pIndx
            // 1.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.MaxIndx_64f");
            return _impl.MaxIndx_64f(pSrc, len, out pMax, out pIndx);
        }

        public static IppStatus MaxIndx_32f(IntPtr pSrc, int len, out float pMax, out int pIndx)
        {
            // Float variant that reads from unmanaged memory at pSrc instead of a managed array,
            // returning both results through out parameters.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.MaxIndx_32f");
            return _impl.MaxIndx_32f(pSrc, len, out pMax, out pIndx);
        }

        /// <summary>
        /// Multiplies the d of two vectors.
        /// </summary>
        /// <param name="pSrc1"></param>
        /// <param name="pSrc2"></param>
        /// <param name="pDst"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static IppStatus Mul_64f(double[] pSrc1, double[] pSrc2, double[] pDst, int len)
        {
            // Element-wise product of two managed double arrays into pDst, e.g. {2,3} times {4,5}
            // gives {8,15}.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Mul_64f");
            return _impl.Mul_64f(pSrc1, pSrc2, pDst, len);
        }

        /// <summary>
        /// IntPtr overload traced under the same label as the array form, so logs do not show which
        /// overload ran; the caller keeps all three buffers alive for the call.
        /// </summary>
        public static IppStatus Mul_64f(IntPtr pSrc1, IntPtr pSrc2, IntPtr pDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Mul_64f"); 
            return _impl.Mul_64f(pSrc1, pSrc2, pDst, len);
        }

        /// <summary>
        /// Complex product per element: (1,2) times (3,4) is (1*3 - 2*4, 1*4 + 2*3) = (-5,10).
        /// </summary>
        public static IppStatus Mul_64fc(Ipp64fc[] pSrc1, Ipp64fc[] pSrc2, Ipp64fc[] pDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Mul_64fc");
            return _impl.Mul_64fc(pSrc1, pSrc2, pDst, len);
        }

        /// <summary>
        /// In-place complex product that overwrites pSrcDst with pSrc times pSrcDst element by
        /// element.
        /// </summary>
        public static IppStatus Mul_64fc_I(Ipp64fc[] pSrc, Ipp64fc[] pSrcDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Mul_64fc_I");
            return _impl.Mul_64fc_I(pSrc, pSrcDst, len);
        }

        /// <summary>
        /// ベクトルの定定数成分。pDst[n] = pSrc[n] * val
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="val"></param>
        /// <param name="pDst"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static IppStatus MulC_64f(double[] pSrc, double val, double[] pDst, int len)
        {
            // With val 0.5, {4,6} becomes {2,3}; pSrc and pDst are separate managed arrays.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.MulC_64f");
            return _impl.MulC_64f(pSrc, val, pDst, len);
        }

        /// <summary>
        /// Multiplies each element of vector pSrc by a constant val.各要素をある定数で掛ける
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="val"></param>
        /// <param name="pDst"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static IppStatus MulC_64f(IntPtr pSrc, double val, IntPtr pDst, int len)
        {
            // Unmanaged overload with the same trace label as the array form; both pointers must
            // cover len doubles.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.MulC_64f");
            return _impl.MulC_64f(pSrc, val, pDst, len);
        }

        public static IppStatus MulC_64fc(Ipp64fc[] pSrc, Ipp64fc val, Ipp64fc[] pDst, int len)
        {
            // Complex scaling: every element of pSrc is multiplied by the single complex val, e.g.
            // (1,1) times (0,1) gives (-1,1).
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.MulC_64fc");
            return _impl.MulC_64fc(pSrc, val, pDst, len);
        }

        /// <summary>
        /// Multiplies two real signals which are represented by packed arrays
        /// </summary>
        /// <param name="pSrc1"></param>
        /// <param name="pSrc2"></param>
        /// <param name="pDst"></param>
        /// <param name="length"></param>
        public static IppStatus MulPack_64f(double[] pSrc1, double[] pSrc2, double[] pDst, int length)
        {
            // Works on real arrays holding packed spectra, such as those written by
            // FFTFwd_RToPack_64f; the element count arrives as length and is forwarded unchanged.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.MulPack_64f");
            return _impl.MulPack_64f(pSrc1, pSrc2, pDst, length);
        }

        /// <summary>
        /// Computes the C norm-squared of the elements of a complex vector and
        /// returns the result as a 64-bit floating-point.  
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="len"></param>
        /// <param name="pNorm"></param>
        /// <returns></returns>
        public static IppStatus Norm_L2_64fc64f(Ipp64fc[] pSrc, int len, out double pNorm)
        {
            // Reduces len complex elements to one double delivered through pNorm, which the
            // implementation must assign on normal return.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Norm_L2_64fc64f");
            return _impl.Norm_L2_64fc64f(pSrc, len, out pNorm);
        }

        /// <summary>
        /// Extracts the real part of the elements of a complex vector.
        /// real
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="pDstRe"></param>
        /// <param name="len"></param>
        public static IppStatus Real_64fc(Ipp64fc[] pSrc, double[] pDstRe, int len)
        {
            // Real-part extraction, the mirror of Imag_64fc; pDstRe must hold len doubles.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Real_64fc");
            return _impl.Real_64fc(pSrc, pDstRe, len);
        }

        public static IppStatus RealToCplx_64f(double[] pSrcRe, double[] pSrcIm, Ipp64fc[] pDst, int len)
        {
            // Pairs pSrcRe[n] with pSrcIm[n] into pDst[n], so 1 and 2 become (1,2); together with
            // Real_64fc and Imag_64fc this splits and rejoins complex data.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.RealToCplx_64f");
            return _impl.RealToCplx_64f(pSrcRe, pSrcIm, pDst, len);
        }

        public static IppStatus SampleDown_64fc(Ipp64fc[] pSrc, int srcLen, Ipp64fc[] pDst, ref int dstLen, int factor, ref int phase)
        {
            // dstLen and phase are ref so values written by the implementation reach the caller;
            // with factor 3 and phase 0, a 9-sample source keeps indices 0, 3 and 6 and dstLen
            // becomes 3.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.SampleDown_64fc");
            return _impl.SampleDown_64fc(pSrc, srcLen, pDst, ref dstLen, factor, ref phase);
        }

        /// <summary>
        /// Subtracts two vectors.
        /// </summary>
        /// <param name="pSrc1"></param>
        /// <param name="pSrc2"></param>
        /// <param name="pDst"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static IppStatus Sub_64f(double[] pSrc1, double[] pSrc2, double[] pDst, int len)
        {
            // Element-wise difference of two managed arrays; the order of operands in the
            // difference is fixed by the implementation.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Sub_64f");
            return _impl.Sub_64f(pSrc1, pSrc2, pDst, len);
        }

        public static IppStatus Sub_64fc(Ipp64fc[] pSrc1, Ipp64fc[] pSrc2, Ipp64fc[] pDst, int len)
        {
            // Complex counterpart of Sub_64f over Ipp64fc arrays.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Sub_64fc");
            return _impl.Sub_64fc(pSrc1, pSrc2, pDst, len);
        }
        /// <summary>
        /// Subtracts a constant from each element of a vector.
        /// pSrcDst[n] = pSrcDst[n] - val
        /// </summary>
        /// <param name="val"></param>
        /// <param name="pSrcDst"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static IppStatus SubC_64f_I(double val, double[] pSrcDst, int len)
        {
            // Constant first, array second; with val 2, {5,3} becomes {3,1} in place.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.SubC_64f_I");
            return _impl.SubC_64f_I(val, pSrcDst, len);
        }

        /// <summary>
        /// Computes the arithmetic sum of the elements of a vector.
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="len"></param>
        /// <param name="pSum"></param>
        public static IppStatus Sum_64f(double[] pSrc, int len, out double pSum)
        {
            // The total arrives through pSum, e.g. {1.5,2.5,3} gives 7; len 0 handling is the
            // implementation's.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Sum_64f");
            return _impl.Sum_64f(pSrc, len, out pSum);
        }

        /// <summary>
        /// Thresholds each element of a vector, performing the operation pSrc[n] > level.
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="pDst"></param>
        /// <param name="len"></param>
        /// <param name="level"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static IppStatus Threshold_GTVal_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, int len, double level, Ipp64fc value)
        {
            // level is a real double while the replacement value is complex, so elements are
            // tested against a real bound and any replaced element takes the whole complex value.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Threshold_GTVal_64fc");
            return _impl.Threshold_GTVal_64fc(pSrc, pDst, len, level, value);
        }

        /// <summary>
        /// Thresholds each element of a vector, performing the operation pSrc[n] < level.
        /// </summary>
        /// <param name="pSrc"></param>
        /// <param name="pDst"></param>
        /// <param name="len"></param>
        /// <param name="level"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static IppStatus Threshold_LTVal_64fc(Ipp64fc[] pSrc, Ipp64fc[] pDst, int len, double level, Ipp64fc value)
        {
            // Same argument layout as Threshold_GTVal_64fc with the opposite comparison; pSrc and
            // pDst are separate arrays.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Threshold_LTVal_64fc");
            return _impl.Threshold_LTVal_64fc(pSrc, pDst, len, level, value);
        }

        public static IppStatus SinCos_64f_A53(double[] a, double[] r1, double[] r2, int n)
        {
            // Writes two result arrays from one input array of n values; which of r1 and r2
            // receives which result is set by the implementation.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.SinCos_64f_A53");
            return _impl.SinCos_64f_A53(a, r1, r2, n);
        }

        /// <summary>
        /// Returns void, so no status reaches the caller; the two strides on each side describe how
        /// pSrc and pDstVectors are laid out, and pBuffer is caller-supplied scratch.
        /// </summary>
        public static void EigenValuesVectorsSym_m_32f(
            float[] pSrc, int srcStride1, int srcStride2,
            float[] pBuffer,
            float[] pDstVectors, int dstStride1, int dstStride2,
            float[] pDstValues,
            int widthHeight)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.EigenValuesVectorsSym_m_32f");
            _impl.EigenValuesVectorsSym_m_32f(
                pSrc, srcStride1, srcStride2,
                pBuffer,
                pDstVectors, dstStride1, dstStride2,
                pDstValues,
                widthHeight);
        }

        /// <summary>
        /// Works on unmanaged float buffers: a and b are inputs, r receives n results.
        /// </summary>
        public static IppStatus Pow_32f_A21(IntPtr a, IntPtr b, IntPtr r, int n)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.SinCos_64f_A53");
            return _impl.Pow_32f_A21(a, b, r, n);
        }

        /// <summary>
        /// Element-wise natural logarithm over n floats from a into r, both unmanaged.
        /// </summary>
        public static IppStatus Ln_32f_A21(IntPtr a, IntPtr r, int n)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.ippsLn_32f_A21");
            return _impl.Ln_32f_A21(a, r, n);
        }

        /// <summary>
        /// Base-10 counterpart of Ln_32f_A21 with the same buffer layout.
        /// </summary>
        public static IppStatus Log10_32f_A21(IntPtr a, IntPtr r, int n)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Log10_32f_A21");
            return _impl.Log10_32f_A21(a, r, n);
        }

        /// <summary>
        /// Both sides have two strides each, and len and count are forwarded unchanged, so the
        /// stride values must match how the memory at pSrc and pDst is actually laid out.
        /// </summary>
        public static IppStatus Copy_va_32f_SS(
            IntPtr pSrc, int srcStride0, int srcStride2,
            IntPtr pDst, int dstStride0, int dstStride2,
            int len,
            int count)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Copy_va_32f_SS");
            return _impl.Copy_va_32f_SS(
                pSrc, srcStride0, srcStride2,
                pDst, dstStride0, dstStride2,
                len, count);
        }

        /// <summary>
        /// Subtracts the single float sumI, with source and destination each walked with its own
        /// stride over len elements.
        /// </summary>
        public static IppStatus Sub_vc_32f(
            IntPtr pSrc, int srcStride,
            float sumI,
            IntPtr pDst, int dstStride,
            int len
            )
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Sub_vc_32f");
            return _impl.Sub_vc_32f(
                pSrc, srcStride,
                sumI,
                pDst, dstStride,
                len);
        }

        /// <summary>
        /// len1 and len2 describe the strided first operand and src2Len the second; any size
        /// mismatch is left to the implementation to report.
        /// </summary>
        public static IppStatus Mul_mv_32f(
            IntPtr pSrc1, int src1Stride1, int src1Stride2,
            int len1, int len2,
            IntPtr pSrc2, int src2Sff, int src2Len,
            IntPtr pDst, int dstSff)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Mul_mv_32f");
            return _impl.Mul_mv_32f(
                pSrc1, src1Stride1, src1Stride2,
                len1, len2,
                pSrc2, src2Sff, src2Len,
                pDst, dstSff);
        }

        /// <summary>
        /// Untraced, like the other strided matrix and vector wrappers that follow; the result
        /// comes back through Amplitude, which C# forces the implementation to assign.
        /// </summary>
        public static IppStatus DotProduct_vv_64f(
            IntPtr pSrc1, int sfd1,
            IntPtr pSrc2, int sfd2,
            out double Amplitude,
            int len)
        {
            return _impl.DotProduct_vv_64f(
                pSrc1, sfd1,
                pSrc2, sfd2,
                out Amplitude,
                len);
        }

        /// <summary>
        /// Multiplies by the scalar dpValue over a region given by len, count and two strides per
        /// side, writing into pSrcDst.
        /// </summary>
        public static IppStatus Mul_mc_64f(
            IntPtr pSrc, int srcStride1, int srcStride2,
            double dpValue,
            IntPtr pSrcDst, int srcDstStride1, int srcDstStride2,
            int len, int count)
        {
            return _impl.Mul_mc_64f(
                pSrc, srcStride1, srcStride2,
                dpValue,
                pSrcDst, srcDstStride1, srcDstStride2,
                len, count);
        }

        /// <summary>
        /// Float version of Mul_mc_64f; dpValue is a float here.
        /// </summary>
        public static IppStatus Mul_mc_32f(
            IntPtr pSrc, int srcStride1, int srcStride2,
            float dpValue,
            IntPtr pSrcDst, int srcDstStride1, int srcDstStride2,
            int len, int count)
        {
            return _impl.Mul_mc_32f(
                pSrc, srcStride1, srcStride2,
                dpValue,
                pSrcDst, srcDstStride1, srcDstStride2,
                len, count);
        }

        /// <summary>
        /// Each operand gives two strides plus len and height, and pDst only strides, so the caller
        /// sizes pDst for the product's shape.
        /// </summary>
        public static IppStatus Mul_tm_32f(
            IntPtr pSrc1, int src1Stride1, int src1Stride2, int len1, int height1,
            IntPtr pSrc2, int src2Stride1, int src2Stride2, int len2, int height2,
            IntPtr pDst, int dstStride1, int dstStride2)
        {
            return _impl.Mul_tm_32f(
                pSrc1, src1Stride1, src1Stride2, len1, height1,
                pSrc2, src2Stride1, src2Stride2, len2, height2,
                pDst, dstStride1, dstStride2);
        }

        /// <summary>
        /// Double version of Mul_tm_32f with identical argument layout.
        /// </summary>
        public static IppStatus Mul_tm_64f(
            IntPtr pSrc1, int src1Stride1, int src1Stride2, int len1, int height1,
            IntPtr pSrc2, int src2Stride1, int src2Stride2, int len2, int height2,
            IntPtr pDst, int dstStride1, int dstStride2)
        {
            return _impl.Mul_tm_64f(
                pSrc1, src1Stride1, src1Stride2, len1, height1,
                pSrc2, src2Stride1, src2Stride2, len2, height2,
                pDst, dstStride1, dstStride2);
        }

        /// <summary>
        /// For an ordinary product the inner sizes must agree, e.g. a 2x3 by 3x4 product yields a
        /// 2x4 result that pDst must fit; this wrapper checks none of it.
        /// </summary>
        public static IppStatus Mul_mm_64f(
            IntPtr pSrc1, int src1Stride1, int src1Stride2, int len1, int height1,
            IntPtr pSrc2, int src2Stride1, int src2Stride2, int len2, int height2,
            IntPtr pDst, int dstStride1, int dstStride2)
        {
            return _impl.Mul_mm_64f(
                pSrc1, src1Stride1, src1Stride2, len1, height1,
                pSrc2, src2Stride1, src2Stride2, len2, height2,
                pDst, dstStride1, dstStride2);
        }

        /// <summary>
        /// Same argument layout as Mul_mm_64f; the shape rules for the operands are enforced, if at
        /// all, by the implementation.
        /// </summary>
        public static IppStatus Mul_mt_64f(
            IntPtr pSrc1, int src1Stride1, int src1Stride2, int len1, int height1,
            IntPtr pSrc2, int src2Stride1, int src2Stride2, int len2, int height2,
            IntPtr pDst, int dstStride1, int dstStride2)
        {
            return _impl.Mul_mt_64f(
                pSrc1, src1Stride1, src1Stride2, len1, height1,
                pSrc2, src2Stride1, src2Stride2, len2, height2,
                pDst, dstStride1, dstStride2);
        }

        /// <summary>
        /// pBuffer is caller-supplied scratch for a widthHeight-sized square matrix; a singular
        /// input is not detected here and is reported, if at all, through the returned status.
        /// </summary>
        public static IppStatus Invert_m_64f(
            IntPtr pSrc, int srcStride1, int srcStride2,
            IntPtr pBuffer,
            IntPtr pDst, int dstStride1, int dstStride2,
            int widthHeight)
        {
            return _impl.Invert_m_64f(
                pSrc, srcStride1, srcStride2,
                pBuffer,
                pDst, dstStride1, dstStride2,
                widthHeight); ;
        }

        /// <summary>
        /// Element-wise sum of two strided matrices into pDst; len and diff are forwarded exactly
        /// as given.
        /// </summary>
        public static IppStatus Add_mm_64f(
            IntPtr pSrc1, int src1Stride1, int src1Stride2,
            IntPtr pSrc2, int src2Stride1, int src2Stride2,
            IntPtr pDst, int dstStride1, int dstStride2,
            int len, int diff)
        {
            return _impl.Add_mm_64f(
                pSrc1, src1Stride1, src1Stride2,
                pSrc2, src2Stride1, src2Stride2,
                pDst, dstStride1, dstStride2,
                len, diff);
        }
        /// <summary>
        /// Float version of Add_mm_64f with the same strided layout.
        /// </summary>
        public static IppStatus Add_mm_32f(
            IntPtr pSrc1, int src1Stride1, int src1Stride2,
            IntPtr pSrc2, int src2Stride1, int src2Stride2,
            IntPtr pDst, int dstStride1, int dstStride2,
            int len, int diff)
        {
            return _impl.Add_mm_32f(
                pSrc1, src1Stride1, src1Stride2,
                pSrc2, src2Stride1, src2Stride2,
                pDst, dstStride1, dstStride2,
                len, diff);
        }

        /// <summary>
        /// Element-wise difference of two strided matrices into pDst.
        /// </summary>
        public static IppStatus Sub_mm_64f(
            IntPtr pSrc1, int src1Stride1, int src1Stride2,
            IntPtr pSrc2, int src2Stride1, int src2Stride2,
            IntPtr pDst, int dstStride1, int dstStride2,
            int len, int diff)
        {
            return _impl.Sub_mm_64f(
                pSrc1, src1Stride1, src1Stride2,
                pSrc2, src2Stride1, src2Stride2,
                pDst, dstStride1, dstStride2,
                len, diff);
        }
        /// <summary>
        /// Float version of Sub_mm_64f.
        /// </summary>
        public static IppStatus Sub_mm_32f(
            IntPtr pSrc1, int src1Stride1, int src1Stride2,
            IntPtr pSrc2, int src2Stride1, int src2Stride2,
            IntPtr pDst, int dstStride1, int dstStride2,
            int len, int diff)
        {
            return _impl.Sub_mm_32f(
                pSrc1, src1Stride1, src1Stride2,
                pSrc2, src2Stride1, src2Stride2,
                pDst, dstStride1, dstStride2,
                len, diff);
        }

        /// <summary>
        /// Fills pMatrix using matrixSize, the two strides, len, diff and count exactly as given;
        /// nothing is checked against the size of the block at pMatrix.
        /// </summary>
        public static IppStatus LoadIdentity_ma_32f(
            IntPtr pMatrix, int matrixSize,
            int src1Stride1, int src1Stride2,
            int len, int diff,
            int count)
        {
            return _impl.LoadIdentity_ma_32f(
                pMatrix, matrixSize,
                src1Stride1, src1Stride2,
                len, diff,
                count);
        }

        /// <summary>
        /// Double version of LoadIdentity_ma_32f.
        /// </summary>
        public static IppStatus LoadIdentity_ma_64f(
            IntPtr pMatrix, int matrixSize,
            int src1Stride1, int src1Stride2,
            int len, int diff,
            int count)
        {
            return _impl.LoadIdentity_ma_64f(
                pMatrix, matrixSize,
                src1Stride1, src1Stride2,
                len, diff,
                count);
        }

        /// <summary>
        /// Unlike DotProduct_vv_64f, results are written to unmanaged memory at pDst rather than an
        /// out parameter, so pDst must hold one result per vector pair.
        /// </summary>
        public static IppStatus DotProduct_vava_32f(
            IntPtr pSrc1, int src1Stride0, int src1Stride2,
            IntPtr pSrc2, int src2Stride0, int src2Stride2,
            IntPtr pDst,
            int len, int count)
        {
            return _impl.DotProduct_vava_32f(
                pSrc1, src1Stride0, src1Stride2,
                pSrc2, src2Stride0, src2Stride2,
                pDst, len, count);
        }

        /// <summary>
        /// srcStep and dstStep are row pitches in bytes, as handed back in pStepBytes by
        /// Malloc_8u_C1 and Malloc_32f_C1, so a 640-pixel float row needs a step of at least 640 *
        /// 4 = 2560.
        /// </summary>
        public static void Convert_8u32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Convert_8u32f_C1R");
            _impl.Convert_8u32f_C1R(pSrc, srcStep, pDst, dstStep, roiSize);
        }

        /// <summary>
        /// Row-by-row copy of roiSize pixels using separate byte steps, so source and destination
        /// may have different padding.
        /// </summary>
        public static void Copy_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Copy_32f_C1R");
            _impl.Copy_32f_C1R(pSrc, srcStep, pDst, dstStep, roiSize);
        }

        /// <summary>
        /// roundMode decides how fractional floats map onto bytes; this is the reverse of
        /// Convert_8u32f_C1R.
        /// </summary>
        public static IppStatus Convert_32f8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, IppRoundMode roundMode)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Convert_32f8u_C1R");
            return _impl.Convert_32f8u_C1R(pSrc, srcStep, pDst, dstStep, roiSize, roundMode);
        }

        /// <summary>
        /// Call before FilterGaussBorder_32f_C1R to learn how many bytes its pBuffer must hold for
        /// this roiSize and kernel size.
        /// </summary>
        public static void FilterGaussGetBufferSize_32f_C1R(IppiSize roiSize, int kernalSize, out int pBufferSize)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FilterGaussGetBufferSize_32f_C1R");
            _impl.FilterGaussGetBufferSize_32f_C1R(roiSize, kernalSize, out pBufferSize);
        }

        /// <summary>
        /// topBorderHeight and leftBorderWidth position the source inside the larger destination,
        /// whose border pixels are filled in wrap mode.
        /// </summary>
        public static void CopyWrapBorder_32s_C1R(IntPtr pSrc, int srcStep, IppiSize srcRoiSize,
            IntPtr pDst, int dstStep, IppiSize dstRoiSize,
            int topBorderHeight, int leftBorderWidth)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.CopyWrapBorder_32s_C1R");
            _impl.CopyWrapBorder_32s_C1R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth);
        }

        /// <summary>
        /// Managed tap arrays; the IntPtr overload below takes the same values from unmanaged
        /// memory, and both assign pSpec through out for later release by WTInvFree_32f_C1R.
        /// </summary>
        public static void WTInvInitAlloc_32f_C1R(out IntPtr pSpec, float[] pTapsLow, int lenLow, int anchorLow, float[] pTapsHigh, int lenHigh, int anchorHigh)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.WTInvInitAlloc_32f_C1R");
            _impl.WTInvInitAlloc_32f_C1R(out pSpec, pTapsLow, lenLow, anchorLow, pTapsHigh, lenHigh, anchorHigh);
        }

        /// <summary>
        /// Wavelet Transform Inverse
        /// </summary>
        /// <param name="pSpec"></param>
        /// <param name="pTapsLow"></param>
        /// <param name="lenLow"></param>
        /// <param name="anchorLow"></param>
        /// <param name="pTapsHigh"></param>
        /// <param name="lenHigh"></param>
        /// <param name="anchorHigh"></param>
        public static void WTInvInitAlloc_32f_C1R(out IntPtr pSpec, IntPtr pTapsLow, int lenLow, int anchorLow, IntPtr pTapsHigh, int lenHigh, int anchorHigh)
        {
            // Traced under the same label as the float[] overload, so logs do not tell the two
            // apart.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.WTInvInitAlloc_32f_C1R");
            _impl.WTInvInitAlloc_32f_C1R(out pSpec, pTapsLow, lenLow, anchorLow, pTapsHigh, lenHigh, anchorHigh);
        }

        /// <summary>
        /// Wavelet
        /// </summary>
        /// <param name="pSpec"></param>
        /// <param name="pSize"></param>
        public static void WTInvGetBufSize_C1R(IntPtr pSpec, out int pSize)
        {
            // Reports the scratch size WTInv_32f_C1R needs for pBuffer, so call it after the
            // InitAlloc and before the transform.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.WTInvGetBufSize_C1R");
            _impl.WTInvGetBufSize_C1R(pSpec, out pSize);
        }

        /// <summary>
        /// Takes the approximation and three detail planes, each with its own step; srcRoiSize
        /// describes those planes rather than pDst, and pSpec and pBuffer must come from the calls
        /// above.
        /// </summary>
        public static void WTInv_32f_C1R(IntPtr pApproxSrc, int approxStep, IntPtr pDetailXSrc, int detailXStep, IntPtr pDetailYSrc, int detailYStep, IntPtr pDetailXYSrc, int detailXYStep, IppiSize srcRoiSize, IntPtr pDst, int dstStep, IntPtr pSpec, IntPtr pBuffer)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.WTInv_32f_C1R");
            _impl.WTInv_32f_C1R(pApproxSrc, approxStep, pDetailXSrc, detailXStep, pDetailYSrc, detailYStep, pDetailXYSrc, detailXYStep, srcRoiSize, pDst, dstStep, pSpec, pBuffer);
        }

        /// <summary>
        /// Wavelet
        /// </summary>
        /// <param name="pSpecInv"></param>
        public static void WTInvFree_32f_C1R(IntPtr pSpecInv)
        {
            // Releases a spec from WTInvInitAlloc_32f_C1R; the IntPtr is passed by value and keeps
            // its old value at the caller.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.WTInvFree_32f_C1R");
            _impl.WTInvFree_32f_C1R(pSpecInv);
        }

        /// <summary>
        /// Managed-tap form for the forward wavelet spec; pSpec goes to WTFwdGetBufSize_C1R,
        /// WTFwd_32f_C1R and finally WTFwdFree_32f_C1R.
        /// </summary>
        public static void WTFwdInitAlloc_32f_C1R(out IntPtr pSpec, float[] pTapsLow, int lenLow, int anchorLow, float[] pTapsHigh, int lenHigh, int anchorHigh)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.WTFwdInitAlloc_32f_C1R");
            _impl.WTFwdInitAlloc_32f_C1R(out pSpec, pTapsLow, lenLow, anchorLow, pTapsHigh, lenHigh, anchorHigh);
        }

        /// <summary>
        /// Wavelet
        /// </summary>
        /// <param name="pSpec"></param>
        /// <param name="pTapsLow"></param>
        /// <param name="lenLow"></param>
        /// <param name="anchorLow"></param>
        /// <param name="pTapsHigh"></param>
        /// <param name="lenHigh"></param>
        /// <param name="anchorHigh"></param>
        public static void WTFwdInitAlloc_32f_C1R(out IntPtr pSpec, IntPtr pTapsLow, int lenLow, int anchorLow, IntPtr pTapsHigh, int lenHigh, int anchorHigh)
        {
            // The [2] suffix in the trace label separates this IntPtr overload from the float[]
            // one.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.WTFwdInitAlloc_32f_C1R[2]");
            _impl.WTFwdInitAlloc_32f_C1R(out pSpec, pTapsLow, lenLow, anchorLow, pTapsHigh, lenHigh, anchorHigh);
        }

        /// <summary>
        /// Wavelet
        /// </summary>
        /// <param name="pSpec"></param>
        /// <param name="pSize"></param>
        public static void WTFwdGetBufSize_C1R(IntPtr pSpec, out int pSize)
        {
            // Gives the byte size of the scratch buffer that WTFwd_32f_C1R takes as pBuffer for
            // this spec.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.WTFwdGetBufSize_C1R");
            _impl.WTFwdGetBufSize_C1R(pSpec, out pSize);
        }

        /// <summary>
        /// Writes four output planes, each with its own step; dstRoiSize describes those planes
        /// rather than pSrc.
        /// </summary>
        public static void WTFwd_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pApproxDst, int approxStep, IntPtr pDetailXDst, int detailXStep, IntPtr pDetailYDst, int detailYStep, IntPtr pDetailXYDst, int detailXyStep, IppiSize dstRoiSize, IntPtr pSpec, IntPtr pBuffer)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.WTFwd_32f_C1R");
            _impl.WTFwd_32f_C1R(pSrc, srcStep, pApproxDst, approxStep, pDetailXDst, detailXStep, pDetailYDst, detailYStep, pDetailXYDst, detailXyStep, dstRoiSize, pSpec, pBuffer);
        }

        /// <summary>
        /// value is an int even though pixels are 32-bit float, and it is forwarded unchanged as
        /// the border fill.
        /// </summary>
        public static void CopyConstBorder_32f_C1R(IntPtr pSrc, int srcStep, IppiSize srcRoiSize, IntPtr pDst, int dstStep, IppiSize dstRoiSize, int topBorderHeight, int leftBorderWidth, int value)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.CopyConstBorder_32f_C1R");
            _impl.CopyConstBorder_32f_C1R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth, value);
        }

        /// <summary>
        /// pBuffer is sized by FilterGaussGetBufferSize_32f_C1R; borderValue applies for border
        /// types that use a constant.
        /// </summary>
        public static void FilterGaussBorder_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, int KernelSize, float sigma, IppiBorderType borderType, float borderValue, IntPtr pBuffer)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FilterGaussBorder_32f_C1R");
            _impl.FilterGaussBorder_32f_C1R(pSrc, srcStep, pDst, dstStep, roiSize, KernelSize, sigma, borderType, borderValue, pBuffer);
        }
        /// <summary>
        /// Like CopyConstBorder_32f_C1R but with no fill value, since the border is built from the
        /// source's own edge pixels.
        /// </summary>
        public static void CopyReplicateBorder_32f_C1R(IntPtr pSrc, int srcStep, IppiSize srcRoiSize, IntPtr pDst, int dstStep, IppiSize dstRoiSize, int topBorderHeight, int leftBorderWidth)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.CopyReplicateBorder_32f_C1R");
            _impl.CopyReplicateBorder_32f_C1R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth);
        }

        /// <summary>
        /// Wavelet
        /// </summary>
        /// <param name="pSpec"></param>
        public static void WTFwdFree_32f_C1R(IntPtr pSpec)
        {
            // Ends the forward wavelet sequence by releasing the spec from WTFwdInitAlloc_32f_C1R.
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.WTFwdFree_32f_C1R");
            _impl.WTFwdFree_32f_C1R(pSpec);
        }

        /// <summary>
        /// Mask-size variant that needs no caller buffer, unlike FilterGaussBorder_32f_C1R.
        /// </summary>
        public static void FilterGauss_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, IppiMaskSize mask)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FilterGauss_32f_C1R");
            _impl.FilterGauss_32f_C1R(pSrc, srcStep, pDst, dstStep, roiSize, mask);
        }

        /// <summary>
        /// In place: with thresholdLT 0, valueLT 0, thresholdGT 255 and valueGT 255, a pixel of -3
        /// becomes 0, 300 becomes 255 and 100 is kept.
        /// </summary>
        public static IppStatus Threshold_LTValGTVal_32f_C1IR(IntPtr pSrcDst, int srcDstStep, IppiSize roiSize, float thresholdLT, float valueLT, float thresholdGT, float valueGT)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Threshold_LTValGTVal_32f_C1IR");
            return _impl.Threshold_LTValGTVal_32f_C1IR(pSrcDst, srcDstStep, roiSize, thresholdLT, valueLT, thresholdGT, valueGT);
        }

        /// <summary>
        /// First step of the bilateral sequence: reports the byte size the caller allocates for
        /// pSpec before FilterBilateralInit_8u_C1R.
        /// </summary>
        public static void FilterBilateralGetBufSize_8u_C1R(IppiFilterBilateralType filter, IppiSize maxDstRoiSize, IppiSize maxKernelSize, out int pBufferSize)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FilterBilateralGetBufSize_8u_C1R");
            _impl.FilterBilateralGetBufSize_8u_C1R(filter, maxDstRoiSize, maxKernelSize, out pBufferSize);
        }

        /// <summary>
        /// pSpec is a plain IntPtr, not out, so it must already point at caller memory of the size
        /// reported above, which this call fills.
        /// </summary>
        public static void FilterBilateralInit_8u_C1R(IppiFilterBilateralType filter, IppiSize maxKernelSize, float valSquareSigma, float posSquareSigma, int stepInKernel, IntPtr pSpec)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FilterBilateralInit_8u_C1R");
            _impl.FilterBilateralInit_8u_C1R(filter, maxKernelSize, valSquareSigma, posSquareSigma, stepInKernel, pSpec);
        }

        /// <summary>
        /// Uses the spec prepared by FilterBilateralInit_8u_C1R; kernelSize should not exceed the
        /// maxKernelSize given there.
        /// </summary>
        public static void FilterBilateral_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize dstRoiSize, IppiSize kernelSize, IntPtr pSpec)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.FilterBilateral_8u_C1R");
            _impl.FilterBilateral_8u_C1R(pSrc, srcStep, pDst, dstStep, dstRoiSize, kernelSize, pSpec);
        }

        /// <summary>
        /// Relative L1 difference between two byte images, returned through pValue which the
        /// implementation must assign.
        /// </summary>
        public static void NormRel_L1_8u_C1R(IntPtr pSrcDst, int src1Step, IntPtr pSrc2, int src2Step, IppiSize roiSize, out double pValue)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.ippiNormRel_L1_8u_C1R");
            _impl.NormRel_L1_8u_C1R(pSrcDst, src1Step, pSrc2, src2Step, roiSize, out pValue);
        }

        /// <summary>
        /// Returns the image buffer and its row pitch in bytes through pStepBytes, which may exceed
        /// widthPixels * 4, so index rows with the step rather than the width.
        /// </summary>
        public static FloatPtr Malloc_32f_C1(int widthPixels, int heightPixels, out int pStepBytes)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "Malloc_32f_C1");
            return _impl.Malloc_32f_C1(widthPixels, heightPixels, out pStepBytes);
        }

        /// <summary>
        /// Both statistics come back through out parameters over roiSize pixels addressed with
        /// srcStep.
        /// </summary>
        public static void Mean_StdDev_32f_C1R(IntPtr pSrc, int srcStep, IppiSize roiSize, out double pMean, out double pStdDev)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "Mean_StdDev_32f_C1R");
            _impl.Mean_StdDev_32f_C1R(pSrc, srcStep, roiSize, out pMean, out pStdDev);
        }

        /// <summary>
        /// Void and untraced: the implementation's status is not surfaced, so the caller cannot
        /// tell failure from success here.
        /// </summary>
        public static void Add_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            _impl.Add_32f_C1IR(pSrc, srcStep, pSrcDst, srcDstStep, roiSize);
        }

        /// <summary>
        /// In-place divide by value with the constant given first; no zero check in this wrapper.
        /// </summary>
        public static void DivC_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            _impl.DivC_32f_C1IR(value, pSrcDst, srcDstStep, roiSize);
        }

        /// <summary>
        /// Void in-place threshold on roiSize pixels at pSrcDst using the single threshold.
        /// </summary>
        public static void Threshold_LT_32f_C1IR(IntPtr pSrcDst, int srcDstStep, IppiSize roiSize, float threshold)
        {
            _impl.Threshold_LT_32f_C1IR(pSrcDst, srcDstStep, roiSize, threshold);
        }

        /// <summary>
        /// Void wrapper; which operand is the dividend is fixed by the implementation, so check it
        /// before swapping pSrc1 and pSrc2.
        /// </summary>
        public static void Div_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            _impl.Div_32f_C1R(pSrc1, src1Step, pSrc2, src2Step, pDst, dstStep, roiSize);
        }

        /// <summary>
        /// Fills roiSize pixels at pDst with value, honoring dstStep for padded rows.
        /// </summary>
        public static IppStatus Set_32f_C1R(float value, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            return _impl.Set_32f_C1R(value, pDst, dstStep, roiSize);
        }

        /// <summary>
        /// Out-of-place difference of two images into pDst, each with its own step.
        /// </summary>
        public static IppStatus Sub_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            return _impl.Sub_32f_C1R(pSrc1, src1Step, pSrc2, src2Step, pDst, dstStep, roiSize);
        }

        /// <summary>
        /// Void out-of-place subtraction of the single value from each pixel.
        /// </summary>
        public static void SubC_32f_C1R(IntPtr pSrc, int srcStep, float value, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            _impl.SubC_32f_C1R(pSrc, srcStep, value, pDst, dstStep, roiSize);
        }

        /// <summary>
        /// Accumulates squares into pSrcDst, so a source pixel of 3 adds 9 to the matching
        /// destination pixel.
        /// </summary>
        public static void AddSquare_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            _impl.AddSquare_32f_C1IR(pSrc, srcStep, pSrcDst, srcDstStep, roiSize);
        }

        /// <summary>
        /// Value comes first here, unlike the vector MulC wrappers where the array leads.
        /// </summary>
        public static IppStatus MulC_32f_C1R(float value, IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            return _impl.MulC_32f_C1R(value, pSrc, srcStep, pDst, dstStep, roiSize);
        }

        /// <summary>
        /// In-place image scaling, e.g. value 2 turns 1.5 into 3.
        /// </summary>
        public static IppStatus MulC_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            return _impl.MulC_32f_C1IR(value, pSrcDst, srcDstStep, roiSize);
        }
        /// <summary>
        /// Adds value to each pixel of pSrcDst in place.
        /// </summary>
        public static IppStatus AddC_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            return _impl.AddC_32f_C1IR(value, pSrcDst, srcDstStep, roiSize);
        }

        /// <summary>
        /// Subtracts value from each pixel of pSrcDst in place.
        /// </summary>
        public static IppStatus SubC_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            return _impl.SubC_32f_C1IR(value, pSrcDst, srcDstStep, roiSize);
        }


        /// <summary>
        /// Out-of-place form of Threshold_LTValGTVal_32f_C1IR with the same two thresholds and
        /// replacement values.
        /// </summary>
        public static IppStatus Threshold_LTValGTVal_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, float thresholdLT, float valueLT, float thresholdGT, float valueGT)
        {
            return _impl.Threshold_LTValGTVal_32f_C1R(pSrc, srcStep, pDst, dstStep, roiSize, thresholdLT, valueLT, thresholdGT, valueGT);
        }


        /// <summary>
        /// Pixel-wise product of two float images into pDst.
        /// </summary>
        public static IppStatus Mul_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            return _impl.Mul_32f_C1R(pSrc1, src1Step, pSrc2, src2Step, pDst, dstStep, roiSize);
        }

        /// <summary>
        /// In-place product; the destination parameter is named pSrcDest here and forwarded as the
        /// implementation's in-out image.
        /// </summary>
        public static IppStatus Mul_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDest, int srcDestStep, IppiSize roiSize)
        {
            return _impl.Mul_32f_C1IR(pSrc, srcStep, pSrcDest, srcDestStep, roiSize);
        }

        /// <summary>
        /// Pixel-wise sum of two float images into a separate pDst.
        /// </summary>
        public static IppStatus Add_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            return _impl.Add_32f_C1R(pSrc1, src1Step, pSrc2, src2Step, pDst, dstStep, roiSize);
        }

        /// <summary>
        /// In-place image difference that overwrites pSrcDst.
        /// </summary>
        public static IppStatus Sub_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            return _impl.Sub_32f_C1IR(pSrc, srcStep, pSrcDst, srcDstStep, roiSize);
        }

        /// <summary>
        /// In-place image division that overwrites pSrcDst; zero divisors are handled by the
        /// implementation.
        /// </summary>
        public static IppStatus Div_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            return _impl.Div_32f_C1IR(pSrc, srcStep, pSrcDst, srcDstStep, roiSize);
        }

        /// <summary>
        /// Single-channel byte copy; the parameter named pSrcDst is used as the destination.
        /// </summary>
        public static IppStatus Copy_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            return _impl.Copy_8u_C1R(pSrc, srcStep, pSrcDst, srcDstStep, roiSize);
        }

        /// <summary>
        /// Four-channel byte copy, so each row moves roiSize width times 4 bytes, e.g. 100 pixels
        /// copy 400 bytes per row.
        /// </summary>
        public static IppStatus Copy_8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            return _impl.Copy_8u_C4R(pSrc, srcStep, pDst, dstStep, roiSize);
        }

        /// <summary>
        /// Adds the pixel-wise product of the two sources into pSrcDst, so 2 and 3 add 6.
        /// </summary>
        public static IppStatus AddProduct_32f_C1IR(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pSrcDst, int srcDstStep, IppiSize roiSize)
        {
            return _impl.AddProduct_32f_C1IR(pSrc1, src1Step, pSrc2, src2Step, pSrcDst, srcDstStep, roiSize);
        }

        /// <summary>
        /// Byte image allocator; the returned pitch in pStepBytes is the step to use for the
        /// Copy_8u and Transpose_8u wrappers.
        /// </summary>
        public static BytePtr Malloc_8u_C1(int widthPixels, int heightPixels, out int pStepBytes)
        {
            return _impl.Malloc_8u_C1(widthPixels, heightPixels, out pStepBytes);
        }

        /// <summary>
        /// Pixel-wise square root into pDst; negative inputs are left to the implementation.
        /// </summary>
        public static IppStatus Sqrt_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            return _impl.Sqrt_32f_C1R(pSrc, srcStep, pDst, dstStep, roiSize);
        }

        /// <summary>
        /// Interleaved three-channel input split into planes: pDst holds one pointer per plane, and
        /// all planes share dstStep.
        /// </summary>
        public static IppStatus BGRToHLS_8u_C3P3R(IntPtr pSrc, int srcStep, IntPtr[] pDst, int dstStep, IppiSize roiSize)
        {
            return _impl.BGRToHLS_8u_C3P3R(pSrc, srcStep, pDst, dstStep, roiSize);
        }

        /// <summary>
        /// Four-channel variant whose output array carries four plane pointers.
        /// </summary>
        public static IppStatus BGRToHLS_8u_AC4P4R(IntPtr pSrc, int srcStep, IntPtr[] pDst, int dstStep, IppiSize roiSize)
        {
            return _impl.BGRToHLS_8u_AC4P4R(pSrc, srcStep, pDst, dstStep, roiSize);
        }

        /// <summary>
        /// Reverse of BGRToHLS_8u_C3P3R, reading three planes through pSrc and writing one
        /// interleaved image.
        /// </summary>
        public static IppStatus HLSToBGR_8u_P3C3R(IntPtr[] pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            return _impl.HLSToBGR_8u_P3C3R(pSrc, srcStep, pDst, dstStep, roiSize);
        }

        /// <summary>
        /// Reverse of BGRToHLS_8u_AC4P4R with four source planes.
        /// </summary>
        public static IppStatus HLSToBGR_8u_AP4C4R(IntPtr[] pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            return _impl.HLSToBGR_8u_AP4C4R(pSrc, srcStep, pDst, dstStep, roiSize);
        }

        /// <summary>
        /// Four-channel input reduced to one byte channel in pDst.
        /// </summary>
        public static IppStatus RGBToGray_8u_AC4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            return _impl.RGBToGray_8u_AC4C1R(pSrc, srcStep, pDst, dstStep, roiSize);
        }

        /// <summary>
        /// Reports the byte size of the pBuffer that Conv_32f_C1R needs for these sizes and
        /// algType.
        /// </summary>
        public static IppStatus ConvGetBufferSize(IppiSize src1Size, IppiSize src2Size, IppDataType dataType, int numChannels, IppEnum algType, out int pBufferSize)
        {
            return _impl.ConvGetBufferSize(src1Size, src2Size, dataType, numChannels, algType, out pBufferSize);
        }

        /// <summary>
        /// pBuffer must be at least the size from ConvGetBufferSize for the same sizes and algType.
        /// </summary>
        public static IppStatus Conv_32f_C1R(IntPtr pSrc1, int src1Step, IppiSize src1Size, IntPtr pSrc2, int src2Step, IppiSize src2Size, IntPtr pDst, int dstStep, IppEnum algType, IntPtr pBuffer)
        {
            return _impl.Conv_32f_C1R(pSrc1, src1Step, src1Size, pSrc2, src2Step, src2Size, pDst, dstStep, algType, pBuffer);
        }

        /// <summary>
        /// roiSize describes the source, so the destination is laid out transposed: a 640x480
        /// source needs a 480x640 destination and a dstStep to match.
        /// </summary>
        public static IppStatus Transpose_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            return _impl.Transpose_32f_C1R(pSrc, srcStep, pDst, dstStep, roiSize);
        }

        /// <summary>
        /// Byte-image version of Transpose_32f_C1R with the same swapped destination shape.
        /// </summary>
        public static IppStatus Transpose_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize)
        {
            return _impl.Transpose_8u_C1R(pSrc, srcStep, pDst, dstStep, roiSize);
        }
        /// <summary>
        /// Only one buffer pointer is passed, so the filter works in place on pDepth.
        /// </summary>
        public static IppStatus MeanFilter_16u_3D(IntPtr pDepth, IppiSize imgSize, IppiSize kerSize)
        {
            return _impl.MeanFilter_16u_3D(pDepth, imgSize, kerSize);
        }

        /// <summary>
        /// In-place counterpart of MeanFilter_16u_3D, called through the implementation member of
        /// the same name.
        /// </summary>
        public static IppStatus MeidanFilter_16u_3D(IntPtr pDepth, IppiSize imgSize, IppiSize kerSize)
        {
            return _impl.MeidanFilter_16u_3D(pDepth, imgSize, kerSize);
        }

        /// <summary>
        /// Reports the pBuffer size for FilterBoxBorder_32f_C1R or FilterBoxBorder_8u_C1R with
        /// matching maskSize, dataType and channel count.
        /// </summary>
        public static IppStatus FilterBoxBorderGetBufferSize(IppiSize roiSize, IppiSize maskSize, IppDataType dataType, int numChannels, out int pBufferSize)
        {
            return _impl.FilterBoxBorderGetBufferSize(roiSize, maskSize, dataType, numChannels, out pBufferSize);
        }

        /// <summary>
        /// borderValue is passed as a pointer, so it must point at a value of the image's pixel
        /// type for constant borders.
        /// </summary>
        public static IppStatus FilterBoxBorder_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, IppiSize maskSize, IppiBorderType border, IntPtr borderValue, IntPtr pBuffer)
        {
            return _impl.FilterBoxBorder_32f_C1R(pSrc, srcStep, pDst, dstStep, roiSize, maskSize, border, borderValue, pBuffer);
        }
        /// <summary>
        /// Byte-image version of FilterBoxBorder_32f_C1R sharing the same buffer-size query.
        /// </summary>
        public static IppStatus FilterBoxBorder_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, IppiSize maskSize, IppiBorderType border, IntPtr borderValue, IntPtr pBuffer)
        {
            return _impl.FilterBoxBorder_8u_C1R(pSrc, srcStep, pDst, dstStep, roiSize, maskSize, border, borderValue, pBuffer);
        }
        /// <summary>
        /// Variant with no border value and no caller buffer.
        /// </summary>
        public static IppStatus FilterBoxBorder_32f_C1R_3D(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, IppiSize maskSize, IppiBorderType border)
        {
            return _impl.FilterBoxBorder_32f_C1R_3D(pSrc, srcStep, pDst, dstStep, roiSize, maskSize, border);
        }

        /// <summary>
        /// Gaussian filter taking a sigma and kernel size directly, with no buffer to size
        /// beforehand.
        /// </summary>
        public static IppStatus FilterGaussianBorder_32f_C1R_3D(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize imgSize, float fSigma, int kerSize, float borderValue)
        {
            return _impl.FilterGaussianBorder_32f_C1R_3D(pSrc, srcStep, pDst, dstStep, imgSize, fSigma, kerSize, borderValue);
        }

        /// <summary>
        /// Horizontal Sobel with a constant borderValue and no caller buffer.
        /// </summary>
        public static IppStatus FilterSobelHorizBorder_32f_C1R_3D(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize imgSize, float borderValue)
        {
            return _impl.FilterSobelHorizBorder_32f_C1R_3D(pSrc, srcStep, pDst, dstStep, imgSize, borderValue);
        }

        /// <summary>
        /// Vertical counterpart of FilterSobelHorizBorder_32f_C1R.
        /// </summary>
        public static IppStatus FilterSobelVertBorder_32f_C1R_3D(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize imgSize, float borderValue)
        {
            return _impl.FilterSobelVertBorder_32f_C1R_3D(pSrc, srcStep, pDst, dstStep, imgSize, borderValue);
        }

        /// <summary>
        /// Takes only sizes and no steps, unlike the other image wrappers.
        /// </summary>
        public static IppStatus ResizeLanczos_32f_C1R_3D(IntPtr pSrc, IppiSize srcSize, IntPtr pDst, IppiSize dstSize)
        {
            return _impl.ResizeLanczos_32f_C1R_3D(pSrc, srcSize, pDst, dstSize);
        }
        /// <summary>
        /// Destination comes before source here, the reverse of the other image wrappers, so check
        /// argument order at call sites.
        /// </summary>
        public static IppStatus filter_gaussian_coronal_3x3_3D(IntPtr dst, IntPtr src, int width, int height, int depth)
        {
            return _impl.filter_gaussian_coronal_3x3_3D(dst, src, width, height, depth);
        }

        /// <summary>
        /// Same dst, src order and volume dimensions as the 3x3 coronal filter.
        /// </summary>
        public static IppStatus filter_gaussian_coronal_5x5_3D(IntPtr dst, IntPtr src, int width, int height, int depth)
        {
            return _impl.filter_gaussian_coronal_5x5_3D(dst, src, width, height, depth);
        }

        /// <summary>
        /// Same dst, src order and volume dimensions as the 3x3 coronal filter.
        /// </summary>
        public static IppStatus filter_gaussian_coronal_7x7_3D(IntPtr dst, IntPtr src, int width, int height, int depth)
        {
            return _impl.filter_gaussian_coronal_7x7_3D(dst, src, width, height, depth);
        }

        /// <summary>
        /// Works in place on src_dst with buf as scratch, for the volume slice chosen by row.
        /// </summary>
        public static IppStatus filter_gaussian_transection_3x3_3D(IntPtr src_dst, IntPtr buf, int width, int height, int depth, int row)
        {
            return _impl.filter_gaussian_transection_3x3_3D(src_dst, buf, width, height, depth, row);
        }

        /// <summary>
        /// Same in-place contract as the 3x3 transection filter.
        /// </summary>
        public static IppStatus filter_gaussian_transection_5x5_3D(IntPtr src_dst, IntPtr buf, int width, int height, int depth, int row)
        {
            return _impl.filter_gaussian_transection_5x5_3D(src_dst, buf, width, height, depth, row);
        }

        /// <summary>
        /// Same in-place contract as the 3x3 transection filter.
        /// </summary>
        public static IppStatus filter_gaussian_transection_7x7_3D(IntPtr src_dst, IntPtr buf, int width, int height, int depth, int row)
        {
            return _impl.filter_gaussian_transection_7x7_3D(src_dst, buf, width, height, depth, row);
        }

        /// <summary>
        /// borderType is a plain int here, not IppiBorderType, and is forwarded unconverted.
        /// </summary>
        public static IppStatus FilterBorder_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pKernel, int kernelStep, IppiSize kernelSize, IntPtr pDst, int dstStep, IppiSize imgSize, int borderType)
        {
            return _impl.FilterBorder_32f_C1R(pSrc, srcStep, pKernel, kernelStep, kernelSize, pDst, dstStep, imgSize, borderType);
        }

        /// <summary>
        /// Combines two four-channel sources using srcROI and writes the result into dstROI of
        /// pDst.
        /// </summary>
        public static IppStatus AlphaComp_8u_AC4R_3D(IntPtr pSrc1, IntPtr pSrc2, IppiRect srcROI, IntPtr pDst, IppiRect dstROI)
        {
            return _impl.AlphaComp_8u_AC4R_3D(pSrc1, pSrc2, srcROI, pDst, dstROI);
        }

        /// <summary>
        /// Whole-image transform described by sizes only; no spec or buffer is involved.
        /// </summary>
        public static IppStatus FFTFwd_CToC_32fc_C1R_2D_Image(IntPtr pSrc, IppiSize srcSize, IntPtr pDst, IppiSize dstSize)
        {
            return _impl.FFTFwd_CToC_32fc_C1R_2D_Image(pSrc, srcSize, pDst, dstSize);
        }

        /// <summary>
        /// Inverse of FFTFwd_CToC_32fc_C1R_2D_Image with the same size-only arguments.
        /// </summary>
        public static IppStatus FFTInv_CToC_32fc_C1R_2D_Image(IntPtr pSrc, IppiSize srcSize, IntPtr pDst, IppiSize dstSize)
        {
            return _impl.FFTInv_CToC_32fc_C1R_2D_Image(pSrc, srcSize, pDst, dstSize);
        }

        /// <summary>
        /// Real-input 2D transform into a packed result at pDst.
        /// </summary>
        public static IppStatus DFTFwd_RToPack_32f_C1R_2D_Image(IntPtr pSrc, IppiSize srcSize, IntPtr pDst, IppiSize dstSize)
        {
            return _impl.DFTFwd_RToPack_32f_C1R_2D_Image(pSrc, srcSize, pDst, dstSize);
        }

        /// <summary>
        /// Inverse of DFTFwd_RToPack_32f_C1R_2D_Image, turning the packed data back into real
        /// pixels.
        /// </summary>
        public static IppStatus DFTInv_PackToR_32f_C1R_2D_Image(IntPtr pSrc, IppiSize srcSize, IntPtr pDst, IppiSize dstSize)
        {
            return _impl.DFTInv_PackToR_32f_C1R_2D_Image(pSrc, srcSize, pDst, dstSize);
        }

        /// <summary>
        /// One of two release wrappers, alongside Free further down; both take a raw IntPtr and
        /// return nothing.
        /// </summary>
        public static void ippiFree(IntPtr ptr)
        {
            _impl.ippiFree(ptr);
        }

        /// <summary>
        /// len counts elements; the returned BytePtr is the block later handed to a release
        /// wrapper.
        /// </summary>
        public static BytePtr Malloc_8u(int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Malloc_8u");
            return _impl.Malloc_8u(len);
        }

        /// <summary>
        /// len counts floats, so 256 elements cover 1024 bytes.
        /// </summary>
        public static FloatPtr Malloc_32f(int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Malloc_32f");
            return _impl.Malloc_32f(len);
        }

        /// <summary>
        /// Integer allocator returning a VIntPtr for len elements.
        /// </summary>
        public static VIntPtr Malloc_32s(int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Malloc_3sf");
            return _impl.Malloc_32s(len);
        }

        /// <summary>
        /// Releases an unmanaged block; the caller's pointer keeps its old value afterwards.
        /// </summary>
        public static void Free(IntPtr ptr)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Free");
            _impl.Free(ptr);
        }

        /// <summary>
        /// In place: the parameter named pDst is both operand and result, so pDst[n] gains pSrc[n].
        /// </summary>
        public static void Add_32f_I(IntPtr pSrc, IntPtr pDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Add_32f_I");
            _impl.Add_32f_I(pSrc, pDst, len);
        }

        /// <summary>
        /// In-place difference written back into the buffer passed as pDst.
        /// </summary>
        public static void Sub_32f_I(IntPtr pSrc, IntPtr pDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Sub_32f_I");
            _impl.Sub_32f_I(pSrc, pDst, len);
        }

        /// <summary>
        /// Out-of-place division by the single val; zero is not checked here.
        /// </summary>
        public static void DivC_32f(IntPtr pSrc, float val, IntPtr pDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.DivC_32f");
            _impl.DivC_32f(pSrc, val, pDst, len);
        }

        /// <summary>
        /// Out-of-place float sum of two unmanaged vectors into pDst.
        /// </summary>
        public static void Add_32f(IntPtr pSrc1, IntPtr pSrc2, IntPtr pDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Add_32f");
            _impl.Add_32f(pSrc1, pSrc2, pDst, len);
        }

        /// <summary>
        /// In-place division by val with the constant first.
        /// </summary>
        public static void DivC_32f_I(float val, IntPtr pSrcDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.DivC_32f_I");
            _impl.DivC_32f_I(val, pSrcDst, len);
        }

        /// <summary>
        /// Out-of-place float product of two unmanaged vectors.
        /// </summary>
        public static void Mul_32f(IntPtr pSrc1, IntPtr pSrc2, IntPtr pDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Mul_32f");
            _impl.Mul_32f(pSrc1, pSrc2, pDst, len);
        }

        /// <summary>
        /// Squares each element in place, so {-2,3} becomes {4,9}.
        /// </summary>
        public static void Sqr_32f_I(IntPtr pSrcDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Sqr_32f_I");
            _impl.Sqr_32f_I(pSrcDst, len);
        }

        /// <summary>
        /// Adds val to each of len floats in place, constant first.
        /// </summary>
        public static void AddC_32f_I(float val, IntPtr pSrcDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.AddC_32f_I");
            _impl.AddC_32f_I(val, pSrcDst, len);
        }

        /// <summary>
        /// In-place product that overwrites pSrcDst.
        /// </summary>
        public static void Mul_32f_I(IntPtr pSrc, IntPtr pSrcDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Mul_32f_I");
            _impl.Mul_32f_I(pSrc, pSrcDst, len);
        }

        /// <summary>
        /// Subtracts val from each of len floats in place.
        /// </summary>
        public static void SubC_32f_I(float val, IntPtr pSrcDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.SubC_32f_I");
            _impl.SubC_32f_I(val, pSrcDst, len);
        }

        /// <summary>
        /// Out-of-place square root over len floats.
        /// </summary>
        public static void Sqrt_32f(IntPtr pSrc, IntPtr pDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Sqrt_32f");
            _impl.Sqrt_32f(pSrc, pDst, len);
        }

        /// <summary>
        /// In-place division of pSrcDst by pSrc element by element.
        /// </summary>
        public static void Div_32f_I(IntPtr pSrc, IntPtr pSrcDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Div_32f_I");
            _impl.Div_32f_I(pSrc, pSrcDst, len);
        }

        /// <summary>
        /// Scales len floats in place by val.
        /// </summary>
        public static void MulC_32f_I(float val, IntPtr pSrcDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.MulC_32f_I");
            _impl.MulC_32f_I(val, pSrcDst, len);
        }

        /// <summary>
        /// len counts floats, so copying 10 elements moves 40 bytes.
        /// </summary>
        public static void Copy_32f(IntPtr pSrc, IntPtr pDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Copy_32f");
            _impl.Copy_32f(pSrc, pDst, len);
        }

        /// <summary>
        /// Writes val into each of the first len floats at pDst.
        /// </summary>
        public static void Set_32f(float val, IntPtr pDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Set_32f");
            _impl.Set_32f(val, pDst, len);
        }

        /// <summary>
        /// Clears len floats at pDst.
        /// </summary>
        public static void Zero_32f(IntPtr pDst, int len)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.Zero_32f");
            _impl.Zero_32f(pDst, len);
        }

        /// <summary>
        /// With offset 1, slope 2 and len 3, the ramp reads 1, 3, 5.
        /// </summary>
        public static void VectorRamp_32f(IntPtr pDst, int len, float offset, float slope)
        {
            Logger.ForceWriteLineIf(_dumpMethodName, "vip.VectorRamp_32f");
            _impl.VectorRamp_32f(pDst, len, offset, slope);
        }

        /// <summary>
        /// hint is forwarded so the implementation can trade speed for accuracy; the sum comes back
        /// through pSum.
        /// </summary>
        public static void Sum_32f(IntPtr pSrc, int len, out float pSum, IppHintAlgorithm hint)
        {
            _impl.Sum_32f(pSrc, len, out pSum, hint);
        }

        /// <summary>
        /// Fills len 32-bit integers at pDst with val.
        /// </summary>
        public static void Set_32s(int val, IntPtr pDst, int len)
        {
            _impl.Set_32s(val, pDst, len);
        }

        /// <summary>
        /// Out-of-place float scaling; the constant sits between the two pointers.
        /// </summary>
        public static void MulC_32f(IntPtr pSrc, float val, IntPtr pDst, int len)
        {
            _impl.MulC_32f(pSrc, val, pDst, len);
        }

        /// <summary>
        /// Clears len bytes at pDst.
        /// </summary>
        public static void Zero_8u(IntPtr pDst, int len)
        {
            _impl.Zero_8u(pDst, len);
        }

        /// <summary>
        /// Double allocator; len counts doubles, so 8 elements cover 64 bytes.
        /// </summary>
        public static DoublePtr Malloc_64f(int len)
        {
            return _impl.Malloc_64f(len);
        }

        /// <summary>
        /// offset and slope are float even though the output is double, unlike VectorSlope_64f, so
        /// a value like 0.1 arrives with float precision.
        /// </summary>
        public static IppStatus VectorRamp_64f(IntPtr pDst, int len, float offset, float slope)
        {
            return _impl.VectorRamp_64f(pDst, len, offset, slope);
        }

        /// <summary>
        /// len counts doubles, not bytes.
        /// </summary>
        public static IppStatus Copy_64f(IntPtr pSrc, IntPtr pDst, int len)
        {
            return _impl.Copy_64f(pSrc, pDst, len);
        }

        /// <summary>
        /// Complex product over len interleaved float pairs.
        /// </summary>
        public static IppStatus Mul_32fc(IntPtr pSrc1, IntPtr pSrc2, IntPtr pDst, int len)
        {
            return _impl.Mul_32fc(pSrc1, pSrc2, pDst, len);
        }

        /// <summary>
        /// In-place complex product overwriting pSrcDst.
        /// </summary>
        public static IppStatus Mul_32fc_I(IntPtr pSrc, IntPtr pSrcDst, int len)
        {
            return _impl.Mul_32fc_I(pSrc, pSrcDst, len);
        }

        /// <summary>
        /// Applies the window to pSrcDst in place, so the original samples are lost.
        /// </summary>
        public static IppStatus WinHann_32f_I(IntPtr pSrcDst, int len)
        {
            return _impl.WinHann_32f_I(pSrcDst, len);
        }

        /// <summary>
        /// Real-by-complex in place, e.g. 2 times (1,3) gives (2,6), which suits applying a real
        /// window to complex samples.
        /// </summary>
        public static IppStatus Mul_32f32fc_I(IntPtr pSrc, IntPtr pSrcDst, int len)
        {
            return _impl.Mul_32f32fc_I(pSrc, pSrcDst, len);
        }

        /// <summary>
        /// In-place window like WinHann_32f_I with a different shape.
        /// </summary>
        public static IppStatus WinHamming_32f_I(IntPtr pSrcDst, int len)
        {
            return _impl.WinHamming_32f_I(pSrcDst, len);
        }

        /// <summary>
        /// In-place conjugate over len complex doubles at pSrcDst.
        /// </summary>
        public static IppStatus Conj_64fc_I(IntPtr pSrcDst, int len)
        {
            return _impl.Conj_64fc_I(pSrcDst, len);
        }

        /// <summary>
        /// Generates samples of a sinusoid.
        /// </summary>
        public static IppStatus Tone_Direct_32fc(IntPtr pDst, int len, float magn, float rFreq, float pPhase, IppHintAlgorithm hint)
        {
            // pPhase is a float passed by value, so no updated phase comes back; to continue a
            // tone in a later call the caller supplies the next starting phase itself.
            return _impl.Tone_Direct_32fc(pDst, len, magn, rFreq, pPhase, hint);
        }

        public static IppStatus DotProd_32f(IntPtr pSrc1, IntPtr pSrc2, int len, out float pDp)
        {
            // Plain dot product, e.g. {1,2,3} with {4,5,6} gives 4 + 10 + 18 = 32.
            return _impl.DotProd_32f(pSrc1, pSrc2, len, out pDp);
        }

        /// <summary>
        /// ω criterion
        /// </summary>
        /// <param name="pSrc1"></param>
        /// <param name="pSrc2"></param>
        /// <param name="len"></param>
        /// <param name="pDp"></param>
        /// <returns></returns>
        public static IppStatus DotProd_32fc(IntPtr pSrc1, IntPtr pSrc2, int len, out Ipp32fc pDp)
        {
            // Complex dot product whose single result is returned through the out Ipp32fc.
            return _impl.DotProd_32fc(pSrc1, pSrc2, len, out pDp);
        }

        /// <summary>
        /// maskSize sets the window of the median, and len counts floats in both buffers.
        /// </summary>
        public static IppStatus FilterMedian_32f(IntPtr pSrc, IntPtr pDst, int len, int maskSize)
        {
            return _impl.FilterMedian_32f(pSrc, pDst, len, maskSize);
        }

        /// <summary>
        /// Generates Ipp64f vector whose elements are defined by
        /// pDst[i] = offset + i * slope, i = 0, 1, ... (len-1).
        /// </summary>
        /// <param name="pDst"></param>
        /// <param name="len"></param>
        /// <param name="offset"></param>
        /// <param name="slope"></param>
        /// <returns></returns>
        public static IppStatus VectorSlope_64f(IntPtr pDst, int len, double offset, double slope)
        {
            // Forwards to the implementation member ippsVectorSlope_64f; with offset 1, slope 0.5
            // and len 4 the summary's formula gives 1, 1.5, 2, 2.5.
            return _impl.ippsVectorSlope_64f(pDst, len, offset, slope);
        }

        public static IppStatus ConvolveGetBufferSize(int src1Len, int src2Len, IppDataType dataType, IppEnum algType, out int bufferSize)
        {
            // Reports the pBuffer size that Convolve_32f needs for these lengths, data type and
            // algType.
            return _impl.ConvolveGetBufferSize(src1Len, src2Len, dataType, algType, out bufferSize);
        }

        public static IppStatus Convolve_32f(IntPtr pSrc1, int src1Len, IntPtr pSrc2, int src2Len, IntPtr pDst, IppEnum algType, IntPtr pBuffer)
        {
            // pDst gets no length, so the caller sizes it; a full convolution of 5 and 3 samples
            // needs 5 + 3 - 1 = 7 slots, and pBuffer comes from ConvolveGetBufferSize.
            return _impl.Convolve_32f(pSrc1, src1Len, pSrc2, src2Len, pDst, algType, pBuffer);
        }
    }
}
