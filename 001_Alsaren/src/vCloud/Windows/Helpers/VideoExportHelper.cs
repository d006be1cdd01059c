/*
 * Converts the application's own video files into MP4 through FFmpeg, and builds such files from
 * DICOM frames. ExportVideo opens a source file, checks its header and reads frame rate, size and
 * image count, leaving the stream at the first image. ConvertProcess then decodes each image with
 * SkiaSharp, writes it to an x264 FFmpegVideoWriter and disposes the stream in every case, so
 * ExportVideo must run again before each conversion. VidFile renders each DICOM frame, encodes it
 * and adds it, with a fixed 2D visual, to an AlsarenImageData opened for writing.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dicom.Imaging;
using Newtonsoft.Json;
using SkiaSharp;
using vCloud.Windows.FFmpeg;
using vCloud.Windows.FFmpeg.Settings;
using vCloud.Windows.FFmpeg.Video;
using vCloud.Windows.FFmpeg.Video.Codecs;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.RemoteConsultation;
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.ViewModels;
using Alsaren.vCloud.Common.Storage;
using Alsaren.vCloud.Common.Vid2;
using Alsaren.vCloud.Common.Vid2.Codec;
using Alsaren.vCloud.Common.Vid2.Visuals;
using AlsarenStreamReader = Alsaren.vCloud.Common.Vid2.AlsarenStreamReader;

namespace vCloud.Windows.Helpers
{
    /// <summary>
    /// Holds one open source file at a time: each ExportVideo call disposes the previous stream and
    /// overwrites the reader, the positions and the header values.
    /// </summary>
    internal class VideoExportHelper
    {
        private Stream _stream;
        private AlsarenStreamReader _reader;

        private LocalDiagnosisImagesViewModel _viewModel;

        /// <summary>
        /// Expected first string of a source file; ExportVideo rejects any file whose first string
        /// differs.
        /// </summary>
        private const string Header = @"FLYINSONO Video";
        private int _width;
        private int _height;
        /// <summary>
        /// Stream offset of the first image record, just after the header fields; used to rewind
        /// before encoding.
        /// </summary>
        private long _basePosition;
        private long _imageLength;
        private IUIManager uiManager = null;
        private IPlatformManager platformManager = null;
        /// <summary>
        /// Frames per second from the file header; ConvertVidToMpeg4 uses 10 when it is 0.
        /// </summary>
        public int FrameRate { get; set; }

        public int ImageCount { get; set; }

        /// <summary>
        /// Opens and parses path right away, so ExportOneVideo or ConvertProcess can follow
        /// directly; parse errors propagate out of the constructor.
        /// </summary>
        public VideoExportHelper(string path)
        {
            uiManager = AppManager.Instance.GetManager<IUIManager>();
            platformManager = AppManager.Instance.GetManager<IPlatformManager>();

            ExportVideo(path);
        }

        /// <summary>
        /// Used for ExportVideoAll, which reads the video list from the view model; no file is
        /// opened yet.
        /// </summary>
        public VideoExportHelper(LocalDiagnosisImagesViewModel viewModel)
        {
            uiManager = AppManager.Instance.GetManager<IUIManager>();
            platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            this._viewModel = viewModel;
        }

        public VideoExportHelper()
        {
            uiManager = AppManager.Instance.GetManager<IUIManager>();
            platformManager = AppManager.Instance.GetManager<IPlatformManager>();
        }

        public void ExportVideo(string path)
        {
            _stream?.Dispose();
            // On Unix the bare name ffmpeg is passed; otherwise ffmpeg.exe is taken from the x64
            // or x86 folder under the base directory, matching the bitness of this process.
            var dirArchitectureTemplate = Environment.Is64BitProcess ? "x64" : "x86";
            FFmpegService.SetFFmpegPath(Environment.OSVersion.Platform == System.PlatformID.Unix ?  "ffmpeg" : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dirArchitectureTemplate, "ffmpeg.exe"));

            // FileMode.Open throws if the file does not exist; FileShare.ReadWrite lets other
            // handles keep reading and writing it meanwhile.
            _stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
            _reader = new AlsarenStreamReader(_stream);

            // On a header mismatch the stream is disposed before throwing, so the helper holds no
            // usable file afterwards.
            if (_reader.ReadString() != Header)
            {
                _stream.Dispose();
                throw new InvalidDataException("File is not correct file.");
            }

            FrameRate = _reader.ReadInt();
            _width = _reader.ReadInt();
            _height = _reader.ReadInt();
            ImageCount = _reader.ReadInt();

            _basePosition = _stream.Position;

            // Reads the first image record only to measure it, then rewinds so the next GetBitmap
            // returns the first image.
            _reader.ReadBytes();
            _imageLength = _stream.Position - _basePosition;
            _stream.Position = _basePosition;

        }

        public void ExportVideoAll(string exportPath, int count)
        {
            Task.Run(() =>
            {
                // Only images flagged IsVideo that have a RecordImage are exported; others are
                // skipped without changing count.
                foreach (var consultationRecordImage in _viewModel.Images.Where(c => c.IsVideo))
                {
                    if (consultationRecordImage.RecordImage != null)
                    {
                        ExportVideo(_viewModel.GetVideoPath(consultationRecordImage.RecordImage));
                        // Inserts count before the file extension: "exam.mp4" with count 3 gives
                        // "exam3.mp4".
                        ConvertProcess(Path.Combine(Path.GetDirectoryName(exportPath) ?? string.Empty, Path.GetFileNameWithoutExtension(exportPath) + count + Path.GetExtension(exportPath)));
                        // count rises only for exported files, so with a starting count of 1 and
                        // three videos the outputs end in 1, 2 and 3.
                        count++;
                    }
                }

                // The message box must be raised on the UI thread, so it goes through the main
                // dispatcher after the loop finishes.
                platformManager.MainDispatcher.Invoke(() => { uiManager.ShowMessageBox("Prompt", "SuccessExportFile", MessageBoxButtonEnum.Ok); });
            });
        }

        /// <summary>
        /// Runs on the calling thread and does nothing when ImageBytes is null; here exportPath is
        /// a folder, and the output is named after the video Id.
        /// </summary>
        public void ExportVideoAsync(string exportPath, ConsultationRecordVideo consultationRecordVideo)
        {
            if (consultationRecordVideo.ImageBytes != null)
            {                
                var virtualVideoPath = Path.Combine(Path.Combine(platformManager.AccountIdFolder, "ConsultationRecords"), consultationRecordVideo.ConsultationRecordId, "Videos", consultationRecordVideo.Id + ".fvid");
                ExportVideo(virtualVideoPath);
                ConvertProcess(Path.Combine(exportPath, consultationRecordVideo.Id + ".mp4"));
            }
        }

        /// <summary>
        /// 获取位图数据
        /// </summary>
        /// <returns></returns>
        private SKBitmap GetBitmap()
        {
            // Reads the next image record from the current stream position and decodes it;
            // SKBitmap.Decode returns null when the bytes are not a decodable image.
            var data = _reader.ReadBytes();
            using (var stream = new MemoryStream(data))
            {
                var bitmap = SKBitmap.Decode(stream);
                return bitmap;
            }
        }

        /// <summary>
        /// Converts the file opened earlier, through the path constructor or ExportVideo, on a
        /// background task; the prompt appears afterwards in any case because ConvertProcess
        /// catches and logs its own errors.
        /// </summary>
        public void ExportOneVideo(string destPath)
        {
            Task.Run(() =>
            {
                ConvertProcess(destPath);

                platformManager.MainDispatcher.Invoke(() => { uiManager.ShowMessageBox("Prompt", "SuccessExportFile", MessageBoxButtonEnum.Ok); });
            });
        }

        public void ConvertProcess(string destPath)
        {
            try
            {
                // A file with no images is not converted, but the stream is still disposed in
                // finally.
                if (ImageCount > 0)
                {
                    ConvertToMP4(destPath);
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLineError($@"Convert fail!{ex}");
            }
            finally
            {
                _stream?.Dispose();
            }
        }


        /// <summary>
        /// Returns true only when at least two images exist and destPath is present after
        /// conversion; a file with exactly one image yields false and no output.
        /// </summary>
        private bool ConvertToMP4(string destPath)
        {
            if (this.ImageCount > 1)
            {
                ConvertVidToMpeg4(destPath);
                Thread.Sleep(10);

                if (File.Exists(destPath))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 转换成mp4
        /// </summary>
        /// <param name="destFile"></param>
        public void ConvertVidToMpeg4(string destFile)
        {

            try
            {
                // This read takes the first image to fix the output size. The stream is then
                // rewound, so the loop below starts from the first image.
                var bitMap = GetBitmap();
                if (bitMap != null)
                {
                    var w = bitMap.Width;
                    var h = bitMap.Height;
                    _stream.Position = _basePosition;
                    // Odd sizes are rounded down to even, e.g. a 641×481 first image gives a
                    // 640×480 video; later images are resized to this size.
                    if (w % 2 != 0) w -= 1;
                    if (h % 2 != 0) h -= 1;
                    var frameRate = FrameRate;
                    frameRate = frameRate == 0 ? 10 : frameRate;
                    var setting = new FFmpegSettings();
                    var writerArgs = new FFmpegVideoWriterArgs(destFile, w, h);
                    writerArgs.FrameRate = frameRate;
                    // 视频格式
                    writerArgs.VideoCodec = FFmpegVideoCodec.X264;

                    using (var writer = new FFmpegVideoWriter(writerArgs, setting))
                    {
                        for (int i = 0; i < this.ImageCount; i++)
                        {
                            var bitmap = GetBitmap();
                            if (bitmap != null)
                            {
                                // SKFilterQuality.None scales mismatched images without smoothing.
                                if (bitmap.Width != w || bitmap.Height != h)
                                {
                                    bitmap = bitmap.Resize(new SKImageInfo(w, h), SKFilterQuality.None);
                                }
                            }

                            try
                            {
                                // Null or empty bitmaps, from failed decoding or resizing, are
                                // skipped without writing a frame, so the video can have fewer
                                // frames than ImageCount.
                                if (bitmap != null && bitmap.Bytes != null && bitmap.Bytes.Length > 0)
                                {
                                    if (bitmap.Width > 0 && bitmap.Height > 0)
                                    {
                                        var frame = new BitmapFrame(bitmap.Width, bitmap.Height, bitmap.Bytes);
                                        writer.WriteFrame(frame);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failing frame is logged by its index and the loop goes on with
                                // the next image.
                                Logger.WriteLineError($@"encoder add image index {i} error:{ex}");
                            }
                            finally
                            {
                                if (bitmap != null)
                                {
                                    bitmap.Dispose();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors outside the frame loop, such as a failed first read, are logged here and
                // not passed on to ConvertProcess.
                Logger.WriteLineError($@"ConvertVidToMpeg4 error:{ex}");
            }
        }
    }

    /// <summary>
    /// Builds a file in the application's image format from a DICOM image; the constructor opens
    /// targetPath in write mode and Dispose releases it, with AddImages, AddProbe and
    /// AddExtendedData filling it in between.
    /// </summary>
    public class VidFile : IDisposable
    {
        private const int DefaultFrameRate = 0;

        private readonly AlsarenImageData _alsarenImageData;
        /// <summary>
        /// Filled by AddImages only when frame 0 is encoded: its encoded data and the total frame
        /// count.
        /// </summary>
        public DicomFrameInfo DicomFrameInfo;

        public VidFile(string targetPath)
        {
            _alsarenImageData = new AlsarenImageData(targetPath, OperationMode.Write);
            this.DicomFrameInfo = new DicomFrameInfo();
        }

        public void AddImages(Dicom.Imaging.DicomImage dicomImage, string patientId)
        {
            AlsarenImageEncoder imageEncoder = new AlsarenImageEncoder(1, 1);
            Logger.WriteLineInfo($@"Begin Render image, patientId:{patientId},total frames{dicomImage.NumberOfFrames}");

            // Each frame is handled on its own; a frame that throws is logged and the remaining
            // frames are still added.
            for (var i = 0; i < dicomImage.NumberOfFrames; i++)
            {
                try
                {

                    using (var currentFrameImage = dicomImage.RenderImage(i))
                    using (var currentFrameBitmap = currentFrameImage.AsClonedBitmap())
                    {
                        // Frames that render to no bitmap or to an empty size are skipped, so
                        // fewer images than NumberOfFrames can be added.
                        if (currentFrameBitmap == null)
                        {
                            continue;
                        }

                        var width = currentFrameBitmap.Width;
                        var height = currentFrameBitmap.Height;
                        if (width <= 0 || height <= 0)
                        {
                            continue;
                        }

                        // Locking exposes the frame's pixel memory through Scan0 and Stride, which
                        // the Bitmap built for the encoder below wraps; it stays locked until
                        // encoding and adding are done.
                        var imageData = currentFrameBitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, currentFrameBitmap.PixelFormat);
                        using (var bitmap = new SKBitmap(width, height, false))
                        {
                            {
                                bitmap.SetPixels(imageData.Scan0);
                                var currentFrameData = imageEncoder.Encode(new Bitmap(width, height, imageData.Stride, currentFrameBitmap.PixelFormat, imageData.Scan0));

                                // If frame 0 fails, DicomFrameInfo keeps its defaults.
                                if (i == 0)
                                {
                                    this.DicomFrameInfo.DicomFirstFrameData = currentFrameData.ImageData;
                                    this.DicomFrameInfo.FrameCount = dicomImage.NumberOfFrames;
                                }

                                // Each frame gets the same 2D visual: one Precise2D mode and a
                                // tissue area whose logical rectangle runs from 0,0 to 1,1 in
                                // ratio units.
                                var visual = new Alsaren2DVisual();
                                visual.Modes.Add(new AlsarenMode("HAR", "HAR", AlsarenModeType.Precise2D));
                                visual.ActiveModeType = AlsarenModeType.Precise2D;
                                var physicalCoordinate = new AlsarenLinearTVTissuePhysicalCoordinate(1, 0, 1, 0, 0);
                                var logicalCoordinate = new AlsarenLogicalCoordinate(false, false,
                                        new AlsarenRect(0, 0, 1, 1), AlsarenUnit.Ratio,
                                        AlsarenUnit.Ratio);
                                visual.PhysicalCoordinates.Add(AlsarenVisualAreaType.TissueArea, physicalCoordinate);
                                visual.LogicalCoordinates.Add(AlsarenVisualAreaType.TissueArea, logicalCoordinate);
                                currentFrameData.Visuals.Add(visual);
                                _alsarenImageData.AddImage(currentFrameData);
                            }

                            currentFrameBitmap.UnlockBits(imageData);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($@"AddImages error:{ex}");
                }
            }
            Logger.WriteLineInfo($@"Finish Render image , patientId:{patientId}");
        }

        /// <summary>
        /// Adds a single probe with fixed ThirdPart names and a curve array type, whose frame rate
        /// comes from the DICOM dataset.
        /// </summary>
        public void AddProbe(Dicom.DicomDataset dataSet)
        {
            var frameRate = GetFrameRate(dataSet);
            var probe = new AlsarenProbe("ThirdPart", AlsarenProbeType.CurveArray, new AlsarenApplication("ThirdPart", string.Empty, "ThirdPart", "ThirdPart", false), frameRate);
            _alsarenImageData.AddProbe(probe);
        }

        public void AddExtendedData(Dicom.DicomDataset dataSet)
        {
            var extendedData = AlsarenExtendedDataGenerator.Generate(dataSet);
            _alsarenImageData.ExtendedData = extendedData.ToBytes();
        }

        /// <summary>
        /// Picks CineRate when positive, else RecommendedDisplayFrameRate with non-positive values
        /// mapped to DefaultFrameRate (0), else 1. E.g. CineRate 0 and RecommendedDisplayFrameRate
        /// 25 give 25; with neither tag present the result is 1.
        /// </summary>
        private static int GetFrameRate(Dicom.DicomDataset dataSet)
        {
            if (dataSet.Contains(Dicom.DicomTag.CineRate))
            {
                var frameRate = dataSet.GetSingleValue<int>(Dicom.DicomTag.CineRate);
                if (frameRate > 0)
                {
                    return frameRate;
                }
            }
            if (dataSet.Contains(Dicom.DicomTag.RecommendedDisplayFrameRate))
            {
                var frameRate = dataSet.GetSingleValue<int>(Dicom.DicomTag.RecommendedDisplayFrameRate);
                return frameRate <= 0 ? DefaultFrameRate : frameRate;
            }

            return 1;
        }

        public void Dispose()
        {
            _alsarenImageData.Dispose();
        }
    }
}
