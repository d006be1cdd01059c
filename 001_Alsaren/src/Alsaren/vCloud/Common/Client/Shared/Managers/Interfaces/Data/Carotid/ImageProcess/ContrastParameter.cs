namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid.ImageProcess
{
    /// <summary>
    /// Contrast as a percentage gain (100 leaves the image as it is).
    /// </summary>
    public class ContrastParameter : ImageParameter
    {
        public ContrastParameter() : base(0, 200, 100)
        {
        }
    }
}
