/*
 * Turns Bitmap frames into AlsarenImage records holding JPEG bytes, and can re-encode a record to
 * a smaller size. Encode stamps each frame with the next value of a per-instance counter and
 * passes the bitmap to ImageToBytes. ImageToBytes scales the bitmap by the constructor's factors
 * before saving it at the given quality. Compress decodes an existing record's bytes and shrinks
 * tall images.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Alsaren.vCloud.Common.Vid2.Visuals;

namespace Alsaren.vCloud.Common.Vid2.Codec
{
    public class AlsarenImageEncoder
    {
        /// <summary>
        /// xScale,YScale为图片比例
        /// </summary>
        public AlsarenImageEncoder(float xScale = 1f, float yScale = 1f)
        {
            // Starts at -1 because Encode increments before use, so the first encoded frame gets
            // index 0.
            _currentIndex = -1;
            _xScale = xScale;
            _yScale = yScale;
            // The first installed JPEG encoder is kept; if there is none, the constructor throws,
            // so every constructed encoder has a codec.
            _codecInfo = ImageCodecInfo.GetImageEncoders().FirstOrDefault(x => x.FormatID == ImageFormat.Jpeg.Guid);
            if (_codecInfo == null)
            {
                throw new NullReferenceException("Can not find the encoder.");
            }
        }

        private readonly float _xScale;

        private readonly float _yScale;

        private int _currentIndex;

        private readonly ImageCodecInfo _codecInfo;

        /// <summary>
        /// bitmap to byte[]
        /// </summary>
        private byte[] ImageToBytes(Bitmap image, long compressLevel = 80)
        {
            try
            {
                // The scaled size is truncated toward zero: a 333x201 image with both factors 0.5
                // becomes 166x100.
                var width = (int)(image.Width * _xScale);
                var height = (int)(image.Height * _yScale);
                // With unit factors the size is unchanged, so the bitmap is saved directly without
                // making a resized copy.
                if (width == image.Width && height == image.Height)
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (EncoderParameters jgpEncoderParameters = new EncoderParameters(1))
                        {
                            var parameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, compressLevel);
                            jgpEncoderParameters.Param[0] = parameter;
                            image.Save(memoryStream, _codecInfo, jgpEncoderParameters);
                            return memoryStream.ToArray();
                        }
                    }
                }
                // A factor small enough to give a zero width or height makes this constructor
                // fail, and the catch below turns that into an empty result.
                using (var fixSizeImage = new Bitmap(image, width, height))
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (EncoderParameters jgpEncoderParameters = new EncoderParameters(1))
                        {
                            var parameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, compressLevel);
                            jgpEncoderParameters.Param[0] = parameter;
                            fixSizeImage.Save(memoryStream, _codecInfo, jgpEncoderParameters);
                            return memoryStream.ToArray();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged with the source size, and an empty array is returned
                // instead of throwing.
                IUS.Common.Log.Logger.WriteLineError($"Alsaren image encode error image width :{image.Width}, image height :{image.Height}, stack is {ex}");
            }
            return new byte[0];
        }

        public AlsarenImage Encode(Bitmap image)
        {
            _currentIndex++;
            // Width and Height record the size of the input bitmap, not the scaled size of the
            // JPEG held in the data.
            return new AlsarenImage(_currentIndex, image.Width, image.Height, ImageToBytes(image));
        }
        /// <summary>
        /// 压缩图像
        /// </summary>
        public AlsarenImage Compress(AlsarenImage alsarenImage)
        {
            var bitmap = alsarenImage.ImageData;
            using (var ms = new MemoryStream(bitmap))
            using (var img = Image.FromStream(ms))
            {
                // Only images taller than 480 pixels are shrunk, and the aspect ratio is kept: a
                // 1280x960 image has ratio 0.5 and becomes 640x480.
                var ratio = 480d / img.Height;
                if (ratio < 1d)
                {
                    var width = (int)(img.Width * ratio);
                    var height = (int)(img.Height * ratio);
                    using (var bm = new Bitmap(img, width, height))
                    {
                        using (var output = new MemoryStream())
                        {
                            // If no JPEG encoder is found, or the height is already 480 or less,
                            // the original bytes are kept; the scale factors play no part here.
                            var iciJpegEnc = ImageCodecInfo.GetImageEncoders().FirstOrDefault(x => x.FormatID == ImageFormat.Jpeg.Guid);
                            if (iciJpegEnc != null)
                            {
                                var myEncoder = System.Drawing.Imaging.Encoder.Quality;
                                var eps = new EncoderParameters(1);
                                var ep = new EncoderParameter(myEncoder, 50L);
                                eps.Param[0] = ep;
                                bm.Save(output, iciJpegEnc, eps);
                                bitmap = output.ToArray();
                            }
                        }
                    }
                }
            }
            // The instance passed in is given to the updater with the chosen bytes and then
            // returned; no new record is made.
            var alsarenImageUpdater = new AlsarenImageUpdater(alsarenImage);
            alsarenImageUpdater.Update(bitmap);
            return alsarenImage;
        }

    }

}
