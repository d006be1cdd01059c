/*
 * Declares a page with a settable view model, synchronous and asynchronous show calls, and an
 * owner page set through SetOnwer.
 */
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public interface IPage
    {
        IPageViewModel ViewModel { get; set; }

        Task ShowPageAsync();

        void ShowPage();

        void SetOnwer(IPage onwer);
    }
}
