/*
 * Lists image export formats: VRD, DICOM or a plain image.
 */
namespace Alsaren.Infrastructure.Enums
{
    public enum ExportImageFormatEnum
    {
        VRD,
        DICOM,
        IMAGE
    }
}
