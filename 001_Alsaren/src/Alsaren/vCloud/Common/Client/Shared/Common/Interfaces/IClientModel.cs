namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    /// <summary>
    /// Marks a class as a client model.
    /// </summary>
    public interface IClientModel
    {
    }
}
