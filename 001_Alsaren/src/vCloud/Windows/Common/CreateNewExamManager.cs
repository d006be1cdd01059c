using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Common
{
    /// <summary>
    /// New exams made on this client; the start registers it for the create-exam page.
    /// </summary>
    internal class CreateNewExamManager : ClientManager, ICreateNewExamManager
    {
    }
}
