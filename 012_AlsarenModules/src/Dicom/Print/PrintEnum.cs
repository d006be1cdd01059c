/*
 * Orientation and paper-size choices for DICOM print configurations; DicomPrintJob maps each
 * member one to one onto the DICOM library's values.
 */
namespace Alsaren.Modules.Dicom.Print
{
    public enum PrintOrienation
    {
        Vertical,
        Horizontal,
    }

    public enum PrintSize
    {
        Size8Inx10In,
        Size85Inx11In,
        Size10Inx12In,
        Size10Inx14In,
        Size11Inx14In,
        Size11Inx17In,
        Size14Inx14In,
        Size14Inx17In,
        Size24Cmx24Cm,
        Size24Cmx30Cm,
        SizeA4,
        SizeA3,
    }
}
