using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Dicom.Storage
{
    /// <summary>
    /// DICOM image type (.dcm, id "DICOM", the clipboard's name for it): one picture of the screen,
    /// no cine. Written for the build (the DICOM library that held it is not in the sources); the
    /// start adds it to the image types and registers the snapshot storage for it, which writes
    /// its files.
    /// </summary>
    public sealed class DicomImageType : IImageType
    {
        public static readonly IImageType Instance = new DicomImageType();

        private DicomImageType()
        {
            Id = "DICOM";
            FileExtension = ".dcm";
            AllowedMaxDisplayFormat = MultiDisplayFormatEnum.FormatOneVertical;
        }

        public string Id { get; private set; }

        public string FileExtension { get; private set; }

        public MultiDisplayFormatEnum AllowedMaxDisplayFormat { get; private set; }

        public bool AllowStoreCine { get; private set; }

        public bool MatchVisual(IVisual visual)
        {
            return visual != null;
        }

        public string ReplayFile { get; set; }
    }
}
