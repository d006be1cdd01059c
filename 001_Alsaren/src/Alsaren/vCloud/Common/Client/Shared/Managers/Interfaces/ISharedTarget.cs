namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// A contact or group a message can be shared to.
    /// </summary>
    public interface ISharedTarget
    {
    }
}
