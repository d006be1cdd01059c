/*
 * Supplies low-level support for the numeric code: integer helpers and constants in IppUtil, three
 * pointer structs that keep an IntPtr and a typed pointer to the same address, a fixed-capacity
 * complex vector whose backing array is reached through IRawData, and MyIppFunctions, which pins
 * managed arrays and forwards them to native cdecl entry points. Ipp64fcVector is the storage
 * behind CalcFFT, whose Resize after down-sampling goes through Ipp64fcVector.Resize. That vector
 * can therefore shrink and regrow only within the capacity fixed when it was built. Arrays the
 * MyIppFunctions wrappers pin stay pinned for one native call only, so native code must not keep
 * those addresses after returning.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Alsaren.ScanHq.Utilities;

namespace Alsaren.MathLib
{
    /// <summary>
    /// Holds only constants and pure functions, so it has no state to share or reset.
    /// </summary>
    public static class IppUtil
    {
        /// <summary>
        /// Holds pi to six decimal places, so results computed from it agree with Math.PI only to
        /// about that precision.
        /// </summary>
        public const double g_pi = 3.141592;
        /// <summary>
        /// Paired with FFT_REAL_POINTS: 2^11 is 2048, so changing one without the other breaks the
        /// relation between them.
        /// </summary>
        public const int TWO_EXPONENT = 11;
        public const int FFT_REAL_POINTS = 2048;
        /// <summary>
        /// The four flags are distinct powers of two (1, 2, 4, 8), so they can be combined and
        /// tested bitwise. CalcFFT's transforms pass the literal 0x02 to the FFT setup call, which
        /// is the same value as IPP_FFT_DIV_INV_BY_N.
        /// </summary>
        public const int IPP_FFT_DIV_FWD_BY_N = 1;
        public const int IPP_FFT_DIV_INV_BY_N = 2;
        public const int IPP_FFT_DIV_BY_SQRTN = 4;
        public const int IPP_FFT_NODIV_BY_ANY = 8;

        /// <summary>
        /// Rounds log2(x) to the nearest integer instead of flooring it, so a caller that needs an
        /// exact power of two must compare 1 &lt;&lt; result with x itself, as CalcFFT's forward
        /// and inverse transforms do.
        /// </summary>
        public static int Log2(int x)
        {
            // The factor is 1/log10(2), which turns log10 into log2, and adding 0.5 before the
            // truncating cast rounds the result. Example: x = 2048 gives 11.0 + 0.5, so 11. x =
            // 3000 gives about 11.55 + 0.5, so 12, and because 1 << 12 = 4096 is not 3000, the
            // caller rejects it.
            return (int)(3.32192809488736 * Math.Log10(x) + 0.5);
        }

        /// <summary>
        /// Returns i modulo j folded into 0..j-1 for positive j, unlike C#'s % operator, whose
        /// result takes the sign of i.
        /// </summary>
        public static int Modi(int i, int j)
        {
            // The remainder is taken in float and truncated back to int, and its sign follows i,
            // so Modi(-3, 5) has -3 at this point.
            var k = (int)((float)i % j);
            // Negative remainders are moved up by one period: -3 + 5 = 2, so Modi(-3, 5) returns
            // 2. Modi(7, 5) is already 2 after the remainder and skips this step.
            if (k < 0)
            {
                k = j + k;
            }
            return k;
        }
    }

    /// <summary>
    /// Byte-addressed pointer value that holds one address twice: as an IntPtr, used for equality,
    /// hashing, arithmetic and conversion, and as a byte*, used for indexing.
    /// </summary>
    public struct BytePtr
    {
        /// <summary>
        /// Both fields always describe the same address, because each constructor derives one from
        /// the other and nothing else assigns them. A default-initialised BytePtr has both fields
        /// null.
        /// </summary>
        private IntPtr _raw;
        private unsafe byte* _pStart;

        /// <summary>
        /// Gives unsafe callers the raw byte*; the struct knows no length, so nothing bounds its
        /// use.
        /// </summary>
        public unsafe byte* Ptr => _pStart;

        public unsafe BytePtr(IntPtr ptr)
        {
            _raw = ptr;
            _pStart = (byte*) _raw.ToPointer();
        }
        /// <summary>
        /// Builds the same pair from the pointer side, so a BytePtr made from either form compares
        /// equal to one made from the other.
        /// </summary>
        public unsafe BytePtr(byte* intPtr)
        {
            _pStart = intPtr;
            _raw = new IntPtr(_pStart);
        }   

        /// <summary>
        /// Equality compares addresses only and never looks at the bytes they point to.
        /// </summary>
        public bool Equals(BytePtr other)
        {
            return _raw == other._raw;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is BytePtr && Equals((BytePtr) obj);
        }

        /// <summary>
        /// Uses the same address field as Equals, so equal values always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return _raw.GetHashCode();
        }

        public static bool operator ==(BytePtr left, BytePtr right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(BytePtr left, BytePtr right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// The offset is counted in bytes: p + 3 points three bytes further on. The IntPtr
        /// constructor recomputes the byte* for the new address.
        /// </summary>
        public static BytePtr operator +(BytePtr left, int right)
        {
            return new BytePtr(left._raw + right);
        }

        /// <summary>
        /// The index is relative to the start address and is never checked, so the caller must keep
        /// it inside the memory the pointer covers.
        /// </summary>
        public unsafe byte this[int index]{
            get => _pStart[index];
            set => _pStart[index] = value;
        }

        /// <summary>
        /// Implicit, so a BytePtr can be passed directly wherever an IntPtr parameter is expected.
        /// </summary>
        public static implicit operator IntPtr(BytePtr val)
        {
            return val._raw;
        }

        /// <summary>
        /// Null address. A default-initialised BytePtr also holds null, so it compares equal to
        /// Zero.
        /// </summary>
        public static BytePtr Zero = new BytePtr(IntPtr.Zero);
    }
    /// <summary>
    /// Same address-pair pattern as BytePtr, typed for 32-bit ints, so its arithmetic and indexing
    /// count ints rather than bytes.
    /// </summary>
    public struct VIntPtr
    {
        private IntPtr _raw;
        private unsafe int* _pStart;

        public unsafe VIntPtr(IntPtr ptr)
        {
            _raw = ptr;
            _pStart = (int*) ptr.ToPointer();
        }
        public unsafe VIntPtr(int* intPtr)
        {
            _pStart = intPtr;
            _raw = new IntPtr(_pStart);
        }

        public unsafe int* Ptr => _pStart;

        public bool Equals(VIntPtr other)
        {
            return _raw == other._raw;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is VIntPtr && Equals((VIntPtr) obj);
        }

        public override int GetHashCode()
        {
            return _raw.GetHashCode();
        }

        public static bool operator ==(VIntPtr left, VIntPtr right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(VIntPtr left, VIntPtr right)
        {
            return !left.Equals(right);
        }
        /// <summary>
        /// Adds right ints: the byte offset is right * 4, matching sizeof(int), so p + 3 moves 12
        /// bytes.
        /// </summary>
        public static VIntPtr operator +(VIntPtr left, int right)
        {
            return new VIntPtr(left._raw + right * 4);
        }

        /// <summary>
        /// Pointer arithmetic on int* scales the index, so this[2] reads bytes 8 to 11 past the
        /// start; the index is not checked.
        /// </summary>
        public unsafe int this[int index]{
            get => _pStart[index];
            set => _pStart[index] = value;
        }

        public static implicit operator IntPtr(VIntPtr val)
        {
            return val._raw;
        }
        /// <summary>
        /// Reinterprets the same address as bytes without copying anything, so writes through the
        /// result change the memory this VIntPtr sees.
        /// </summary>
        public static explicit operator BytePtr(VIntPtr val)
        {
            return new BytePtr(val._raw);
        }
        /// <summary>
        /// Reinterprets the address as 16-bit values; offsets on the resulting ShortPtr then move
        /// in 2-byte steps.
        /// </summary>
        public static explicit operator ShortPtr(VIntPtr val)
        {
            return new ShortPtr(val._raw);
        }

        /// <summary>
        /// Null address; equals a default-initialised VIntPtr.
        /// </summary>
        public static VIntPtr Zero = new VIntPtr(IntPtr.Zero);
    }
    /// <summary>
    /// Subclass of Vector&lt;double&gt; that forwards its three constructors and adds no members.
    /// </summary>
    public class Ipp64fVector : Vector<double>
    {
        public Ipp64fVector(IEnumerable<double> collection) : base(collection)
        {
        }

        public Ipp64fVector()
        {
        }

        public Ipp64fVector(int count) : base(count)
        {
        }
    }
    /// <summary>
    /// Complex vector whose logical length (_size) may be smaller than its backing array. The
    /// capacity is set by the constructor, and no member grows it later.
    /// </summary>
    public class Ipp64fcVector : IRawData<Ipp64fc>
    {

        /// <summary>
        /// Logical length, not array length; after a shrinking Resize, Count is less than the
        /// capacity.
        /// </summary>
        public int Count => _size;

        /// <summary>
        /// Explicit interface member, so callers must cast to IRawData&lt;Ipp64fc&gt; to reach the
        /// array, as CalcFFT does. The whole array is returned, including slots past Count. Native
        /// calls therefore take the length separately, as CalcFFT does with Size().
        /// </summary>
        Ipp64fc[] IRawData<Ipp64fc>.Items => _items;

        /// <summary>
        /// Readonly, so the array is never replaced; this is why Resize cannot grow past its
        /// length.
        /// </summary>
        private readonly Ipp64fc[] _items;
        /// <summary>
        /// Kept between 0 and _items.Length: array allocation rejects a negative count, and Resize
        /// throws for sizes above capacity or below zero.
        /// </summary>
        private int _size;

        /// <summary>
        /// Exposes only the logical range; slots past Count exist in the array but this indexer
        /// refuses them.
        /// </summary>
        public Ipp64fc this[int index]
        {
            get
            {
                // The getter tests only the upper bound, so a negative index passes this check and
                // the array access then throws IndexOutOfRangeException.
                if (index >= Count)
                {
                    throw new ArgumentOutOfRangeException($"index {index} exceeds size {Count}");

                }

                return _items[index];
            }

            set
            {
                // Casting to uint turns a negative index into a large value (-1 becomes
                // 4294967295), so this one comparison rejects both negative and too-large indices
                // with ArgumentOutOfRangeException.
                if ((uint)index >= (uint)Count)
                {
                    throw new ArgumentOutOfRangeException($"index {index} exceeds size {Count}");

                }

                _items[index] = value;
            }
        }

        /// <summary>
        /// Copies the capacity and the whole backing array, not just the first Count elements, so
        /// the copy can later be resized back up to the same capacity.
        /// </summary>
        public Ipp64fcVector(Ipp64fcVector src)
        {
            _size = src._size;
            _items = new Ipp64fc[src._items.Length];
            src._items.CopyTo(_items, 0);
        }

        /// <summary>
        /// Capacity and logical length both start at count, and that capacity is the ceiling for
        /// every later Resize.
        /// </summary>
        public Ipp64fcVector(int count)
        {
            _items = new Ipp64fc[count];
            _size = count;
        }

        /// <summary>
        /// Returns a new vector from the copy constructor, which has its own backing array.
        /// </summary>
        public Ipp64fcVector DeepCopy()
        {
            return new Ipp64fcVector(this);
        }

        /// <summary>
        /// Changes only the logical length; the array is never reallocated.
        /// </summary>
        public void Resize(int newSize)
        {
            // Growing past the capacity throws NotSupportedException instead of reallocating.
            // Example: the vector of a CalcFFT(1024) downsampled to 512 can return to 1024 but
            // never reach 2048.
            if (newSize > _items.Length)
                throw new NotSupportedException("Ipp64fcVector size can't larger than internal array size.");

            // Shrinking zeroes the dropped slots so that a later grow within capacity shows zeros,
            // not old values. Example: capacity 8 and size 8, Resize(4) clears indices 4 to 7, and
            // a later Resize(6) shows zeros at 4 and 5. A negative newSize reaches Array.Clear
            // with a negative index and throws ArgumentOutOfRangeException.
            if (newSize < _size)
            {
                Array.Clear(_items, newSize,_size - newSize);
            }

            // Growing within capacity only raises the count. Newly visible slots hold zeros unless
            // something wrote into the raw array past Count in the meantime.
            _size = newSize;
        }
    }

    /// <summary>
    /// 16-bit address pair like BytePtr; unlike the other two structs, it can also move itself
    /// forward in place with GoNext.
    /// </summary>
    public struct ShortPtr
    {
        private IntPtr _raw;
        private unsafe short* _pStart;

        public unsafe ShortPtr(IntPtr intPtr)
        {
            _raw = intPtr;
            _pStart = (short*) _raw.ToPointer();
        }
        public unsafe ShortPtr(short* intPtr)
        {
            _pStart = intPtr;
            _raw = new IntPtr(_pStart);
        }
 
        public unsafe short* Ptr => _pStart;

        public bool Equals(ShortPtr other)
        {
            return _raw == other._raw;
        }

        /// <summary>
        /// Reads or writes the short at the current address, the same element as this[0].
        /// </summary>
        public unsafe short Current {
            get => *_pStart;
            set => *_pStart = value;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is ShortPtr && Equals((ShortPtr) obj);
        }

        public override int GetHashCode()
        {
            return _raw.GetHashCode();
        }

        public static bool operator ==(ShortPtr left, ShortPtr right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ShortPtr left, ShortPtr right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// Scaled by sizeof(short) through pointer arithmetic and not bounds-checked.
        /// </summary>
        public unsafe short this[int index]{
            get => _pStart[index];
            set => _pStart[index] = value;
        }

        /// <summary>
        /// Moves this instance forward by one short (2 bytes) and updates _raw so that equality and
        /// conversions follow. Because ShortPtr is a struct, calling GoNext on a copy, such as a
        /// readonly field or a property result, leaves the original where it was.
        /// </summary>
        public unsafe void GoNext()
        {
            _pStart += 1;
            _raw = new IntPtr(_pStart);
        }

        /// <summary>
        /// Scales by 2 bytes per short: p + 5 moves 10 bytes.
        /// </summary>
        public static ShortPtr operator +(ShortPtr left, int right)
        {
            return new ShortPtr(left._raw + right*2);
        }

        /// <summary>
        /// Mirrors the + operator: p - 5 moves back 10 bytes, with no check against stepping below
        /// the start of a buffer.
        /// </summary>
        public static ShortPtr operator -(ShortPtr left, int right)
        {
            return new ShortPtr(left._raw - right*2);
        }

        public static implicit operator IntPtr(ShortPtr val)
        {
            return val._raw;
        }

        /// <summary>
        /// Null address; equals a default-initialised ShortPtr.
        /// </summary>
        public static ShortPtr Zero = new ShortPtr(IntPtr.Zero);
    }

    /// <summary>
    /// Private extern declarations bind cdecl entry points. Public wrappers pin managed arrays with
    /// fixed and pass the pointers, sizes and steps through unchanged. The IppStatus or int each
    /// native function returns goes back to the caller without being checked here.
    /// </summary>
    public static class MyIppFunctions
    {
        /// <summary>
        /// The runtime loads this library on the first call to any import; if it cannot be found,
        /// that call throws DllNotFoundException.
        /// </summary>
        private const string MyIppLibName = "MyIppFunctions.dll";

        /// <summary>
        /// Every import declares Cdecl, so the exported native functions must use the same calling
        /// convention.
        /// </summary>
        [DllImport(MyIppLibName, EntryPoint = "Addmm32f", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe IppStatus _addmm32f(float* pSrc1, int src1Stride1, int src1Stride2, float* pSrc2,
            int src2Stride1, int src2Stride2, float* pDst, int dstStride1, int dstStride2, int len, int count);

        [DllImport(MyIppLibName, EntryPoint = "Copy_8u_C4R", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe IppStatus _copy_8u_C4R(byte* pSrc, int srcStep, byte* pDst, int dstStep, IppiSize roiSize);


        [DllImport(MyIppLibName, EntryPoint = "Free", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe void _free(void* ptr);

        [DllImport(MyIppLibName, EntryPoint = "Mul_32f_C1IR", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe IppStatus _mul_32f_C1IR(float* pSrc, int srcStep, float* pSrcDst, int srcDstStep,
            IppiSize roiSize);

        [DllImport(MyIppLibName, EntryPoint = "MulC_32f_C1R", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe IppStatus _mulC_32f_C1R(float* pSrc, int srcStep, float value, float* pDst,
            int dstStep, IppiSize roiSize);

        [DllImport(MyIppLibName, EntryPoint = "Sqr_32f_C1R", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe IppStatus _sqr_32f_C1R(float* pSrc, int srcStep, float* pDst, int dstStep,
            IppiSize roiSize);

        [DllImport(MyIppLibName, EntryPoint = "Sub_32f_C1R", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe IppStatus _sub_32f_C1R(float* pSrc1, int src1Step, float* pSrc2, int src2Step,
            float* pDst, int dstStep, IppiSize roiSize);

        /// <summary>
        /// The destination planes are passed as an array of addresses, and the buffers those
        /// addresses point to are not pinned by this code. The caller must keep them fixed or in
        /// native memory until the call returns.
        /// </summary>
        [DllImport(MyIppLibName, EntryPoint = "BGRToHLS_8u_C3P3R", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe IppStatus _BGRToHLS_8u_C3P3R(byte* pSrc, int srcStep, [Out] IntPtr[] pDst,
            int dstStep, IppiSize roiSize);

        [DllImport(MyIppLibName, EntryPoint = "BGRToHLS_8u_AC4P4R", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe IppStatus _BGRToHLS_8u_AC4P4R(byte* pSrc, int srcStep, [Out] IntPtr[] pDst,
            int dstStep, IppiSize roiSize);

        [DllImport(MyIppLibName, EntryPoint = "HLSToBGR_8u_P3C3R", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe IppStatus _HLSToBGR_8u_P3C3R(IntPtr[] pSrc, int srcStep, byte* pDst,
            int dstStep, IppiSize roiSize);

        [DllImport(MyIppLibName, EntryPoint = "HLSToBGR_8u_AP4C4R", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe IppStatus _HLSToBGR_8u_AP4C4R(IntPtr[] pSrc, int srcStep, byte* pDst,
            int dstStep, IppiSize roiSize);

        [DllImport(MyIppLibName, EntryPoint = "RGBToGray_8u_AC4C1R", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe IppStatus _RGBToGray_8u_AC4C1R(byte* pSrc, int srcStep, byte* pDst, int dstStep,
            IppiSize roiSize);

        /// <summary>
        /// Takes a caller-supplied scratch buffer; the wrapper passes on whatever array it is
        /// given.
        /// </summary>
        [DllImport(MyIppLibName, EntryPoint = "Convolve_32f", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe IppStatus _convolve_32f(float* pSrc1, int src1Len, float* pSrc2, int src2Len,
            float* pDst, IppEnum algType, byte* pBuffer);

        [DllImport(MyIppLibName, EntryPoint = "Conv_32f_C1R", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe IppStatus _conv_32f_C1R(float* pSrc1, int src1Step, IppiSize src1Size, float* pSrc2,
            int src2Step, IppiSize src2Size, float* pDst, int dstStep, IppEnum algType, byte* pBuffer);

        /// <summary>
        /// The border value is passed by pointer rather than by value, so the wrapper pins a caller
        /// array for it.
        /// </summary>
        [DllImport(MyIppLibName, EntryPoint = "FilterBoxBorder_8u_C1R", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe IppStatus _filterBoxBorder_8u_C1R(byte* pSrc, int srcStep, byte* pDst, int dstStep,
            IppiSize roiSize, IppiSize maskSize, IppiBorderType border, byte* borderValue, byte* pBuffer);

        [DllImport(MyIppLibName, EntryPoint = "FilterBoxBorder_32f_C1R", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe IppStatus _filterBoxBorder_32f_C1R(float* pSrc, int srcStep, float* pDst,
            int dstStep, IppiSize roiSize, IppiSize maskSize, IppiBorderType border, float* borderValue, byte* pBuffer);

        //Mean filter 16u in place output
        [DllImport(MyIppLibName, EntryPoint = "MeanFilter_16u_i", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe void _meanFilter_16u_i(ushort* pSrcDst, IppiSize imgSize, IppiSize kerSize);

        //mean filter 16u out of place output
        [DllImport(MyIppLibName, EntryPoint = "MeanFilter_16u", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe void _meanFilter_16u(ushort* pSrc, int srcStep, IppiSize imgSize,
            IppiSize kernelSize, ushort* pDst, int dstStep, int borderType);

        //Gaussian filter 3x3 corona
        [DllImport(MyIppLibName, EntryPoint = "filter_gaussian_coronal_3x3", CallingConvention = CallingConvention.Cdecl)
        ]
        private static extern unsafe int _filter_gaussian_coronal_3x3(byte* dst, byte* src, int width, int height,
            int depth);

        //Gaussian filter 5x5 corona
        [DllImport(MyIppLibName, EntryPoint = "filter_gaussian_coronal_5x5", CallingConvention = CallingConvention.Cdecl)
        ]
        private static extern unsafe int _filter_gaussian_coronal_5x5(byte* dst, byte* src, int width, int height,
            int depth);

        //Gaussian filter 7x7 corona
        [DllImport(MyIppLibName, EntryPoint = "filter_gaussian_coronal_7x7", CallingConvention = CallingConvention.Cdecl)
        ]
        private static extern unsafe int _filter_gaussian_coronal_7x7(byte* dst, byte* src, int width, int height,
            int depth);

        //Gaussian filter 3x3 transection
        [DllImport(MyIppLibName, EntryPoint = "filter_gaussian_transection_3x3",
            CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int _filter_gaussian_transection_3x3(byte* src_dst, byte* buf, int width,
            int height, int depth, int row);

        //Gaussian filter 5x5 transection
        [DllImport(MyIppLibName, EntryPoint = "filter_gaussian_transection_5x5",
            CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int _filter_gaussian_transection_5x5(byte* src_dst, byte* buf, int width,
            int height, int depth, int row);

        //Gaussian filter 7x7 transection
        [DllImport(MyIppLibName, EntryPoint = "filter_gaussian_transection_7x7",
            CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int _filter_gaussian_transection_7x7(byte* src_dst, byte* buf, int width,
            int height, int depth, int row);

        /// <summary>
        /// Declared to return plain int rather than IppStatus, and its public wrapper passes that
        /// int through.
        /// </summary>
        [DllImport(MyIppLibName, EntryPoint = "FilterBorder_32f_C1R", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int _filterBorder_32f_C1R(float* pSrc, int srcStep, float* pKernel, int kernelStep,
            IppiSize kernelSize, float* pDst, int dstStep, IppiSize imgSize, int borderType);

        /// <summary>
        /// All three arrays are pinned together for the one call. A null or empty array pins as a
        /// null pointer, which the native side receives unchanged.
        /// </summary>
        public static unsafe IppStatus AddMM32(float[] pSrc1, int src1Stride1, int src1Stride2, float[] pSrc2,
            int src2Stride1, int src2Stride2, float[] pDst, int dstStride1, int dstStride2, int len, int count)
        {
            fixed (float* pSrc1Ptr = pSrc1)
            fixed (float* pSrc2Ptr = pSrc2)
            fixed (float* pDstPtr = pDst)
            {
                return _addmm32f(pSrc1Ptr, src1Stride1, src1Stride2, pSrc2Ptr, src2Stride1, src2Stride2, pDstPtr,
                    dstStride1, dstStride2, len, count);
            }
        }


        /// <summary>
        /// Source and destination are both pinned. roiSize and the steps go to the native function
        /// unchanged, so the caller sizes the arrays to match them.
        /// </summary>
        public static unsafe IppStatus Copy_8u_C4R(byte[] pSrc, int srcStep, byte[] pDst, int dstStep,
            IppiSize roiSize)
        {
            fixed (byte* pSrcPtr = pSrc)
            fixed (byte* pDstPtr = pDst)
            {
                return _copy_8u_C4R(pSrcPtr, srcStep, pDstPtr, dstStep, roiSize);
            }
        }

        /// <summary>
        /// The argument is already an unmanaged pointer, so nothing is pinned; nothing here records
        /// what allocated it.
        /// </summary>
        public static unsafe void Free(void* ptr)
        {
            _free(ptr);
        }

        /// <summary>
        /// In-place form: pSrcDst is both input and output, so its contents are overwritten with
        /// the products.
        /// </summary>
        public static unsafe IppStatus Mul_32f_C1IR(float[] pSrc, int srcStep, float[] pSrcDst, int srcDstStep,
            IppiSize roiSize)
        {
            fixed (float* pSrcPtr = pSrc)
            fixed (float* pSrcDstPtr = pSrcDst)
            {
                return _mul_32f_C1IR(pSrcPtr, srcStep, pSrcDstPtr, srcDstStep, roiSize);
            }
        }

        /// <summary>
        /// The scalar value goes by value; only the source and destination arrays are pinned.
        /// </summary>
        public static unsafe IppStatus MulC_32f_C1R(float[] pSrc, int srcStep, float value, float[] pDst, int dstStep,
            IppiSize roiSize)
        {
            fixed (float* pSrcPtr = pSrc)
            fixed (float* pDstPtr = pDst)
            {
                return _mulC_32f_C1R(pSrcPtr, srcStep, value, pDstPtr, dstStep, roiSize);
            }
        }

        /// <summary>
        /// Pins source and destination for the one call and returns the native status unchanged.
        /// </summary>
        public static unsafe IppStatus Sqr_32f_C1R(float[] pSrc, int srcStep, float[] pDst, int dstStep, IppiSize roiSize)
        {
            fixed (float* pSrcPtr = pSrc)
            fixed (float* pDstPtr = pDst)
            {
                return _sqr_32f_C1R(pSrcPtr, srcStep, pDstPtr, dstStep, roiSize);
            }
        }

        /// <summary>
        /// Pins both sources and the destination together; their order is passed as given.
        /// </summary>
        public static unsafe IppStatus Sub_32f_C1R(float[] pSrc1, int src1Step, float[] pSrc2, int src2Step, float[] pDst,
            int dstStep, IppiSize roiSize)
        {
            fixed (float* pSrc1Ptr = pSrc1)
            fixed (float* pSrc2Ptr = pSrc2)
            fixed (float* pDstPtr = pDst)
            {
                return _sub_32f_C1R(pSrc1Ptr, src1Step, pSrc2Ptr, src2Step, pDstPtr, dstStep, roiSize);
            }
        }

        /// <summary>
        /// Only the interleaved source is pinned; the destination plane addresses come in as an
        /// IntPtr array, as described for the import.
        /// </summary>
        public static unsafe IppStatus BGRToHLS_8u_C3P3R(byte[] pSrc, int srcStep, [Out] IntPtr[] pDst, int dstStep,
            IppiSize roiSize)
        {
            fixed (byte* pSrcPtr = pSrc)
            {
                return _BGRToHLS_8u_C3P3R(pSrcPtr, srcStep, pDst, dstStep, roiSize);
            }
        }

        public static unsafe IppStatus BGRToHLS_8u_AC4P4R(byte[] pSrc, int srcStep, [Out] IntPtr[] pDst, int dstStep,
            IppiSize roiSize)
        {
            fixed (byte* pSrcPtr = pSrc)
            {
                return _BGRToHLS_8u_AC4P4R(pSrcPtr, srcStep, pDst, dstStep, roiSize);
            }
        }

        /// <summary>
        /// Reverse of the conversion above: source planes arrive by address and are not pinned
        /// here, while the interleaved destination is pinned.
        /// </summary>
        public static unsafe IppStatus HLSToBGR_8u_P3C3R(IntPtr[] pSrc, int srcStep, byte[] pDst, int dstStep,
            IppiSize roiSize)
        {
            fixed (byte* pDstPtr = pDst)
            {
                return _HLSToBGR_8u_P3C3R(pSrc, srcStep, pDstPtr, dstStep, roiSize);
            }
        }

        public static unsafe IppStatus HLSToBGR_8u_AP4C4R(IntPtr[] pSrc, int srcStep, byte[] pDst, int dstStep,
            IppiSize roiSize)
        {
            fixed (byte* pDstPtr = pDst)
            {
                return _HLSToBGR_8u_AP4C4R(pSrc, srcStep, pDstPtr, dstStep, roiSize);
            }
        }

        /// <summary>
        /// Pins source and destination for one call and returns the native status unchanged.
        /// </summary>
        public static unsafe IppStatus RGBToGray_8u_AC4C1R(byte[] pSrc, int srcStep, byte[] pDst, int dstStep,
            IppiSize roiSize)
        {
            fixed (byte* pSrcPtr = pSrc)
            fixed (byte* pDstPtr = pDst)
            {
                return _RGBToGray_8u_AC4C1R(pSrcPtr, srcStep, pDstPtr, dstStep, roiSize);
            }
        }

        /// <summary>
        /// Pins both inputs, the output and the scratch buffer together for the single native call.
        /// </summary>
        public static unsafe IppStatus Convolve_32f(float[] pSrc1, int src1Len, float[] pSrc2, int src2Len, float[] pDst,
            IppEnum algType, byte[] pBuffer)
        {
            fixed (float* pSrc1Ptr = pSrc1)
            fixed (float* pSrc2Ptr = pSrc2)
            fixed (float* pDstPtr = pDst)
            fixed (byte* pBufferPtr = pBuffer)
            {
                return _convolve_32f(pSrc1Ptr, src1Len, pSrc2Ptr, src2Len, pDstPtr, algType, pBufferPtr);
            }
        }

        /// <summary>
        /// Two-dimensional form: each source carries its own step and size, forwarded unchanged,
        /// and the same scratch buffer rule applies.
        /// </summary>
        public static unsafe IppStatus Conv_32f_C1R(float[] pSrc1, int src1Step, IppiSize src1Size, float[] pSrc2,
            int src2Step, IppiSize src2Size, float[] pDst, int dstStep, IppEnum algType, byte[] pBuffer)
        {
            fixed (float* pSrc1Ptr = pSrc1)
            fixed (float* pSrc2Ptr = pSrc2)
            fixed (float* pDstPtr = pDst)
            fixed (byte* pBufferPtr = pBuffer)
            {
                return _conv_32f_C1R(pSrc1Ptr, src1Step, src1Size, pSrc2Ptr, src2Step, src2Size, pDstPtr, dstStep,
                    algType, pBufferPtr);
            }
        }

        /// <summary>
        /// pSrc is already a raw pointer and is not pinned here, so the caller must keep it valid;
        /// the destination, border value and scratch arrays are pinned for the call.
        /// </summary>
        public static unsafe IppStatus FilterBoxBorder_8u_C1R(byte* pSrc, int srcStep, byte[] pDst, int dstStep,
            IppiSize roiSize, IppiSize maskSize, IppiBorderType border, byte[] borderValue, byte[] pBuffer)
        {
            fixed (byte* pDstPtr = pDst)
            fixed (byte* borderValuePtr = borderValue)
            fixed (byte* pBufferPtr = pBuffer)
            {
                return _filterBoxBorder_8u_C1R(pSrc, srcStep, pDstPtr, dstStep, roiSize, maskSize, border,
                    borderValuePtr, pBufferPtr);
            }
        }

        /// <summary>
        /// Same arrangement as the byte version: pSrc stays the caller's responsibility, and the
        /// other arrays are pinned here.
        /// </summary>
        public static unsafe IppStatus FilterBoxBorder_32f_C1R(float* pSrc, int srcStep, float[] pDst, int dstStep,
            IppiSize roiSize, IppiSize maskSize, IppiBorderType border, float[] borderValue, byte[] pBuffer)
        {
            fixed (float* pDstPtr = pDst)
            fixed (float* borderValuePtr = borderValue)
            fixed (byte* pBufferPtr = pBuffer)
            {
                return _filterBoxBorder_32f_C1R(pSrc, srcStep, pDstPtr, dstStep, roiSize, maskSize, border,
                    borderValuePtr, pBufferPtr);
            }
        }

        /// <summary>
        /// Filters in place and returns nothing, so a native failure is not reported to the caller.
        /// </summary>
        public static unsafe void MeanFilter_16u_i(ushort[] pSrcDst, IppiSize imgSize, IppiSize kerSize)
        {
            fixed (ushort* pSrcDstPtr = pSrcDst)
            {
                _meanFilter_16u_i(pSrcDstPtr, imgSize, kerSize);
            }
        }

        /// <summary>
        /// Out-of-place form; the border type is a plain int forwarded unchanged, and no status
        /// comes back.
        /// </summary>
        public static unsafe void MeanFilter_16u(ushort[] pSrc, int srcStep, IppiSize imgSize, IppiSize kernelSize,
            ushort[] pDst, int dstStep, int borderType)
        {
            fixed (ushort* pSrcPtr = pSrc)
            fixed (ushort* pDstPtr = pDst)
            {
                _meanFilter_16u(pSrcPtr, srcStep, imgSize, kernelSize, pDstPtr, dstStep, borderType);
            }
        }

        /// <summary>
        /// Takes the destination first and the source second, reversed from most wrappers here; the
        /// native int result is passed through.
        /// </summary>
        public static unsafe int filter_gaussian_coronal_3x3(byte[] dst, byte[] src, int width, int height, int depth)
        {
            fixed (byte* dstPtr = dst)
            fixed (byte* srcPtr = src)
            {
                return _filter_gaussian_coronal_3x3(dstPtr, srcPtr, width, height, depth);
            }
        }

        public static unsafe int filter_gaussian_coronal_5x5(byte[] dst, byte[] src, int width, int height, int depth)
        {
            fixed (byte* dstPtr = dst)
            fixed (byte* srcPtr = src)
            {
                return _filter_gaussian_coronal_5x5(dstPtr, srcPtr, width, height, depth);
            }
        }

        public static unsafe int filter_gaussian_coronal_7x7(byte[] dst, byte[] src, int width, int height, int depth)
        {
            fixed (byte* dstPtr = dst)
            fixed (byte* srcPtr = src)
            {
                return _filter_gaussian_coronal_7x7(dstPtr, srcPtr, width, height, depth);
            }
        }

        /// <summary>
        /// Works in place on src_dst with buf as scratch; row is forwarded unchanged with the
        /// sizes.
        /// </summary>
        public static unsafe int filter_gaussian_transection_3x3(byte[] src_dst, byte[] buf, int width, int height,
            int depth, int row)
        {
            fixed (byte* src_dstPtr = src_dst)
            fixed (byte* bufPtr = buf)
            {
                return _filter_gaussian_transection_3x3(src_dstPtr, bufPtr, width, height, depth, row);
            }
        }

        public static unsafe int filter_gaussian_transection_5x5(byte[] src_dst, byte[] buf, int width, int height,
            int depth, int row)
        {
            fixed (byte* src_dstPtr = src_dst)
            fixed (byte* bufPtr = buf)
            {
                return _filter_gaussian_transection_5x5(src_dstPtr, bufPtr, width, height, depth, row);
            }
        }

        public static unsafe int filter_gaussian_transection_7x7(byte[] src_dst, byte[] buf, int width, int height,
            int depth, int row)
        {
            fixed (byte* src_dstPtr = src_dst)
            fixed (byte* bufPtr = buf)
            {
                return _filter_gaussian_transection_7x7(src_dstPtr, bufPtr, width, height, depth, row);
            }
        }

        /// <summary>
        /// Pins source, kernel and destination together and returns the native int unchanged.
        /// </summary>
        public static unsafe int FilterBorder_32f_C1R(float[] pSrc, int srcStep, float[] pKernel,
            int kernelStep, IppiSize kernelSize, float[] pDst, int dstStep, IppiSize imgSize, int borderType)
        {
            fixed (float* pSrcPtr = pSrc)
            fixed (float* pKernelPtr = pKernel)
            fixed (float* pDstPtr = pDst)
            {
                return _filterBorder_32f_C1R(pSrcPtr, srcStep, pKernelPtr, kernelStep, kernelSize, pDstPtr, dstStep,
                    imgSize, borderType);
            }
        }
    }



}
