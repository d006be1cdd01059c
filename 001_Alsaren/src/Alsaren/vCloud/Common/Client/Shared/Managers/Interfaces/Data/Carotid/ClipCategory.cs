namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid
{
    /// <summary>
    /// The kind of cut the 3D viewer asks for: across the vessel or along it.
    /// </summary>
    public enum ClipCategory
    {
        Transverse,
        Sagittal
    }
}
