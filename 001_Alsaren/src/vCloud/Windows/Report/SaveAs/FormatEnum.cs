/*
 * Target formats for saving a report: image or PDF.
 */
namespace vCloud.Windows.Report.SaveAs
{
    public enum FormatEnum
    {
        Image,

        Pdf
    }
}
