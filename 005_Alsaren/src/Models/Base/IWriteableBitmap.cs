/*
 * Writable bitmap contract over IBitmapSource. Callers Lock or TryLock with a timeout, write
 * through BackBuffer using BackBufferStride and Format, mark changes with AddDirtyRect, then
 * Unlock. WritePixels copies a rectangle from a native buffer.
 */
using System;
    
using Alsaren.DataTypes;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Render;

namespace Alsaren.Models.Base
{
    public interface IWriteableBitmap : IBitmapSource
    {
        void              Lock();
        void              AddDirtyRect(IntRect int32Rect);
        int               PixelWidth { get; }
        int               PixelHeight { get; }
        IntPtr            BackBuffer  { get; }
        int               BackBufferStride { get; }
        VPixelFormat         Format   { get; }
        void              Unlock();
        bool              TryLock(TimeSpan duration);
        void              WritePixels(IntRect rect, IntPtr bitmapDataScan0, int bufferSize, int stride);
    }
}
