/*
 * Declares a manager that loads its data asynchronously after the main page is shown.
 */
using System.Threading.Tasks;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public interface ILoadDataAfterShowMainPageManager
    {
        Task LoadDataAfterShowMainPageAsync();
    }
}
