/*
 * Image utilities for the Windows client built on System.Drawing: QR code PNGs, saving and loading
 * raw image files, thumbnails, JPEG recompression and slicing of live video frames. The thumbnail
 * and compression paths load the file, compute a target size, redraw onto a new Bitmap with
 * high-quality interpolation and encode it. On the failures they catch, they return null or an
 * empty array instead of throwing. SplitImageData copies a 32-bit frame into a Bitmap cached on
 * the LiveDataBytes it is given. It then copies a left terminal region and an optional camera
 * region to its right into reusable byte buffers, with no row padding. The instance keeps no state
 * of its own, so Dispose has nothing to release.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Bitmap = System.Drawing.Bitmap;
using BitmapData = System.Drawing.Imaging.BitmapData;
using Image = System.Drawing.Image;
using Matrix = System.Drawing.Imaging.ColorMatrix;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using VideoFrameData = Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.VideoFrameData;

namespace vCloud.Windows.Helpers
{
    internal class ImageHelper : IImageHelper
    {
        /// <summary>
        /// Writes a PNG QR code of text to savePath.
        /// </summary>
        public static void CreateQrCodeImage(string text, string savePath)
        {
            // Uses a fixed target of 300 pixels. The real width is a whole multiple of the module
            // count, so it can differ slightly from 300.
            File.WriteAllBytes(savePath, CreateQrCodePng(text, 300));
        }

        /// <summary>
        /// A PNG QR code of text about size pixels wide (whole pixels per module, at least one).
        /// </summary>
        public static byte[] CreateQrCodePng(string text, int size)
        {
            using (var generator = new QRCoder.QRCodeGenerator())
            using (var data = generator.CreateQrCode(text, QRCoder.QRCodeGenerator.ECCLevel.Q))
            {
                // Example: size 300 over a 37-module matrix gives 300 / 37 = 8 pixels per module,
                // because integer division drops the remainder. When there are more modules than
                // size, Max keeps the value at 1.
                var pixelsPerModule = Math.Max(1, size / data.ModuleMatrix.Count);
                return new QRCoder.PngByteQRCode(data).GetGraphic(pixelsPerModule);
            }
        }

        public bool StoreImageToLocal(byte[] image, string path = "")
        {
            try
            {
                // Returns true only after a write. An empty path, null or empty data, or a write
                // that throws (logged) all return false.
                if (!string.IsNullOrEmpty(path) && image != null && image.Any())
                {
                    File.WriteAllBytes(path, image);
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Store Image Error：{e}");
            }

            return false;
        }

        public byte[] LoadGalleryImage(string imagePath)
        {
            // Reads the whole file into memory, and a missing path yields an empty array rather
            // than null. FileShare.Read lets other readers keep the file open in the meantime.
            if (File.Exists(imagePath))
            {
                using (var fs = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var imgBytes = new byte[fs.Length];
                    fs.Read(imgBytes, 0, (int) fs.Length);
                    return imgBytes;
                }
            }
            return new byte[] { };
        }

        public byte[] CreateImageThumbnail(string imagePath, int width, int height, bool keepAspectRatio)
        {
            // GetThumbnailImage returns null for a missing file or a failed load or draw, and
            // callers then get an empty array.
            var bitmap = GetThumbnailImage(imagePath, width, height, keepAspectRatio);
            if (bitmap == null)
            {
                return new byte[] { };
            }
            using (bitmap)
            using (MemoryStream ms = new MemoryStream())
            {
                // Always encodes as PNG, whatever the source format.
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return ms.ToArray();
            }
        }

        public void CreateImageThumbnail(string imagePath, string previewImagePath, int width, int height,
            bool keepAspectRatio)
        {
            using (var bitmap = GetThumbnailImage(imagePath, width, height, keepAspectRatio))
            {
                // Nothing is written when the thumbnail could not be made.
                bitmap?.Save(previewImagePath, System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        public byte[] CompressImage(string imagePath,
            int quality, int maxWidth, int maxHeight, bool isAlbum = false)
        {
            // Returns null for a missing file or for a quality outside 0–100. Quality is passed on
            // as the JPEG encoder's Quality value.
            if (!File.Exists(imagePath))
            {
                return null;
            }
            if (quality < 0 || quality > 100)
            {
                Logger.WriteLineError($"Image quality {quality} is out of range (0,100).");
                return null;
            }
            using (var originalImg = Image.FromFile(imagePath))
            {
                // Scales down to fit inside maxWidth × maxHeight while keeping the aspect ratio.
                // GetPicThumbnail also disposes originalImg in its finally block.
                var newSize = GetFitImageSize(originalImg.Size, new Size(maxWidth, maxHeight));
                return GetPicThumbnail(originalImg, newSize.Width, newSize.Height, quality);
            }
        }

        private Size GetFitImageSize(Size originalImageSize, Size maxSize)
        {
            // The smaller of the two scale factors makes both sides fit. Example: 2000×1000 into a
            // 1000×1000 box gives min(0.5, 1.0) = 0.5, so 1000×500. An image already inside the
            // box (ratio above 1) keeps its size, and the int casts truncate fractions.
            double ratio = Math.Min((double) maxSize.Width / (double) originalImageSize.Width,
                (double) maxSize.Height / originalImageSize.Height);
            if (ratio > 1)
            {
                return originalImageSize;
            }
            double newImgWidth = ratio * originalImageSize.Width;
            double newImgHeight = ratio * originalImageSize.Height;
            return new Size((int) newImgWidth, (int) newImgHeight);
        }

        /// <summary>
        /// flag is the JPEG quality, 0–100. The image is stretched to exactly dWidth × dHeight, so
        /// the caller decides the aspect ratio.
        /// </summary>
        private byte[] GetPicThumbnail(Image image, int dWidth, int dHeight, int flag)
        {
            var oImg = image;
            //按模版大小生成最终图片
            System.Drawing.Image displayBmp = new Bitmap(dWidth, dHeight);
            Graphics g = Graphics.FromImage(displayBmp);
            try
            {
                var oldFormat = oImg.RawFormat;
                // The WhiteSmoke fill only shows through where the source has transparency, since
                // the draw covers the whole canvas.
                g.Clear(System.Drawing.Color.WhiteSmoke);
                g.CompositingQuality = CompositingQuality.HighQuality; //使画质更其优质
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(oImg, new Rectangle(0, 0, dWidth, dHeight),
                    0, 0, oImg.Width, oImg.Height, GraphicsUnit.Pixel);
                g.Dispose();
                //以下代码为保存图片时，设置压缩质量
                System.Drawing.Imaging.EncoderParameters encoderParams = new System.Drawing.Imaging.EncoderParameters();
                long[] quality = new long[1];
                quality[0] = flag;
                System.Drawing.Imaging.EncoderParameter encoderParam =
                    new System.Drawing.Imaging.EncoderParameter(
                        System.Drawing.Imaging.Encoder.Quality, quality);

                // Only the Quality parameter is set; the parameterless EncoderParameters holds
                // exactly one slot.
                encoderParams.Param[0] = encoderParam;

                System.Drawing.Imaging.ImageCodecInfo[] arrayImageEncoders =
                    System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
                System.Drawing.Imaging.ImageCodecInfo jpegImageCodecInfo = null;
                // Picks the encoder by its description text. When none matches, the image is saved
                // in the source's original format and the quality setting goes unused.
                for (int x = 0; x < arrayImageEncoders.Length; x++)
                {
                    if (arrayImageEncoders[x].FormatDescription.Equals("JPEG"))
                    {
                        jpegImageCodecInfo = arrayImageEncoders[x];
                        break;
                    }
                }
                using (MemoryStream ms = new MemoryStream())
                {
                    if (jpegImageCodecInfo != null)
                    {
                        displayBmp.Save(ms, jpegImageCodecInfo, encoderParams);
                    }
                    else
                    {
                        displayBmp.Save(ms, oldFormat);
                    }
                    return ms.ToArray();
                }
            }
            catch (Exception e)
            {
                // Any failure while drawing or encoding is logged and returns null. The finally
                // block still disposes the source image that was passed in.
                Logger.WriteLineError($"ImageHelper GetPicThumbnail error: {e}");
                return null;
            }
            finally
            {
                g.Dispose();
                oImg.Dispose();
                displayBmp.Dispose();
            }
        }

        private Bitmap GetThumbnailImage(string imagePath, int width, int height, bool keepAspectRatio)
        {
            if (!File.Exists(imagePath))
            {
                return null;
            }
            try
            {
                int newWidth = width;
                int newHeight = height;
                // With keepAspectRatio, width and height are scale targets: each factor is rounded
                // to two decimals and the larger one wins. Example: 800×600 with 200×100 gives
                // max(0.25, 0.17) = 0.25, so 200×150. If either factor exceeds 1, the source size
                // is kept.
                if (keepAspectRatio)
                {
                    Size sourceSize;
                    // Opened only to read the size; the file is loaded again below for drawing.
                    using (var sourceImage = Image.FromFile(imagePath))
                    {
                        sourceSize = sourceImage.Size;
                    }
                    var ratio = Math.Max(Math.Round((decimal) width / sourceSize.Width, 2),
                        Math.Round((decimal) height / sourceSize.Height, 2));
                    if (ratio > 1)
                    {
                        newWidth = sourceSize.Width;
                        newHeight = sourceSize.Height;
                    }
                    else
                    {
                        newWidth = Convert.ToInt32(ratio * sourceSize.Width);
                        newHeight = Convert.ToInt32(ratio * sourceSize.Height);
                    }
                }

                using (Bitmap originalImg = new Bitmap(imagePath))
                {
                    // The returned Bitmap belongs to the caller, who must dispose it; both callers
                    // here wrap it in using.
                    var thumbnailImg = new Bitmap(newWidth, newHeight);
                    Graphics g = Graphics.FromImage(thumbnailImg);
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    g.CompositingQuality = CompositingQuality.HighQuality;
                    // Without keepAspectRatio, the image is stretched to width × height.
                    g.DrawImage(originalImg, 0, 0, newWidth, newHeight);
                    return thumbnailImg;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"ExtractThumbnail failed, ex:{e}.");
                return null;
            }
        }

        /// <summary>
        /// The output is a full BMP encoding including its file header, or null when saving throws.
        /// </summary>
        public static byte[] BitmapToBytes(Bitmap bitmap)
        {
            MemoryStream ms = null;
            try
            {
                ms = new MemoryStream();
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);

                return ms.ToArray();
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"BitmapToBytes ex:{e}");
                return null;
            }
            finally
            {
                ms?.Close();
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The frame holds the terminal picture at its left edge and the camera picture starting at
        /// x = terminalWidth, both aligned to the top. Buffers pass by ref so
        /// GetPartBitmapDataWithoutBitmapHeader can reuse or resize the arrays liveDataBytes
        /// already holds. Its return value is not used; the buffer is read back from the ref
        /// argument.
        /// </summary>
        public void SplitImageData(ref LiveDataBytes liveDataBytes, VideoFrameData e,
            int terminalWidth, int terminalHeight, int cameraWidth, int cameraHeight, bool needCameraData = true)
        {
            VideoFrameDataToBitmap(e, liveDataBytes);
            var terminalBuffer = liveDataBytes.TerminalData;
            //剪切视频 
            var bitmap = liveDataBytes.TempBitmap as Bitmap;
            GetPartBitmapDataWithoutBitmapHeader(bitmap, new Rectangle(0, 0, terminalWidth, terminalHeight),
                ref terminalBuffer);
            liveDataBytes.TerminalData = terminalBuffer;

            if (needCameraData)
            {
                var cameraBuffer = liveDataBytes.CameraData;
                GetPartBitmapDataWithoutBitmapHeader(bitmap,
                    new Rectangle(terminalWidth, 0, cameraWidth, cameraHeight), ref cameraBuffer);
                liveDataBytes.CameraData = cameraBuffer;
            }
            else
            {
                // A null CameraData marks that this frame carries no camera bytes.
                liveDataBytes.CameraData = null;
            }
        }

        /// <summary>
        /// Writes the frame's pixels into liveDataBytes.TempBitmap. Errors are logged, and the
        /// cached bitmap is left as it was.
        /// </summary>
        private void VideoFrameDataToBitmap(VideoFrameData e,
            LiveDataBytes liveDataBytes)
        {
            BitmapData bmpData = null;
            var videoBitmap = liveDataBytes.TempBitmap as Bitmap;
            try
            {
                int pixelWidth = e.Width;
                int pixelHeight = e.Height;
                
                // The cached bitmap is reused across frames, and a new one is allocated only when
                // the frame size changes.
                if (videoBitmap == null || (videoBitmap != null && (videoBitmap.Width != pixelWidth ||
                                                                   videoBitmap.Height != pixelHeight)))
                {
                    // Format32bppRgb matches the 4 bytes per pixel that the copies assume; its
                    // fourth byte is not treated as alpha.
                    videoBitmap = new Bitmap(pixelWidth, pixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                    liveDataBytes.TempBitmap = videoBitmap;
                }

                videoBitmap.SetResolution(96, 96);
                bmpData = videoBitmap.LockBits(new Rectangle(0, 0, pixelWidth, pixelHeight),
                    System.Drawing.Imaging.ImageLockMode.WriteOnly, videoBitmap.PixelFormat);
                // Copies e.Data straight into the locked pixels. e.Data must therefore be laid out
                // like the bitmap, with 4 bytes per pixel and rows of exactly Stride bytes, and be
                // no longer than Stride × Height.
                Marshal.Copy(e.Data, 0, bmpData.Scan0, e.Data.Length);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"VideoFrameDataToBitmap ex:{ex}");
            }
            finally
            {
                // UnlockBits runs even after a failed copy, so the bitmap can be locked again for
                // the next frame.
                if (videoBitmap != null && bmpData != null)
                {
                    videoBitmap.UnlockBits(bmpData);
                }
            }
        }

        /// <summary>
        /// Copies section's pixels row by row into rgbValues, 4 bytes per pixel, with no header and
        /// no row padding. rgbValues is created or resized to fit and is also returned. Null means
        /// nothing was copied: a null source, an empty section, a section wider or taller than the
        /// source, or an exception such as LockBits rejecting a section past the edge.
        /// </summary>
        public static byte[] GetPartBitmapDataWithoutBitmapHeader(Bitmap source, Rectangle section, ref byte[] rgbValues)
        {
            BitmapData destData = null;
            try
            {
                if (source == null)
                    return null;
                int width = section.Width;
                int height = section.Height;
                if (width <= 0 || height <= 0)
                    return null;

                if (width > source.Width || height > source.Height)
                    return null;

                destData = source.LockBits(section, System.Drawing.Imaging.ImageLockMode.ReadOnly, source.PixelFormat);
                // Example: a 640×480 section needs 4 × 640 × 480 = 1,228,800 bytes, and row i
                // lands at offset 2,560 × i.
                IntPtr scan0 = destData.Scan0;

                // 4通道为32
                var count = 4 * width * height;
                // 如果为空则创建，如果分配的内存大小不匹配也重新创建
                if (rgbValues == null)
                {
                    rgbValues = new byte[count];
                }
                else if (count != rgbValues.Length)
                {
                    // Array.Resize puts a new array in rgbValues, which the ref hands back to the
                    // caller.
                    Array.Resize(ref rgbValues, count);
                }

                for (int i = 0; i < section.Height; i++)
                {
                    // Stride is the full bitmap's row length, which can exceed width × 4 because
                    // of padding and the wider locked image. Each row is therefore read from Scan0
                    // + Stride × i instead of as one block.
                    Marshal.Copy(IntPtr.Add(destData.Scan0, destData.Stride * i), rgbValues, width * 4 * i,
                        width * 4);
                }

                return rgbValues;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"GetPartBitmapDataWithoutBitmapHeader rect:{section}, ex:{ex}");
            }
            finally
            {
                if (destData != null)
                    source.UnlockBits(destData);
            }

            return null;
        }

        /// <summary>
        /// Converts a WPF WriteableBitmap to a GDI+ Bitmap by encoding it as BMP into memory and
        /// decoding that stream.
        /// </summary>
        private Bitmap BitmapFromWriteableBitmap(WriteableBitmap writeBmp)
        {
            Bitmap bmp;
            using (MemoryStream outStream = new MemoryStream())
            {
                BmpBitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(writeBmp));
                enc.Save(outStream);
                bmp = new System.Drawing.Bitmap(outStream);
            }

            return bmp;
        }
        private class LiveBitmapCache
        {
            public Bitmap Bitmap { get; set; }

            public void Dispose()
            {
                Bitmap?.Dispose();
            }
        }
    }
}
