namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid.ImageProcess
{
    /// <summary>
    /// Sharpness as a percentage of the sharpening kernel (0 leaves the image as it is).
    /// </summary>
    public class SharpnessParameter : ImageParameter
    {
        public SharpnessParameter() : base(0, 100, 0)
        {
        }
    }
}
