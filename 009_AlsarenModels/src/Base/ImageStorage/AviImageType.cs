using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.ImageStorage
{
    /// <summary>
    /// The video type the clipboard stores a live or cine image as (id "AVI", .avi, a cine).
    /// Written for the build from the clipboard's names (nothing declared it); the start adds it.
    /// Its storage, the acquisition engine's video encoder, is not in the sources, so no storage
    /// is registered for it.
    /// </summary>
    public sealed class AviImageType : IImageType
    {
        public static readonly IImageType Instance = new AviImageType();

        private AviImageType()
        {
            Id = "AVI";
            FileExtension = ".avi";
            AllowedMaxDisplayFormat = MultiDisplayFormatEnum.FormatOneVertical;
            AllowStoreCine = true;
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
