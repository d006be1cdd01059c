using Alsaren.ScanHq.Utilities;

namespace Alsaren.MathLib
{
    /// <summary>
    /// Complex 64-bit spectrum buffer with FFT, resampling and weighting helpers built on the vip
    /// bindings. Capacity is fixed at construction; Resize can only shrink or regrow up to that
    /// size.
    /// </summary>
    public class CalcFFT
    {
        public CalcFFT(int n)
        {
            // The backing array is allocated once here, so the constructor's n is the upper bound
            // on every later Size().
            _data = new Ipp64fcVector(n);
        }

        /// <summary>
        /// Fills this vector from a real spectrum only when the counts match; on a mismatch nothing
        /// is written and no error is raised.
        /// </summary>
        public unsafe void Generate(IFFTR spect, bool PackFormat = true)
        {
            if (spect._data.Count == Size())
            {
                if (PackFormat)
                {
                    // The complex array is pinned because ConjPack_64fc takes a raw pointer for
                    // its destination.
                    fixed (void* j = ((IRawData<Ipp64fc>)_data).Items)
                    {

                        vip.ConjPack_64fc(((IRawData<double>)(object)spect._data).Items, (System.IntPtr)j, Size());
                    }
                }
                else
                    vip.RealToCplx_64f(((IRawData<double>)(object)spect._data).Items, null, ((IRawData<Ipp64fc>)_data).Items, Size());
            }
        }

