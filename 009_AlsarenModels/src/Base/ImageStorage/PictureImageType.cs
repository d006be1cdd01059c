using System.Drawing.Imaging;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.ImageStorage
{
    /// <summary>
    /// The still picture types the clipboard stores a frozen image as, by the store key's image
    /// type: "IMAGE" (PNG), "JpegIMAGE" and "BmpIMAGE". One picture of the screen in its format,
    /// no cine. Written for the build from the clipboard's names (nothing declared them); the
    /// start adds them and registers the snapshot storage for them, which writes the picture in
    /// Format.
    /// </summary>
    public sealed class PictureImageType : IImageType
    {
        public static readonly PictureImageType Png = new PictureImageType("IMAGE", ".png", ImageFormat.Png);

        public static readonly PictureImageType Jpeg = new PictureImageType("JpegIMAGE", ".jpg", ImageFormat.Jpeg);

        public static readonly PictureImageType Bmp = new PictureImageType("BmpIMAGE", ".bmp", ImageFormat.Bmp);

        private PictureImageType(string id, string fileExtension, ImageFormat format)
        {
            Id = id;
            FileExtension = fileExtension;
            Format = format;
            AllowedMaxDisplayFormat = MultiDisplayFormatEnum.FormatOneVertical;
        }

        public string Id { get; private set; }

        public string FileExtension { get; private set; }

        /// <summary>
        /// The format the picture's file is written in.
        /// </summary>
        public ImageFormat Format { get; private set; }

        public MultiDisplayFormatEnum AllowedMaxDisplayFormat { get; private set; }

        public bool AllowStoreCine { get; private set; }

        public bool MatchVisual(IVisual visual)
        {
            return visual != null;
        }

        public string ReplayFile { get; set; }
    }
}
