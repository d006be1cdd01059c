using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Vid2;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.Display;
using LocalImageViewModel = Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.LocalExamImage;
using SkiaSharp;
using vCloud.Windows.FFmpeg;
using vCloud.Windows.FFmpeg.Settings;
using vCloud.Windows.FFmpeg.Video;
using vCloud.Windows.FFmpeg.Video.Codecs;

namespace vCloud.Windows.Utilities
{
    /// <summary>
    /// Turns downloaded exam files into MP4 (more than one frame) or JPEG (one frame); a file that
    /// cannot be read as image data is copied under its new name instead.
    /// </summary>
    internal class DatToMpeg4Converter
    {
        /// <summary>
        /// Runs once before first use, so the ffmpeg path is set before any encoder is built; the
        /// folder must match the process bitness, x64 or x86.
        /// </summary>
        static DatToMpeg4Converter()
        {
            var ffmpegPath = Environment.Is64BitProcess ? "x64" : "x86"; //选择相应位数的ffmpeg.exe
            FFmpegService.SetFFmpegPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ffmpegPath, "ffmpeg.exe"));
        }
        private static SKBitmap GetBitmap(AlsarenImage image)
        {
            SKBitmap decodedBitmap;
            using (var ms = new MemoryStream(image.ImageData))
            {
                decodedBitmap = SKBitmap.Decode(ms);
            }
            return decodedBitmap;
        }
        private static Tuple<int, int> GetDataWidthAndHeight(byte[] data)
        {
            using (var ms = new MemoryStream(data))
            {
                var bitmap = SKBitmap.Decode(ms);
                return new Tuple<int, int>(bitmap.Width, bitmap.Height);
            }
        }

        /// <summary>
        /// Only files whose extension is not ".dat" are converted; examDataIds is not read here.
        /// </summary>
        public static void ConvertToFMPeg(IEnumerable<string> downloadPaths, string destPath, List<string> examDataIds)
        {
            foreach (var item in downloadPaths)
            {
                foreach (var file in Directory.GetFiles(item))
                {
                    var extension = Path.GetExtension(file);
                    if (extension != ".dat")
                    {
                        ConvertProcess(file, destPath);
                    }
                }
            }
        }

        /// <summary>
        /// Writes each item as "&lt;Id&gt;.jpeg" inside destationPath, which is treated as a
        /// folder; File.Exists is false for a folder, so the method returns false unless a file by
        /// that path exists.
        /// </summary>
        public static bool WriteByteToJpeg(List<LocalImageViewModel> datas, string destationPath)
        {
            if (File.Exists(destationPath))
            {
                File.Delete(destationPath);
            }

            foreach (var item in datas)
            {
                File.WriteAllBytes(Path.Combine(destationPath, item.Id + ".jpeg"), item.ImageBytes);
                Thread.Sleep(10);
            }
            if (File.Exists(destationPath))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every failure is logged and swallowed, so one bad file does not stop the batch in
        /// ConvertToFMPeg.
        /// </summary>
        private static void ConvertProcess(string vidFile, string destPath)
        {
            try
            {

                // A file with no extension is read as a binary image cache; any other name goes
                // through AlsarenImageData.
                bool isong = string.IsNullOrEmpty(Path.GetExtension(vidFile));
                // The GUID prefix keeps names from colliding in destPath, e.g. "a.dat.cache"
                // becomes "<guid>_a.jpeg".
                var destinationFile =
                Path.Combine(destPath, $"{Guid.NewGuid()}_{Path.GetFileName(vidFile).Replace(".dat.cache", ".jpeg")}");
                if (isong)
                {
                    //此处判断是否是二进制缓存文件
                    destinationFile =
                    Path.Combine(destPath, $"{Guid.NewGuid()}_{Path.GetFileName(vidFile)}.jpeg");
                    var imageCache = ImageCache.OpenCache(vidFile);
                    // Only more than one image makes a video; a cache with one image or none goes
                    // to the JPEG path.
                    if (imageCache.ImageCount > 1)
                    {
                        ConvertToMP4FromImageCache(vidFile, destPath, destinationFile, imageCache);
                    }
                    else
                    {
                        ConvertToJPEGFromImageCache(vidFile, destinationFile, imageCache);
                    }

                    return;
                }
                try
                {
                    using (var vid = new AlsarenImageData(vidFile))
                    {
                        if (vid.ImageCount > 0)
                        {
                            // ConvertToMP4 returns false for a single frame, so the first image is
                            // written as JPEG instead.
                            if (!ConvertToMP4(vidFile, destPath, destinationFile, vid))
                            {
                                ConvertToJPEG(vidFile, destinationFile, vid);
                            }

                        }
                        else
                        {
                            // No frames decoded: the source is copied over unchanged and then
                            // deleted.
                            RenameConvert(vidFile, destinationFile);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"Error happend while convert process {ex}");
                    // On a read or encode error the source is still moved to destFile, so it
                    // leaves the download folder either way.
                    RenameConvert(vidFile, destinationFile);
                }

            }
            catch (Exception exx)
            {
                Logger.WriteLineError($"Convert fail!{exx}");
            }
        }

        /// <summary>
        /// Copy overwrites destFile; the source is deleted only once the copy exists.
        /// </summary>
        private static bool RenameConvert(string vidFile, string destFile)
        {
            File.Copy(vidFile, destFile, true);
            if (File.Exists(destFile))
            {
                File.Delete(vidFile);
                Logger.WriteLineError("Convert success!");
                return true;
            }
            else
            {
                Logger.WriteLineError("Convert fail!");
                return false;
            }
        }

        private static bool ConvertToJPEG(string vidFile, string destFile, AlsarenImageData alsarenImageData)
        {
            {
                if (File.Exists(destFile))
                {
                    File.Delete(destFile);
                }

                // Writes the first frame's bytes as they are, with no re-encoding.
                File.WriteAllBytes(destFile, alsarenImageData.GetImage(0)?.ImageData);

                Thread.Sleep(10);
                if (File.Exists(destFile))
                {
                    alsarenImageData.Close();
                    alsarenImageData.Dispose();
                    return true;
                }
            }
            return false;
        }

        private static void SaveImageFile(int width, int height, byte[] imageBytes, string fileName)
        {
            MemoryStream ms = null;
            try
            {
                ms = new MemoryStream(imageBytes);
                // The outer Bitmap is copied into a second one; the inner Bitmap is never
                // disposed. Save with no format argument picks the encoder from the image.
                using (Bitmap dyeBitmap = new Bitmap(new Bitmap(ms)))
                {
                    dyeBitmap.Save(fileName);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Save Image Error {ex}");
            }
            finally
            {
                ms?.Close();
            }
        }

        private static bool ConvertToJPEGFromImageCache(string vidFile, string destFile, ImageCache imageCache)
        {
            {
                if (File.Exists(destFile))
                {
                    File.Delete(destFile);
                }

                var alsarenImage = AlsarenImage.FromBytes(imageCache.GetImageData(0));
                SaveImageFile(alsarenImage.Width, alsarenImage.Height, alsarenImage.ImageData, destFile);

                Thread.Sleep(10);
                if (File.Exists(destFile))
                {

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// destFile is recomputed without the GUID prefix, so an older MP4 of the same name is
        /// deleted and replaced.
        /// </summary>
        private static void ConvertToMP4FromImageCache(string vidFile, string destPath, string destFile, ImageCache imageCache)
        {
            var extension = Path.GetExtension(vidFile);
            var nameTemp = Path.GetFileName(vidFile);
            var name = string.IsNullOrEmpty(extension) ? nameTemp + ".mp4" : nameTemp.Replace(".dat.cache", ".mp4");
            destFile = Path.Combine(destPath, name);
            if (File.Exists(destFile))
            {
                File.Delete(destFile);
            }

            ConvertImageCacheToMpeg4(imageCache, destFile);

            Thread.Sleep(10);
            if (File.Exists(destFile))
            {
                Logger.WriteLineInfo("Convert to mpeg4 success!");
            }
        }

        /// <summary>
        /// Returns true only when there are more than one frame and the MP4 file exists afterwards.
        /// </summary>
        private static bool ConvertToMP4(string vidFile, string destPath, string destFile, AlsarenImageData alsarenImageData)
        {
            if (alsarenImageData.ImageCount > 1)
            {
                var extension = Path.GetExtension(vidFile);
                var nameTemp = Path.GetFileName(vidFile);
                var name = string.IsNullOrEmpty(extension) ? nameTemp + ".mp4" : nameTemp.Replace(".dat.cache", ".mp4");
                destFile = Path.Combine(destPath, name);
                if (File.Exists(destFile))
                {
                    File.Delete(destFile);
                }

                ConvertVidToMpeg4(alsarenImageData, destFile);

                Thread.Sleep(10);
                if (File.Exists(destFile))
                {
                    alsarenImageData.Close();
                    alsarenImageData.Dispose();
                    Logger.WriteLineError("Convert to mpeg4 success!");
                    return true;
                }
                else
                {
                    Logger.WriteLineError("Convert to mpeg4 fail!");
                }
            }

            return false;
        }


        public static void ConvertImageCacheToMpeg4(ImageCache sourcImageCache, string destFile)
        {
            try
            {
                var first = AlsarenImage.FromBytes(sourcImageCache.GetImageData(0));
                if (first != null)
                {
                    var width = first.Width; // must be even
                    var height = first.Height; // must be even
                    // x264 needs even dimensions, so one pixel is dropped: 641x481 becomes
                    // 640x480.
                    if (width % 2 != 0)
                        width--;
                    if (height % 2 != 0)
                        height--;
                    var probe = AlsarenProbe.FromBytes(sourcImageCache.BasicData);
                    var frameRate = (int)probe.FrameRate;
                    // A frame rate of zero, or one that truncates to zero, falls back to 10 fps.
                    frameRate = frameRate == 0 ? 10 : frameRate;
                    var settings = new FFmpegSettings();
                    // The writer is opened with the first frame's original size, not the evened
                    // width and height used for the frames.
                    var args = new FFmpegVideoWriterArgs(destFile, first.Width, first.Height);
                    args.FrameRate = frameRate;

                    args.VideoCodec = FFmpegVideoCodec.X264;
                    using (var encoder = new FFmpegVideoWriter(args, settings))
                    {
                        for (int i = 0; i < sourcImageCache.ImageCount; i++)
                        {
                            var srcAlsarenImage = AlsarenImage.FromBytes(sourcImageCache.GetImageData(i));
                            // Frames with zero size or no data are skipped, so the video can hold
                            // fewer frames than ImageCount.
                            if (srcAlsarenImage.Height > 0 && srcAlsarenImage.Width > 0 && srcAlsarenImage.ImageData != null && srcAlsarenImage.ImageData.Length > 0)
                            {
                                var bitmap = GetBitmap(srcAlsarenImage);
                                if (bitmap.Width != width || bitmap.Height != height)
                                {
                                    // Each frame is scaled to the evened size of the first frame
                                    // with no filtering; the unscaled bitmap is not disposed.
                                    bitmap = bitmap.Resize(new SKImageInfo(width, height), SKFilterQuality.None);
                                }

                                try
                                {
                                    if (bitmap.Bytes != null && bitmap.Bytes.Length > 0 && bitmap.Width > 0 && bitmap.Height > 0)
                                    {
                                        var item = new BitmapFrame(bitmap.Width, bitmap.Height, bitmap.Bytes);
                                        encoder.WriteFrame(item);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Wraps the error with the frame index; the outer catch wraps
                                    // it again.
                                    throw new Exception($"encoder add image index {i} error:{ex}");
                                }
                                finally
                                {
                                    bitmap.Dispose();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception($"ConvertVidToMpeg4 error:{e}");
            }
        }

        public static void ConvertVidToMpeg4(AlsarenImageData sourceVid, string destFile)
        {
            try
            {
                var first = sourceVid.GetImage(0);
                if (first != null)
                {
                    var width = first.Width; // must be even
                    var height = first.Height; // must be even
                    if (width % 2 != 0)
                        width--;
                    if (height % 2 != 0)
                        height--;
                    // Same frame-rate, even-size and skip rules as ConvertImageCacheToMpeg4.
                    var frameRate = (int)sourceVid.Probe.FrameRate;
                    frameRate = frameRate == 0 ? 10 : frameRate;
                    var settings = new FFmpegSettings();
                    var args = new FFmpegVideoWriterArgs(destFile, first.Width, first.Height);
                    args.FrameRate = frameRate;
                    args.VideoCodec = FFmpegVideoCodec.X264;
                    using (var encoder = new FFmpegVideoWriter(args, settings))
                    {
                        for (int i = 0; i < sourceVid.ImageCount; i++)
                        {
                            var srcAlsarenImage = sourceVid.GetImage(i);
                            if (srcAlsarenImage.Height > 0 && srcAlsarenImage.Width > 0 && srcAlsarenImage.ImageData != null && srcAlsarenImage.ImageData.Length > 0)
                            {
                                var bitmap = GetBitmap(srcAlsarenImage);
                                if (bitmap.Width != width || bitmap.Height != height)
                                {
                                    bitmap = bitmap.Resize(new SKImageInfo(width, height), SKFilterQuality.None);
                                }

                                try
                                {
                                    if (bitmap.Bytes != null && bitmap.Bytes.Length > 0 && bitmap.Width > 0 && bitmap.Height > 0)
                                    {
                                        var item = new BitmapFrame(bitmap.Width, bitmap.Height, bitmap.Bytes);
                                        encoder.WriteFrame(item);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception($"encoder add image index {i} error:{ex}");
                                }
                                finally
                                {
                                    bitmap.Dispose();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception($"ConvertVidToMpeg4 error:{e}");
            }
        }
    }
}
