/*
 * Wraps native signal-processing state and complex values in managed types, and runs real-vector
 * FFT work through vip calls. Unmanaged carries a native handle, which FFTState, FIRState and
 * IIRState extend with their own parameters. Ipp32fc and Ipp64fc lay out complex numbers for
 * native calls. FFTR passes the raw item array of its vector straight to vip routines, writing
 * results into existing buffers. FFTPool hands out FFTR and CalcFFT instances, recycling only
 * size-2048 ones through concurrent bags that a disposable token refills.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Alsaren.DataManager.Memory;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Utilities;
using Alsaren.ScanHq.Common;
using Alsaren.ScanHq.Utilities;

namespace Alsaren.MathLib
{

    /// <summary>
    /// Base for the state classes. Handle is fixed at construction and read-only from outside.
    /// </summary>
    public class Unmanaged
    {
        public IntPtr Handle { get; private set; }

        public Unmanaged(IntPtr handle)
        {
            Handle = handle;
        }
    }

    /// <summary>
    /// Holds FFT setup values and native pointers. The two shorter constructors leave Spec,
    /// SpecBuffer and WorkBuffer at IntPtr.Zero, and the four-argument constructor also passes a
    /// zero Handle.
    /// </summary>
    public class FFTState : Unmanaged
    {
        public int Order { get; private set; }

        public int Flag { get; private set; }

        public IppHintAlgorithm Hint { get; private set; }

        public IntPtr Spec { get; private set; }

        public IntPtr SpecBuffer { get; private set; }

        public IntPtr WorkBuffer { get; private set; }

        public FFTState(int order, int flag, IppHintAlgorithm hint) : this(order, flag, hint, System.IntPtr.Zero)
        {
        }
        public FFTState(int order, int flag, IppHintAlgorithm hint, IntPtr handle) : base(handle)
        {
            Order = order;
            Flag = flag;
            Hint = hint;
        }

        public FFTState(int order, int flag, IppHintAlgorithm hint, IntPtr spec, IntPtr specBuffer, IntPtr workBuffer, IntPtr handle) : base(handle)
        {
            Order = order;
            Flag = flag;
            Hint = hint;

            Spec = spec;
            SpecBuffer = specBuffer;
            WorkBuffer = workBuffer;
        }
    }

    public class FIRState : Unmanaged
    {
        public Ipp64fc[] Taps { get; private set; }
        public int TapsLen { get; private set; }

        public Ipp64fc[] DlyLine { get; private set; }
        public IntPtr WorkBuffer { get; private set; }

        public FIRState(Ipp64fc[] pTaps, int tapsLen, Ipp64fc[] pDlyLine, IntPtr pWorkBuffer) : this(pTaps, tapsLen, pDlyLine, pWorkBuffer, System.IntPtr.Zero)
        {
        }

        public FIRState(Ipp64fc[] pTaps, int tapsLen, Ipp64fc[] pDlyLine, IntPtr workBuffer, IntPtr handle) : base(handle)
        {
            Taps = pTaps;
            TapsLen = tapsLen;
            DlyLine = pDlyLine;
            WorkBuffer = workBuffer;
        }
    }

    /// <summary>
    /// Real-valued IIR filter state. A zero handle also makes the constructor allocate the scratch
    /// arrays m_pX and m_pY.
    /// </summary>
    public class IIRState : Unmanaged
    {
        public double[] Taps { get; private set; }
        public int Order { get; private set; }

        public double[] DlyLine { get; private set; }
        public double[] m_pX { get; private set; }
        public double[] m_pY { get; private set; }
        public IntPtr WorkBuffer { get; private set; }

        public IIRState(double[] pTaps, int order, double[] pDlyLine, IntPtr pWorkBuffer) : this(pTaps, order, pDlyLine, pWorkBuffer, System.IntPtr.Zero)
        {
        }

        public IIRState(double[] pTaps, int order, double[] pDlyLine, IntPtr pWorkBuffer, IntPtr handle) : base(handle)
        {
            Taps = pTaps;
            Order = order;
            DlyLine = pDlyLine;
            WorkBuffer = pWorkBuffer;
            // Scratch arrays are allocated only without a native handle, and pTaps must not be
            // null here. For example, 5 taps and 3 delay entries give lengths 5 and 3, and a null
            // delay line gives an empty m_pY. With a handle, both stay null.
            if (handle == IntPtr.Zero)
            {
                m_pX = new double[pTaps.Length];
                var ntap = pDlyLine == null ? 0 : pDlyLine.Length;
                m_pY = new double[ntap];
            }
        }
    }

    #region MathLib types
    /// <summary>
    /// Sequential layout keeps re before im, so an array of this struct is an interleaved float
    /// re/im sequence for native code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Ipp32fc
    {
        public float re;
        public float im;
        public Ipp32fc(float re, float im)
        {
            this.re = re; this.im = im;
        }

        public override string ToString() => $"{re},{im}";

        public static Ipp32fc operator *(Ipp32fc a, Ipp32fc b)
        {
            return Ipp32fc.Multiply(a, b);
        }

        public static Ipp32fc operator +(Ipp32fc a, Ipp32fc b)
        {
            return Ipp32fc.Add(a, b);
        }

        /// <summary>
        /// Computes (a+bi)(c+di) = (ac-bd)+(ad+bc)i. The real part waits in tre because im must be
        /// formed from the old left.re. For example, (1+2i)(3+4i) gives -5+10i. left is a by-value
        /// copy, so the caller's operand is unchanged.
        /// </summary>
        public static Ipp32fc Multiply(Ipp32fc left, Ipp32fc right)
        {
            float tre = left.re * right.re - left.im * right.im;
            left.im = left.re * right.im + left.im * right.re;
            left.re = tre;
            return left;
        }

        public static Ipp32fc Add(Ipp32fc left, Ipp32fc right)
        {
            return new Ipp32fc(left.re + right.re, left.im + right.im);
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Ipp64fc
    {
        public Double re;
        public Double im;
        public Ipp64fc(Double re, Double im)
        {
            this.re = re; this.im = im;
        }
        public override string ToString() => $"re={re} im={im}";

        public static Ipp64fc operator *(Ipp64fc a, Ipp64fc b)
        {
            return Ipp64fc.Multiply(a, b);
        }

        public static Ipp64fc operator +(Ipp64fc a, Ipp64fc b)
        {
            return Ipp64fc.Add(a, b);
        }

        /// <summary>
        /// Same product in double precision, with tre holding the new real part until im is formed.
        /// </summary>
        public static Ipp64fc Multiply(Ipp64fc left, Ipp64fc right)
        {
            double tre = left.re * right.re - left.im * right.im;
            left.im = left.re * right.im + left.im * right.re;
            left.re = tre;
            return left;
        }

        public static Ipp64fc Add(Ipp64fc left, Ipp64fc right)
        {
            return new Ipp64fc(left.re + right.re, left.im + right.im);
        }
    }
    #endregion

    public  class FFTPool
    {
        private readonly ConcurrentBag<FFTR> _pool = new ConcurrentBag<FFTR>();
        private readonly ConcurrentBag<CalcFFT> _calcPool = new ConcurrentBag<CalcFFT>();

        public static readonly FFTPool Instance = new FFTPool();

        private FFTPool()
        { }

        /// <summary>
        /// Only a request for size 2048 tries the bag and records this pool in the token. Any other
        /// size gets a fresh CalcFFT whose token releases nothing on Dispose.
        /// </summary>
        public IDisposable Get(int size, out CalcFFT item)
        {
            item = null;
            FFTPool pool = null;
            if (size == 2048)
            {
                _calcPool.TryTake(out item);
                pool = this;
            }
            if (item == null)
            {
                item = new CalcFFT(size);
            }
            else
            {
                item.Resize(size);
            }

            return new Token(item, pool);
        }
        /// <summary>
        /// Same rule for FFTR. Resize does nothing when the count already matches, so a reused
        /// vector still holds the previous user's values unless the caller calls Zero.
        /// </summary>
        public IDisposable Get(int size, out FFTR item)
        {
            item = null;
            FFTPool pool = null;
            if (size == 2048)
            {
                _pool.TryTake(out item);
                pool = this;
            }

            if (item == null)
            {
                item = new FFTR(size);
            }
            else
            {
                item.Resize(size);
            }

            return new Token(item, pool);
        }

        private void Collection(object toRelease)
        {

            if (toRelease is FFTR item)
            {
                _pool.Add(item);
                return;
            }

            if (toRelease is CalcFFT calcRet)
            {
                _calcPool.Add(calcRet);
            }
        }

        /// <summary>
        /// Disposing returns the item to its pool when an owner was recorded. The caller must stop
        /// using the item after Dispose, because a later Get can hand the same instance out.
        /// </summary>
        private sealed class Token : IDisposable
        {
            private readonly FFTPool _owner;
            private readonly object _item;
            public Token(object item, FFTPool owner)
            {
                _owner = owner;
                _item = item;
            }
            public void Dispose()
            {
                _owner?.Collection(_item);
            }
        }
    }

    public class FFTR : IDeepCopy<FFTR>, IFFTR
    {
        #region private field
        public Ipp64fVector _data;               // Input real vector to FFT transform
        IReadableList<double> IFFTR._data => _data;
        #endregion

        #region constructor
        public FFTR(int n)
        {
            _data = new Ipp64fVector(n);
        }

        public FFTR(FFTR spect)
        {
            _data = new Ipp64fVector((IEnumerable<double>)spect._data);
        }

        public FFTR()
        {
            _data = new Ipp64fVector();
        }
        #endregion

        #region operator
        /// <summary>
        /// Adds rhs into lhs in place and returns lhs itself, not a new object. When the lengths
        /// differ, nothing is added and lhs comes back unchanged.
        /// </summary>
        public static FFTR operator +(FFTR lhs, FFTR rhs)
        {
            if (lhs._data.Count == rhs._data.Count)
            {
                vip.Add_64f(((IRawData<double>)lhs._data).Items, ((IRawData<double>)rhs._data).Items, ((IRawData<double>)lhs._data).Items, lhs._data.Count);
            }
            return lhs;
        }
        #endregion

        public FFTR DeepCopy()
        {
            return new FFTR(this);
        }

        /// <summary>
        /// Runs a real forward FFT of _data into result in packed form. Size must be an exact power
        /// of two (2048 gives order 11) and result must be the same length; otherwise false is
        /// returned with no native call. A spec is allocated and freed on every call.
        /// </summary>
        public bool FFTransforward(FFTR result)
        {
            var order = IppUtil.Log2(Size());
            var status1 = (Size() == (1 << order));
            var status2 = IppStatus.ippStsNoErr;
            var status0 = IppStatus.ippStsNoErr;

            status1 = status1 && result.Size() == Size();
            if (status1)
            {
                status2 = vip.FFTInitAlloc_R_64f(out FFTState spec, order, 2, IppHintAlgorithm.ippAlgHintNone);
                status0 = vip.FFTFwd_RToPack_64f(((IRawData<double>)_data).Items, ((IRawData<double>)result._data).Items, spec);
                vip.FFTFree_R_64f(spec);
            }
            return status1 && ((status2 == IppStatus.ippStsNoErr) && (status0 == IppStatus.ippStsNoErr));
        }
        #region
        /// <summary>
        /// Fits a Gaussian around the magnitude peak and hands the fit to VMath.MathF3. It returns
        /// false when the window had to be trimmed or widened, but still fills the outputs. It
        /// throws when the peak cannot be located or is not positive.
        /// </summary>
        public bool ApproxGauss(double Ts, out double fc, out double Bw, out double Amp, double dBdownFrf = 10)
        {
            //!	\param Ts time step (sec).
            //!	\param fc center frequency (Hz).
            //!	\param Bw bandwidth (Hz).
            //!	\param amp highest peak magnitude.
            fc = Bw = Amp = 0;

            double peakMag = 0;
            int peakdx = 0;
            bool result = vip.MaxIndx_64f(((IRawData<double>)_data).Items, Size(), out peakMag, out peakdx) == IppStatus.ippStsNoErr;  // find peak magnitude loacation

            if (peakMag <= 0)
                result = false;

            // Threshold factor is 10^(-dB/20). With the default 10 dB it is about 0.316, so a peak
            // of 2.0 gives a cgMag near 0.632.
            double cgMag = peakMag * Math.Pow(10, -dBdownFrf / 20.0); // find -xdB of peak mag

            int ndx = peakdx;
            int pdx = peakdx;

            if (result)
            {
                // IppUtil.Modi wraps the search around the ends, so ndx may go negative and pdx
                // past Size. Each loop stops on the first sample at or below cgMag, and that
                // sample stays in the window.
                while (_data[IppUtil.Modi(ndx, Size())] > cgMag) // search lower index -10db
                    ndx -= 1;

                while (_data[IppUtil.Modi(pdx, Size())] > cgMag) // search higher index - 10db
                    pdx++;

                int n = pdx - ndx + 1;

                // Windows wider than 200 are trimmed from both ends. For n = 210, r = 10, so pdx
                // drops by 5 and ndx rises by 6, leaving 199.
                if (n > 200)
                {
                    result = false;
                    int r = Alsaren.ScanHq.Common.VMath.Max(0, n - 200);
                    pdx = pdx - (r / 2);
                    ndx = ndx + (r / 2) + 1;

                }
                else if (n < 5)
                {
                    result = false;
                    // Grows the window by one sample on each side per step, so n = 3 becomes 5 and
                    // n = 4 becomes 6.
                    while (pdx - ndx + 1 < 5)
                    {
                        ndx--; pdx++;
                    }
                }

                n = pdx - ndx + 1;   //重新確認

                // Floor for the logarithm: the threshold lowered by dBdownFrf again (20 dB below
                // the peak by default), never under 1e-12, so Log10 never sees zero.
                double minX = Alsaren.ScanHq.Common.VMath.Max(1e-12, (cgMag * Math.Pow(10, -dBdownFrf / 20.0)));
                var MagDB = ArrayCache.Double.Rent(n);
                var freq = ArrayCache.Double.Rent(n);

                for (int i = 0; i < n; i++)
                {
                    var idx = IppUtil.Modi((i + ndx), Size());
                    // Maps the bin to a signed index. With Size 2048, idx 2040 becomes -8 while
                    // idx 8 stays 8; dividing by Size*Ts then scales it to frequency.
                    var f = (idx > (Size() / 2)) ? (-(Size() - idx)) : idx;

                    MagDB[i] = 20 * Math.Log10(Alsaren.ScanHq.Common.VMath.Max(_data[idx], minX) / peakMag);
                    freq[i] = f / (Size() * Ts);
                }

                if (!result)// cut tail number <7
                {
                    // Only the widened 5- or 6-point windows reach this step. Their end points
                    // become twice their neighbours' dB values, pushing the tails further down
                    // before the fit.
                    if (n < 7)
                    {
                        MagDB[0] = MagDB[1] * 2;
                        MagDB[n - 1] = MagDB[n - 2] * 2;
                    }
                }

                Alsaren.ScanHq.Common.VMath.MathF3(freq, MagDB, out fc, out Bw, out Amp);
                double sum = 0;

                for (int i = 0; i < n; i++)
                {
                    double e = (MagDB[i] - Amp + 12.041199826559251 * Math.Pow(((freq[i] - fc) / Bw), 2));
                    e = Math.Pow(e, 2) / (n - 1);
                    sum += e;
                }
                sum = Math.Sqrt(sum);

                // The fitted Amp is on MagDB's scale relative to the peak and is turned back into
                // a linear magnitude; a fitted 0 dB yields peakMag.
                Amp = (peakMag * Math.Pow(10, Amp / 20.0));

                ArrayCache.Double.Return(MagDB);
                ArrayCache.Double.Return(freq);
            }
            else
            {
                throw new Exception("tt MCXY invalid");
            }
            return result;
        }

        /// <summary>
        /// Expands the packed spectrum into Size complex values in a rented buffer of 2*Size
        /// doubles, then writes one magnitude per value into result. Unequal lengths return false
        /// before anything runs.
        /// </summary>
        public unsafe bool Mag(FFTR result)
        {
            var status = Size() == result.Size();
            if (status)
            {
                var data = ArrayCache.Double.Rent(Size() * 2);
                // fixed pins the rented array so its address stays valid while both native calls
                // use it.
                fixed (double* destPointer = data)
                {
                    var status1 = vip.ConjPack_64fc(((IRawData<double>)_data).Items, new IntPtr(destPointer), this.Size());
                    status = status && status1 == IppStatus.ippStsNoErr;
                    var status2 = vip.Magnitude_64fc(new IntPtr(destPointer), ((IRawData<double>)result._data).Items, Size());
                    status = status && status2 == IppStatus.ippStsNoErr;
                }
                ArrayCache.Double.Return(data);
            }
            return status;
        }
        #endregion

        public void Resize(int N)
        {
            if (_data.Count != N)
            {
                _data.Resize(N);
            }
        }
        public int Size() => _data.Count;

        /// <summary>
        /// Clears Size()*8 bytes, eight per double, through a pinned pointer, and always returns
        /// true.
        /// </summary>
        public unsafe bool Zero()
        {
            fixed (double* pv = ((IRawData<double>)_data).Items)
            {
                NativeMemory.MemZero(new IntPtr(pv), Size() * 8);
            }
            return true;
        }

        /// <summary>
        /// Multiplies two packed spectra element by element into lhs and returns lhs. Any IFFTR
        /// other than FFTR leaves lhs unchanged. The length comes from lhs, so rhs must hold at
        /// least as many values.
        /// </summary>
        public static FFTR operator *(FFTR lhs, IFFTR rhs)
        {
            if (rhs is FFTR r)
            {
                vip.MulPack_64f(((IRawData<double>)lhs._data).Items, ((IRawData<double>)r._data).Items, ((IRawData<double>)lhs._data).Items, lhs._data.Count);
            }

            return lhs;
        }
    };
}
