using System.Drawing;
using System.IO;

namespace Alsaren.vCloud.Common.Vid2.Codec
{
    /// <summary>
    /// Turns stored image bytes back into a bitmap, which the caller must dispose.
    /// </summary>
    public class AlsarenImageDecoder
    {
        private Bitmap AlsarenImageToImage(AlsarenImage image)
        {
            // The stream must stay open for the bitmap's lifetime; it holds only managed memory.
            var memoryStream = new MemoryStream(image.ImageData);
            // Throws ArgumentException when ImageData is not in a format GDI+ can read.
            var bitmap = new Bitmap(memoryStream);
            return bitmap;
        }

        public Bitmap Decode(AlsarenImage image)
        {
            return AlsarenImageToImage(image);
        }
    }
}
