/*
 * Intima detection result, holding a measurement and an IntimaRect for the upper and for the lower
 * intima.
 */
namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities.DetectIntima
{
    public struct IntimaDetectResult
    {
        public CarotidIntimaMeasureResult UpperIntimaResult;
        public IntimaRect UpperRect;
        public CarotidIntimaMeasureResult LowerIntimaResult;
        public IntimaRect LowerRect;
    }
}
