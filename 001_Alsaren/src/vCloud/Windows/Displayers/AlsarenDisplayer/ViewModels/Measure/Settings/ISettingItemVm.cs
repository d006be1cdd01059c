/*
 * Setting item view model with Register and Unregister operations.
 */
namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure.Settings
{
    public interface ISettingItemVm
    {
        void Register();
        void Unregister();
    }
}
