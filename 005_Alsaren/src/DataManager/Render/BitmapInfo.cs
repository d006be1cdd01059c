/*
 * Holds a bitmap as two native buffers of equal size: a back buffer that drawing code writes into
 * and a render buffer that the display reads. Drawing code reports changed areas through
 * SetBackBufferDirtyRect, and the nested BitmapBuffer merges them. UpdateToRender copies the back
 * buffer into the render buffer under the render mutex, either directly or through the render
 * manager's soft gamma. It then turns the merged area into DirtyRect and asks for a display
 * update. LockRenderBuffer returns the disposable lock that guards the render buffer, the pixel
 * size and the dirty state.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Alsaren.DataManager.Memory;
using Alsaren.DataManager.Process;
using Alsaren.DataManager.Processing;
using Alsaren.DataManager.Utilities;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.DataManager.Render
{
    public class BitmapInfo : IDisposable
    {
        private readonly BitmapBuffer _bitmapBuffer;
        private readonly int _bytesPerPixel;
        private bool _disposed;
        /// <summary>
        /// The mutex behind LockRenderBuffer. Callers take it in a using block, so it is released
        /// even when an exception is thrown.
        /// </summary>
        private readonly MutexObject _renderMutex;

        public NativeArray BackBuffer
        {
            get
            {
                return _bitmapBuffer.BackBuffer;
            }
        }

        /// <summary>
        /// Area of the render buffer changed by updates since the last ClearDirtyRect; it is empty
        /// when nothing is pending.
        /// </summary>
        public IntRect DirtyRect { get; private set; }

        public bool IsDirty { get; internal set; }

        public Alsaren.DataManager.Data.TimeStamp LastFrameTime { get; set; }

        public double StartTimeOnDM { get; set; }

        public IVisualizer OwnerId { get; private set; }

        /// <summary>
        /// Gets the height of the bitmap in pixels.
        /// </summary>
        public int PixelHeight { get; private set; }

        /// <summary>
        /// Gets the width of the bitmap in pixels.
        /// </summary>
        public int PixelWidth { get; private set; }

        public NativeArray RenderBuffer
        {
            get
            {
                return _bitmapBuffer.RenderBuffer;
            }
        }

        /// <summary>
        /// Bytes per row, set to PixelWidth times bytes per pixel with no row padding.
        /// </summary>
        public int Stride { get; private set; }

        /// <summary>
        /// Both buffers start at zero length, so Resize must run before anything is drawn.
        /// LastFrameTime starts at ErrorTime until a frame time is assigned.
        /// </summary>
        public BitmapInfo(IVisualizer ownerId, int bytesPerPixel = 4)
        {
            _renderMutex = new MutexObject();
            _bytesPerPixel = bytesPerPixel;
            OwnerId = ownerId;
            _bitmapBuffer = new BitmapBuffer();
            DirtyRect = IntRect.Empty;
            LastFrameTime = Data.TimeStamp.ErrorTime;
        }

        /// <summary>
        /// Releases the buffers the same way Dispose does, but leaves _disposed and OwnerId
        /// untouched.
        /// </summary>
        public void Clear()
        {
            using (LockRenderBuffer())
            {
                _bitmapBuffer.Dispose();
                PixelWidth = 0;
                PixelHeight = 0;
                Stride = 0;
                IsDirty = false;
            }
        }

        /// <summary>
        /// The back buffer is zeroed and repainted without the lock; only the render buffer write
        /// is locked.
        /// </summary>
        public void ClearBitmap()
        {
            NativeMemory.MemZero(BackBuffer.Start, BackBuffer.Length);
            SetBackground();

            using (LockRenderBuffer())
            {
                NativeMemory.MemZero(RenderBuffer.Start, RenderBuffer.Length);

            }
        }

        /// <summary>
        /// Resets the render-side dirty state. The back buffer's accumulated rectangle is reset
        /// only when clearBufferDirty is true; otherwise its pending changes survive for the next
        /// UpdateToRender.
        /// </summary>
        public void ClearDirtyRect(bool clearBufferDirty = false)
        {
            DirtyRect = IntRect.Empty;
            IsDirty = false;
            if (clearBufferDirty)
            {
                _bitmapBuffer.DirtyRect.Reset();
            }
        }


        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                using (LockRenderBuffer())
                {
                    _bitmapBuffer.Dispose();
                    PixelWidth = 0;
                    PixelHeight = 0;
                    Stride = 0;
                    IsDirty = false;
                }
                OwnerId = null;
            }
        }

        public void InvalidateRenderBuffer(IRenderManager renderManager)
        {
            using (LockRenderBuffer())
            {
                // Gamma is applied in place, with the render buffer as both source and
                // destination, and only for 4-byte pixels. The whole bitmap is then marked dirty,
                // so a 640x480 bitmap gets DirtyRect (0,0,640,480).
                if (renderManager.SupportSoftGamma() && _bytesPerPixel == 4)
                {
                    renderManager.UpdateSoftGamma(RenderBuffer.Start, RenderBuffer.Start, PixelWidth, PixelHeight);
                }
                DirtyRect = new IntRect(0, 0, PixelWidth, PixelHeight);
                IsDirty = true;
            }
            // Reset outside the lock, after the render-side state has been set.
            _bitmapBuffer.DirtyRect.Reset();
            renderManager.UpdateDisplay();
        }

        public IDisposable LockRenderBuffer()
        {
            return new MonitorWait(_renderMutex, "BitmapInfo.RenderBuffer");
        }

        /// <summary>
        /// Reallocates only when a dimension changes, and returns whether it did. For example,
        /// 640x480 at 4 bytes per pixel gives Stride 2560 and 1228800 bytes per buffer. Both
        /// buffers are zeroed and the background is repainted. IsDirty is cleared even when the
        /// size is unchanged.
        /// </summary>
        public bool Resize(int pixelWidth, int pixelHeight)
        {
            var result = PixelWidth != pixelWidth || (PixelHeight != pixelHeight);
            if (result)
            {
                using (LockRenderBuffer())
                {
                    PixelWidth = pixelWidth;
                    PixelHeight = pixelHeight;
                    Stride = pixelWidth * _bytesPerPixel;
                    var size = PixelHeight * Stride;
                    _bitmapBuffer.Resize(size);
                    _bitmapBuffer.DirtyRect.Reset();
                    SetBackground();
                }
               
            }

            IsDirty = false;
            return result;
        }

        /// <summary>
        /// Merges rect into the back buffer's pending area. No bounds check happens here; the check
        /// comes when UpdateToRender passes the merged area to SetDirtyRect.
        /// </summary>
        public void SetBackBufferDirtyRect(IntRect rect)
        {
            _bitmapBuffer.SetDirtyRect(rect);
        }

        private unsafe void SetBackground()
        {
            UInt32 color = 0;
            try
            {
                // The setting is parsed as hexadecimal. A value of 0 keeps the zeroed buffer, and
                // a parse failure is logged and also leaves the buffer unchanged.
                color = Convert.ToUInt32(ResourceManager.GetValue<string>("Image", "BackgroudColor", "0"), 16);
                if (color == 0)
                {
                    return;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("BitmapInfo Resize exception: {0}", e);
                return;
            }
            var size = BackBuffer.Length;
            byte* ptr;
            // Writes the colour to each whole 4-byte word. If the length is not divisible by 4,
            // the last 1 to 3 bytes keep their previous contents.
            for (int i = 0; i < size / (long)4; i++)
            {
                ptr = (byte*)((long)BackBuffer.Start + i * sizeof(uint));
                *((uint*)ptr) = color;
            }
        }

        private void SetDirtyRect(IntRect rect)
        {
            // Right may equal PixelWidth and Bottom may equal PixelHeight, so a full-size
            // rectangle passes; anything reaching further out throws.
            if (rect.Left < 0 || rect.Top < 0 || rect.Right > PixelWidth || rect.Bottom > PixelHeight)
            {
                throw new ArgumentException(string.Format("BitmapInfo.SetDirtyRect, invalid dirty rect (left:{0}, top:{1}, right:{2}, bottom:{3}), bitmap size:{4}x{5}.", rect.Left, rect.Top, rect.Right, rect.Bottom, PixelWidth, PixelHeight));
            }

            // Unions with the area already pending, so earlier updates are kept rather than
            // replaced until ClearDirtyRect resets it.
            if (!DirtyRect.IsEmpty)
            {
                rect.Union(DirtyRect);
            }

            DirtyRect = rect;
            IsDirty = true;
        }

        public void UpdateToRender(bool setFullRegionDitryWhenUnlock,IRenderManager renderManager, double startTimeOnDM = 0)
        {
            // The copy runs under the render lock. When setFullRegionDitryWhenUnlock is true the
            // whole bitmap is marked dirty; otherwise only the merged back-buffer area is, and
            // that call throws ArgumentException if the area lies outside the bitmap.
            using (LockRenderBuffer())
            {
                if (renderManager.SupportSoftGamma() && _bytesPerPixel == 4)
                {
                    renderManager.UpdateSoftGamma(RenderBuffer.Start, BackBuffer.Start, PixelWidth, PixelHeight);
                }
                else
                {
                    NativeMemory.Copy(RenderBuffer.Start, BackBuffer.Start, BackBuffer.Length);
                }

                if (setFullRegionDitryWhenUnlock)
                {
                    DirtyRect = new IntRect(0, 0, PixelWidth, PixelHeight);
                    IsDirty = true;
                }
                else
                {
                    SetDirtyRect(_bitmapBuffer.DirtyRect);
                }
            }

            _bitmapBuffer.DirtyRect.Reset();
            StartTimeOnDM = startTimeOnDM;
            renderManager.UpdateDisplay();
            // Debug aid: when DebugLog/DumpFirstScanFrameIntervalAsSeconds is positive, each
            // update within that many seconds of the scan start is logged.
            var Interval =  ResourceManager.GetValue<double>("DebugLog", "DumpFirstScanFrameIntervalAsSeconds", 0);
            if (Interval > 0 && (Alsaren.Infrastructure.Times.CpuClock.Current - renderManager.ProcessManager.ScanStartTime) < Interval)
            {
                Logger.ForceWriteLine("RenderManager.UpdateDisplay({0}), startTimeOnDM:{1}", LastFrameTime, startTimeOnDM);
            }
        }


        /// <summary>
        /// Owns the two native arrays and the back buffer's pending dirty rectangle. Resize gives
        /// both arrays the same byte size and zeroes them.
        /// </summary>
        private sealed class BitmapBuffer : IDisposable
        {
            public NativeArray BackBuffer { get; private set; }

            public NativeArray RenderBuffer { get; private set; }

            public IntRect DirtyRect;

            public BitmapBuffer()
            {
                DirtyRect = IntRect.Empty;
                BackBuffer = new NativeArray(0);
                RenderBuffer = new NativeArray(0);
            }

            public void Dispose()
            {
                BackBuffer.Dispose();
                RenderBuffer.Dispose();
            }

            public void Resize(int size)
            {
                BackBuffer.Resize(size);
                RenderBuffer.Resize(size);
                NativeMemory.MemZero(BackBuffer.Start, size);
                NativeMemory.MemZero(RenderBuffer.Start, size);
            }

            public void SetDirtyRect(IntRect rect)
            {
                // The first valid rectangle replaces the stored one, and later ones are unioned
                // into it.
                if (DirtyRect.IsValid())
                {
                    DirtyRect.Union(rect);
                }
                else
                {
                    DirtyRect = rect;
                }
            }
        }
    }
}
