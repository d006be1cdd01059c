/*
 * Image kinds with explicit values 0 to 2, so each number stays fixed even if members are
 * reordered.
 */
namespace vCloud.Windows.Displayers.AlsarenDisplayer.Utilities
{
    public enum ImageCategories
    {
        ScanImage = 0,
        ObGraph = 1,
        WorkSheet = 2,
    }
}
