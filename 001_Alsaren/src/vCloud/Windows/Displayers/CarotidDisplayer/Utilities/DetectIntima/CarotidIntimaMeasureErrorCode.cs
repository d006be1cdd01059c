/*
 * Intima measurement result codes: 1000 for success and 1001 for failure.
 */
namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities.DetectIntima
{
    public enum CarotidIntimaMeasureErrorCode
    {
        Success =1000,
        Failed=1001
    }
}
