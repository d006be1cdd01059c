/*
 * Owns an unmanaged pixel buffer sized from width, height and pixel format. The constructor
 * derives bits per pixel and a row stride aligned to 4 bytes, then allocates stride × height bytes
 * as a NativeArray. Clone copies the bytes into a new bitmap, and Resize passes the pixel work to
 * an IBitmapTransform service. Dispose or the finalizer frees the buffer once. A static counter of
 * live allocations is logged at every multiple of 50.
 */
using System;
using Alsaren.DataManager.Memory;
using Alsaren.DataManager.Utilities;
using Alsaren.Gc;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;

namespace Alsaren.Render
{
    public class NativeBitmap : IDisposable
    {
        public enum PixelFormat
        {
            Format24bppRgb = 137224,
            Format32bppRgb = 139273,
            Format32bppPArgb = 925707,
            Format32bppArgb = 2498570
        }

        private static byte[] Empty = new byte[0];

        private readonly int _bitsPerPel;
        private readonly NativeArray _data;
        private bool _disposed;
        private PixelFormat _format;
        private readonly int _height;
        private readonly int _stride;
        private readonly int _width;

        /// <summary>
        /// With allocateData false, _data stays null: reading Data throws unless a subclass
        /// overrides it, and Dispose has nothing to free.
        /// </summary>
        public NativeBitmap(int width, int height, PixelFormat format, bool allocateData = true)
        {
            _width = width;
            _height = height;
            _format = format;
            _bitsPerPel = BitsPerPixelFromFormat(format);
            _stride = StrideFromPixelFormat(format, width);
            Length = _stride * height;

            if (allocateData)
            {
                _data = new NativeArray(Length);
                ++_allocCounter;
                if (_allocCounter%50 == 0)
                    Logger.ForceWriteLine("NativeBitmap.AllocNativeArray({0})", _allocCounter);
            }
        }

        public int BitsPerPel => _bitsPerPel;

        public virtual System.IntPtr Data => _data.Start;

        public PixelFormat Format => _format;

        public int Height => _height;

        public long Length { get; }

        public int Stride => _stride;

        public int Width => _width;

        public string FilePath { get; set; }
        
        /// <summary>
        /// Makes a new buffer of the same size and format and copies Length bytes into it; FilePath
        /// is not carried over.
        /// </summary>
        public NativeBitmap Clone()
        {
            var native = new NativeBitmap(Width, Height, Format);
            NativeMemory.Copy(native.Data, Data, Length);
            return native;
        }

        ~NativeBitmap()
        {
            Dispose(false);
        }

        public static int BitsPerPixelFromFormat(PixelFormat format)
        {
            int bitsPerPel;
            switch (format)
            {
                case PixelFormat.Format24bppRgb:
                    bitsPerPel = 24;
                    break;
                case PixelFormat.Format32bppRgb:
                case PixelFormat.Format32bppPArgb:
                case PixelFormat.Format32bppArgb:
                    bitsPerPel = 32;
                    break;
                default:
                    throw new System.NotSupportedException(string.Format("Not supported pixel format:{0}.", format));
            }
            return bitsPerPel;
        }

        /// <summary>
        /// Takes bytes per pixel (rounded up), multiplies by width, and rounds the result up to a
        /// multiple of 4. Example: 24 bpp at width 10 gives 31/8=3, then 3*10+3=33, 33&gt;&gt;2=8,
        /// 8&lt;&lt;2=32 bytes. 32 bpp at width 10 gives 40 bytes.
        /// </summary>
        public static int StrideFromPixelFormat(PixelFormat format, int width)
        {
            return ((BitsPerPixelFromFormat(format) + 7)/8*width + 3 >> 2) << 2;
        }

        public void Dispose()
        {
            Dispose(true);
            GcAdapter.Instance.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the format changes; BitsPerPel, Stride and Length keep the values computed in the
        /// constructor.
        /// </summary>
        protected void ChangePixelFormat(PixelFormat format)
        {
            _format = format;
        }

        /// <summary>
        /// Frees the native array whether it is called from Dispose or from the finalizer, and
        /// _disposed turns any later call into a no-op. The counter is logged before it is
        /// decremented, so the same value appears as at allocation.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;

                if (_data != null)
                {
                    _data.Dispose();
                    if (_allocCounter%50 == 0)
                        Logger.ForceWriteLine("NativeBitmap.DisposeNativeArray({0})", _allocCounter);
                    _allocCounter--;
                }
            }
        }

        /// <summary>
        /// Passes src's buffer, size and format, with this bitmap as the target, to the
        /// IBitmapTransform service; if no service is returned, nothing happens.
        /// </summary>
        public void Resize(NativeBitmap src)
        {
            var transform = ServiceManager.Instance.GetService<IBitmapTransform>();
            transform?.Resize(src.Data, src.Width, src.Height, src.Format, this);
        }

        private static volatile int _allocCounter;
    }
}
