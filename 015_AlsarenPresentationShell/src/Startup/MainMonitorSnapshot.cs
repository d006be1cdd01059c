/*
 * Captures the main monitor element as a frozen 32-bit premultiplied bitmap for callers that ask
 * for screen snapshots. TakeSnapshot renders the element on its dispatcher's thread and wraps the
 * result in a Snapshot. Capture and TakeSnapshotSlow turn that Snapshot into a NativeBitmap by
 * copying its pixel rows. Each call renders anew, so no image is kept between captures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Alsaren.DataTypes;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Models.Base;
using Alsaren.Render;

namespace Alsaren.Presentation.Shell.Startup
{
    /// <summary>
    /// Stands in for the renderer's screen capture (its Direct3D surfaces are not in the sources):
    /// the image storage's snapshot is the main monitor's area as WPF draws it, whatever region
    /// is asked for. A capture session holds nothing.
    /// </summary>
    public class MainMonitorSnapshot : ISnapshotSource
    {
        private readonly FrameworkElement _mainMonitor;

        public MainMonitorSnapshot(FrameworkElement mainMonitor)
        {
            _mainMonitor = mainMonitor;
        }

        public NativeBitmap Capture(D3D9CaptureRegion captureRegion)
        {
            // None gives null; every other region gives the same whole-element snapshot.
            return captureRegion == D3D9CaptureRegion.None ? null : TakeSnapshot().ToNativeBitmap();
        }

        public IDisposable StartCaptureSession()
        {
            return new CaptureSession();
        }

        public NativeBitmap TakeSnapshotSlow()
        {
            return TakeSnapshot().ToNativeBitmap();
        }

        public IBitmapSource TakeSnapshot()
        {
            // Invoke runs the rendering synchronously on the element's UI thread, so this can be
            // called from any thread and returns only once the bitmap is ready.
            return (IBitmapSource)_mainMonitor.Dispatcher.Invoke(new Func<IBitmapSource>(() =>
            {
                // RenderTargetBitmap rejects a zero size, so an element not yet laid out still
                // yields a 1x1 image. At 96 DPI one device-independent unit is one pixel, so a
                // 1024-unit-wide element gives 1024 pixels.
                var bitmap = new RenderTargetBitmap(Math.Max(1, (int)_mainMonitor.ActualWidth), Math.Max(1, (int)_mainMonitor.ActualHeight),
                    96.0, 96.0, PixelFormats.Pbgra32);
                bitmap.Render(_mainMonitor);
                // Freezing lets the bitmap be read from threads other than the UI thread that made
                // it.
                bitmap.Freeze();
                return new Snapshot(bitmap);
            }));
        }

        private sealed class CaptureSession : IDisposable
        {
            public void Dispose()
            {
            }
        }

        /// <summary>
        /// The capture keeps no visual's viewport to rearrange a printed image by.
        /// </summary>
        public List<IRelayoutImageViewPort> GetVisualsViewPort()
        {
            return new List<IRelayoutImageViewPort>();
        }

        /// <summary>
        /// A captured image (32 bits a pixel, premultiplied).
        /// </summary>
        private sealed class Snapshot : IBitmapSource
        {
            private readonly BitmapSource _bitmap;

            public Snapshot(BitmapSource bitmap)
            {
                _bitmap = bitmap;
            }

            public object Control => _bitmap;

            /// <summary>
            /// Width and Height report pixels, the same numbers as PixelWidth and PixelHeight.
            /// </summary>
            public double Width => _bitmap.PixelWidth;

            public double Height => _bitmap.PixelHeight;

            public IntSize Size => new IntSize(PixelWidth, PixelHeight);

            public int PixelWidth => _bitmap.PixelWidth;

            public int PixelHeight => _bitmap.PixelHeight;

            /// <summary>
            /// Left empty because the only bitmaps wrapped here are frozen before the Snapshot is
            /// built.
            /// </summary>
            public void Freeze()
            {
            }

            public void SaveBitmapToFile(string filePath)
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(_bitmap));
                using (var stream = File.Create(filePath))
                {
                    encoder.Save(stream);
                }
            }

            public byte[] ToBytes()
            {
                // Four bytes a pixel, with rows packed and no padding: a 200x100 image gives a
                // stride of 800 and 80,000 bytes.
                var bytes = new byte[PixelWidth * 4 * PixelHeight];
                _bitmap.CopyPixels(bytes, PixelWidth * 4, 0);
                return bytes;
            }

            public NativeBitmap ToNativeBitmap()
            {
                var native = new NativeBitmap(PixelWidth, PixelHeight, NativeBitmap.PixelFormat.Format32bppPArgb);
                var bytes = ToBytes();
                for (int row = 0; row < PixelHeight; row++)
                {
                    // Copied row by row because the native bitmap's Stride can be wider than the
                    // packed 4 * PixelWidth bytes of each source row.
                    Marshal.Copy(bytes, row * PixelWidth * 4, native.Data + row * native.Stride, PixelWidth * 4);
                }
                return native;
            }

            /// <summary>
            /// The rectangle in parts of the image's width and height.
            /// </summary>
            public DRect UniformRect(DRect rect)
            {
                return new DRect(rect.X / PixelWidth, rect.Y / PixelHeight, rect.Width / PixelWidth, rect.Height / PixelHeight);
            }
        }
    }
}
