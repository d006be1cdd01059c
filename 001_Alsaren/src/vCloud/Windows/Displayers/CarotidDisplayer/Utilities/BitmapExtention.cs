/*
 * Converts a GDI+ Bitmap into a WPF BitmapSource through a temporary GDI bitmap handle.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities
{
    public static class BitmapExtention
    {
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
        public static BitmapSource ToBitmapSource(this Bitmap bitmap)
        {
            var bitMapData = IntPtr.Zero;

            try
            {
                bitMapData = bitmap.GetHbitmap();

                var bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(bitMapData, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

                return bitmapSource;
            }
            finally
            {
                // The handle from GetHbitmap is a GDI object outside the garbage collector, so it
                // is deleted here whether or not the conversion throws. Without this, every call
                // would leak a GDI handle.
                if (bitMapData != IntPtr.Zero)
                {
                    DeleteObject(bitMapData);
                }
            }
        }
    }
}
