/*
 * Image processor view model that exposes only a Reset operation.
 */
namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels
{
    public interface IImageProcessorViewModel
    {
        void Reset();
    }
}
