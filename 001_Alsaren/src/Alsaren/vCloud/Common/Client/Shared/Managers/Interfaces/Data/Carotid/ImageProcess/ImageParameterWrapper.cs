namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid.ImageProcess
{
    /// <summary>
    /// The carotid images' brightness, contrast and sharpness settings held together.
    /// </summary>
    public class ImageParameterWrapper
    {
        public ImageParameterWrapper(ContrastParameter contrast, BrightnessParameter brightness, SharpnessParameter sharpness)
        {
            Contrast = contrast;
            Brightness = brightness;
            Sharpness = sharpness;
        }

        public ContrastParameter Contrast { get; }

        public BrightnessParameter Brightness { get; }

        public SharpnessParameter Sharpness { get; }

        /// <summary>
        /// True when any setting differs from its standard value, so the images need adjusting.
        /// </summary>
        public bool IsAnyValueNotStandard => Contrast.Changed || Brightness.Changed || Sharpness.Changed;
    }
}
