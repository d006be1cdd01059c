namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid.ImageProcess
{
    /// <summary>
    /// Brightness added to every pixel.
    /// </summary>
    public class BrightnessParameter : ImageParameter
    {
        public BrightnessParameter() : base(-100, 100, 0)
        {
        }
    }
}
