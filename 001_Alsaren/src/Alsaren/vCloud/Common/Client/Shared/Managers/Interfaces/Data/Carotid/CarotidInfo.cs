namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid
{
    /// <summary>
    /// The carotid scan facts of an exam that its 3D model is built from.
    /// </summary>
    public class CarotidInfo
    {
        public CarotidScanType CarotidScanType { get; set; }

        public CarotidScanDirection CarotidScanDirection { get; set; }
    }
}
