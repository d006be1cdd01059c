namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// New exams made on this client.
    /// </summary>
    public interface ICreateNewExamManager : IClientManager
    {
    }
}