        /// <summary>
        /// Keeps every factor-th sample in place, then shrinks the vector to the length the native
        /// call reports. A factor of zero divides by zero here.
        /// </summary>
        public bool DownSample(int factor)
        {
            int sampoffset = 0;
            // Rounds up the half sample, e.g. Size 2048 with factor 3 gives (2049)/3 = 683 output
            // points.
            int dstlen = (Size() + 1) / factor;
            int srclen = Size();
            // Source and destination are the same array, so the downsample runs in place and
            // dstlen is updated by reference.
            var st = vip.SampleDown_64fc(((IRawData<Ipp64fc>)_data).Items, srclen, ((IRawData<Ipp64fc>)_data).Items, ref dstlen, factor, ref sampoffset);
            // Resize runs even when the status is an error, so the length always follows dstlen.
            Resize(dstlen);
            return st == IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// 2^order points FFT using fft::set(2^order) and fft:= x
        /// </summary>
        public bool FFTransforward(CalcFFT result)
        {
            // Log2 rounds to the nearest integer, so a size that is not a power of two still
            // yields an order; the next line checks the round trip, e.g. 2048 gives 11 and 1 << 11
            // == 2048.
            int order = IppUtil.Log2(Size());
            bool ret = Size() == 1 << order;
            IppStatus stpres = IppStatus.ippStsNoErr;
            IppStatus stfft = IppStatus.ippStsNoErr;
            // The two conditions are combined with AND, so the transform runs only when both
            // hold.
            ret = ret & (result.Size() == Size());
            if (ret)
            {
                FFTState stateo;
                // 0x02 matches IPP_FFT_DIV_INV_BY_N in IppUtil, so the forward transform is
                // unscaled and the inverse divides by N.
                stpres = vip.FFTInitAlloc_C_64fc(out stateo, order, 0x02, IppHintAlgorithm.ippAlgHintNone);
                stfft = vip.FFTFwd_CToC_64fc(((IRawData<Ipp64fc>)_data).Items, ((IRawData<Ipp64fc>)result._data).Items, stateo);
                // The state is freed right after the single transform, so every call pays the full
                // init cost.
                vip.FFTFree_C_64fc(stateo);
            }
            // Returns true only when the transform ran and both native statuses report success.
            return ret && ((stpres == 0) && (stfft == IppStatus.ippStsNoErr));
        }

        /// <summary>
        /// 2^order points FFT using fft::set(2^order) and fft:= x
        /// </summary>
        public bool FFTransinverse(CalcFFT result)
        {
            // Same order check as the forward transform; with the 0x02 flag this direction carries
            // the 1/N scaling.
            int order = IppUtil.Log2(Size());
            bool ret = Size() == 1 << order;
            IppStatus stpres = IppStatus.ippStsNoErr;
            IppStatus stfft = IppStatus.ippStsNoErr;
            ret = ret & (result.Size() == Size());
            if (ret)
            {
                FFTState stateo;
                // The state is rebuilt per call with the same flag, keeping forward and inverse
                // scaling consistent.
                stpres = vip.FFTInitAlloc_C_64fc(out stateo, order, 0x02, IppHintAlgorithm.ippAlgHintNone);
                stfft = vip.FFTInv_CToC_64fc(((IRawData<Ipp64fc>)_data).Items, ((IRawData<Ipp64fc>)result._data).Items, stateo);
                vip.FFTFree_C_64fc(stateo);
            }
            // Returns true only when the transform ran and both native statuses report success.
            return ret && ((stpres == 0) && (stfft == IppStatus.ippStsNoErr));
        }

        /// <summary>
        /// Writes |z| of each complex point into a real vector of equal length; nothing is written
        /// when the lengths differ.
        /// </summary>
        public unsafe bool Magnitude(FFTR result)
        {
            bool ret = Size() == result.Size();
            if (ret)
            {
                fixed (void* j = ((IRawData<Ipp64fc>)_data).Items)
                {
                    var st = vip.Magnitude_64fc((System.IntPtr)j, ((IRawData<double>)result._data).Items, Size());
                    // A failed native call makes the method return false.
                    ret &= (st == 0);
                }
            }
            return ret;
        }

        /// <summary>
        /// Euclidean norm over the complex values, counting only the first Count entries of the
        /// array.
        /// </summary>
        public double NormL2()
        {
            double retul = 0.0;
            vip.Norm_L2_64fc64f(((IRawData<Ipp64fc>)_data).Items, _data.Count, out retul);
            return retul;
        }

        /// <summary>
        /// Rf[k] = 10^(-2*alpha*k/(20*N*Ts)) * (k/(N*Ts)/fc)^ps * Rf0[k], k=1,...,N/2-1, mirrored for the upper half; the result is written to result.
        /// </summary>
        public unsafe bool Propagate(double ps, double alpha, double Ts, CalcFFT result, double fcent = 2.0E6)
        {
            int N = Size();
            bool ret = N == result.Size();
            // The weighting is built only when the sizes match; otherwise result is left untouched
            // and false is returned.
            if (ret)
                fixed (void* j = ((IRawData<Ipp64fc>)result._data).Items)
                {
                    // The complex buffer is treated as 2*N interleaved doubles, so the real and
                    // imaginary parts of bin k are re[2k] and re[2k+1].
                    var re = (double*)j;
                    {
                        double lpres;
                        // Index 2N-2 is the real part of the last bin. It gets the k=1 frequency
                        // term here; the loop below overwrites it with the attenuated k=1 weight.
                        re[N * 2 - 2] = lpres = System.Math.Pow(1.0 / (N * Ts) / fcent, ps);
                        re[1] = *((re + (N * 2 - 1))) = lpres = lpres;
                        // Bin 0 also takes the k=1 power term, because k=0 would give 0 (for
                        // positive ps) or infinity (for negative ps).
                        re[0] = lpres = lpres;
                    }

                    // For N=2048 this covers k=1..1023. Bin N/2 is never assigned here and keeps
                    // whatever result held.
                    for (int index = 1; index < N / 2; index++)
                    {
                        double lpres;
                        // The mirror writes run backwards from the end of the buffer, so bin k's
                        // pair lands in bin N-k.
                        re[2 * index] = *(re + (N * 2 - 2 * index)) = lpres = System.Math.Pow(10.0, -2.0 * alpha * index / (20.0 * N * Ts)) * System.Math.Pow(index / (N * Ts) / fcent, ps);
                        re[2 * index + 1] = *(re + (N * 2 - 2 * index + 1)) = lpres = lpres;
                    }

                    fixed (void* s = ((IRawData<Ipp64fc>)_data).Items)
                        vip.Mul_64f((System.IntPtr)s, (System.IntPtr)j, (System.IntPtr)j, N * 2);
                }

            return ret;
        }

        /// <summary>
        /// The new size must not exceed the construction capacity, or the vector throws; shrinking
        /// clears the dropped tail.
        /// </summary>
        public void Resize(int N)
        {
            if (_data.Count != N)
                _data.Resize(N);
        }


        public int Size()
        {
            return _data.Count;
        }

        /// <summary>
        /// Clears only the live Count entries; capacity beyond Count is left as is.
        /// </summary>
        public unsafe bool Zero()
        {
            fixed (void* j = ((IRawData<Ipp64fc>)_data).Items)
                Alsaren.DataManager.Memory.NativeMemory.MemZero((System.IntPtr)j, Size() * sizeof(Ipp64fc));
            return true;
        }

        /// <summary>
        /// Multiplies in place into the left operand and returns that same instance, so the left
        /// vector is mutated. When the sizes differ, l comes back unchanged.
        /// </summary>
        public static CalcFFT operator *(CalcFFT l, CalcFFT x)
        {
            if (l._data.Count == x._data.Count)
            {
                vip.Mul_64fc(((IRawData<Ipp64fc>)x._data).Items, ((IRawData<Ipp64fc>)l._data).Items, ((IRawData<Ipp64fc>)l._data).Items, x._data.Count);
            }

            return l;
        }

        public Ipp64fcVector _data { get; }
    }
}
