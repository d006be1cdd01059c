using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.ArchiveModule.Exporters.V2
{
    /// <summary>
    /// Written from its callers: an image format an export writes; VRD images may also be
    /// converted to DICOM or AVI at the given frame intervals.
    /// </summary>
    public class ExportImageFormat
    {
        public ExportImageFormat(ExportImageFormatEnum format)
        {
            Format = format;
        }

        public ExportImageFormatEnum Format { get; private set; }

        public bool ConvertVrdToDicom { get; set; }

        public int DicomTimeIntervals { get; set; }

        public bool ConvertVrdToAvi { get; set; }

        public int AviTimeIntervals { get; set; }
    }
}
