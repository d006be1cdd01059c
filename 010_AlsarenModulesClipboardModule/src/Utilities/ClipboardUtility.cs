/*
 * Loads an image file into a BitmapImage. It returns null when the file does not exist or cannot
 * be read or decoded, logging the error.
 */
using System;
using System.Windows.Media.Imaging;
using Alsaren.Infrastructure;
using System.IO;

namespace Alsaren.Modules.ClipboardModule.Utilities
{
    public static class ClipboardUtility
    {
        public static BitmapSource CreateBitmapImage(string snapshotPath)
        {
            BitmapImage bitmapImage = null;
            if (File.Exists(snapshotPath))
            {
                MemoryStream memoryStream = null;
                try
                {
                    memoryStream = new MemoryStream();
                    // The whole file is copied into memory and closed here, so the bitmap never
                    // holds the file open and the file can be replaced or deleted afterwards.
                    using (var fs = new FileStream(snapshotPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        fs.CopyTo(memoryStream);
                    }

                    memoryStream.Seek(0, SeekOrigin.Begin);
                    bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = memoryStream;
                    bitmapImage.EndInit();
                    //记录一下生成的图片的size
                    Logger.WriteLineInfo("CreateBitmapImage Final size:({0}, {1}).", bitmapImage.Width, bitmapImage.Height);
                }
                catch (Exception exception)
                {
                    Logger.WriteLineError("CreateBitmapImage error: {0}.", exception);
                    // On failure the memory stream is disposed. On success it stays open because
                    // it is the bitmap's source.
                    bitmapImage = null;
                    if (memoryStream != null)
                    {
                        memoryStream.Dispose();
                    }
                }
            }
            return bitmapImage;
        }
    }
}
